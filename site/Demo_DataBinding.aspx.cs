using System;

public partial class Demo_DataBinding : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Show the categories with their products
        tree.ExpandDepth = 1;
    }
}
