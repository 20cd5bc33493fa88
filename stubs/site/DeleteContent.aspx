<%@ Page Language="C#" MasterPageFile="~/layout.Master" %>
<%@ Import Namespace="mojoPortal.Business.WebHelpers" %>
<%-- Stand-in for the host CMS deleting a module: editors delete the content of module ?mid= through
     the feature's delete handler. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Request.IsAuthenticated)
            Response.Redirect("~/AccessDenied.aspx", true);
    }

    void btnDelete_Click(object sender, EventArgs e)
    {
        int moduleId;
        int.TryParse(Request.QueryString["mid"], out moduleId);
        ContentDeleteHandlerProvider handler = new ud_MenuHTML.MenuHTMLContentDeleteHandler();
        handler.DeleteContent(moduleId, Guid.Empty);
        lblDone.Text = "Deleted the content of module " + moduleId + ".";
    }
</script>
<asp:Content ContentPlaceHolderID="mainContent" runat="server">
    <asp:Button ID="btnDelete" runat="server" Text="Delete the module's content" OnClick="btnDelete_Click" />
    <asp:Label ID="lblDone" runat="server" />
</asp:Content>
