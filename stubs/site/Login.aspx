<%@ Page Language="C#" MasterPageFile="~/layout.Master" %>
<%-- Stand-in for the host CMS's sign-in: forms authentication against the credentials in web.config. --%>
<script runat="server">
    void btnSignIn_Click(object sender, EventArgs e)
    {
        if (FormsAuthentication.Authenticate(txtUser.Text, txtPassword.Text))
            FormsAuthentication.RedirectFromLoginPage(txtUser.Text, false);
        else
            lblError.Text = "Wrong user name or password.";
    }
</script>
<asp:Content ContentPlaceHolderID="mainContent" runat="server">
    <asp:TextBox ID="txtUser" runat="server" />
    <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
    <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
    <asp:Label ID="lblError" runat="server" />
</asp:Content>
