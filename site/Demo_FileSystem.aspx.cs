using System;

public partial class Demo_FileSystem : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Fill the tree with the site's own folders and files
        if (!IsPostBack)
            FileSystemNodes.AddNodes(tree.Nodes, Server.MapPath("~/"));
    }
}
