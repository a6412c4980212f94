Imports System

Partial Class Demo_DataBinding
    Inherits System.Web.UI.Page

    Protected Sub Page_Load(ByVal sender As Object, ByVal e As EventArgs) Handles Me.Load
        ' Show the categories with their products
        tree.ExpandDepth = 1
    End Sub
End Class
