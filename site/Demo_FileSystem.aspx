<%@ Page Language="C#" MasterPageFile="~/MasterPage.master" CodeFile="Demo_FileSystem.aspx.cs" Inherits="Demo_FileSystem" Title="File system" %>
<asp:Content ContentPlaceHolderID="content" runat="server">
  <asp:TreeView ID="tree" runat="server" ExpandDepth="1" />
</asp:Content>
