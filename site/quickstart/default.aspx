<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" %>
<script runat="server">
    // Shows the doc named by the doc parameter from quickstart/<doc>.xml; with none, the master only.
    protected void Page_Load(object sender, EventArgs e)
    {
        string doc = Request.QueryString["doc"];
        if (doc == null)
            return;
        xdsMembers.DataFile = "~/quickstart/" + doc + ".xml";
        System.Xml.XmlElement root = xdsMembers.GetXmlDocument().DocumentElement;
        Title = lTitle.Text = root.GetAttribute("title");
        lDescription.Text = root["description"].InnerText;
        phDoc.Visible = true;
    }
</script>
<asp:Content ContentPlaceHolderID="content" runat="server">
  <asp:PlaceHolder ID="phDoc" runat="server" Visible="false">
    <h1><asp:Literal ID="lTitle" runat="server" /></h1>
    <p><asp:Literal ID="lDescription" runat="server" /></p>
    <asp:XmlDataSource ID="xdsMembers" runat="server" XPath="doc/member" />
    <samples:Members ID="members" runat="server" DataSourceID="xdsMembers" EnableType="true" />
  </asp:PlaceHolder>
</asp:Content>
