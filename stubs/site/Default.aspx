<%@ Page Language="C#" MasterPageFile="~/layout.Master" %>
<%@ Import Namespace="mojoPortal.Web" %>
<%-- Stand-in for the host CMS's page: shows the menu module ?mid= on the page ?pageid=. --%>
<script runat="server">
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        int moduleId;
        int.TryParse(Request.QueryString["mid"], out moduleId);
        SiteModuleControl module = (SiteModuleControl)LoadControl("~/MenuHTML/MenuHTMLModule.ascx");
        module.ModuleId = moduleId;
        phModule.Controls.Add(module);
    }
</script>
<asp:Content ContentPlaceHolderID="mainContent" runat="server">
    <p><a href="Login.aspx">Sign in</a></p>
    <asp:PlaceHolder ID="phModule" runat="server" />
</asp:Content>
