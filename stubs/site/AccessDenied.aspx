<%@ Page Language="C#" MasterPageFile="~/layout.Master" %>
<%-- Stand-in for the host CMS's access-denied page. --%>
<asp:Content ContentPlaceHolderID="mainContent" runat="server">
    <h1>Access denied</h1>
    <p><a href="Login.aspx">Sign in</a> as an editor.</p>
</asp:Content>
