<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" CodeFile="Demo_DataBinding.aspx.cs" Inherits="Demo_DataBinding" Title="Data binding" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
  <!-- A tree bound to the categories and products of an XML file -->
  <asp:XmlDataSource ID="xdsTree" runat="server" DataFile="Demo_DataBinding_Data.xml" XPath="catalog/category" />
  <asp:TreeView ID="tree" runat="server" DataSourceID="xdsTree">
    <DataBindings>
      <asp:TreeNodeBinding DataMember="category" TextField="name" />
      <asp:TreeNodeBinding DataMember="product" TextField="name" />
    </DataBindings>
  </asp:TreeView>
</asp:Content>
