<%@ Application Language="C#" %>
<script runat="server">
    void Application_BeginRequest(object sender, EventArgs e)
    {
        Samples.Precompiled.Handler.BeginRequest(Context);
    }
</script>
