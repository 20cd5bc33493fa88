<%@ Control Language="C#" AutoEventWireup="false" Inherits="ud_MenuHTML.MenuHTMLModule" %>
<%@ Register TagPrefix="portal" Namespace="mojoPortal.Web.UI" Assembly="mojoPortal" %>
<%@ Register TagPrefix="mp" Namespace="mojoPortal.Web.Controls" Assembly="mojoPortal" %>
<portal:ModulePanel ID="pnlContainer" runat="server" CssClass="menuhtml-module">
    <portal:mojoPanel ID="mp1" runat="server" CssClass="art-Block">
        <mp:CornerRounderTop ID="ctop1" runat="server" />
        <asp:Panel ID="pnlWrapper" runat="server" CssClass="art-Post-inner">
            <portal:ModuleTitleControlCustom ID="Title1" runat="server" />
            <portal:mojoPanel ID="MojoPanel1" runat="server" CssClass="modulecontent">
                <div id="divmenuhtml" runat="server" class="menuhtml">
                    <asp:Label ID="lblHeader" runat="server" CssClass="menuhtml-header" />
                    <asp:Literal ID="ltrMenu" runat="server" />
                    <asp:Label ID="lblFooter" runat="server" CssClass="menuhtml-footer" />
                </div>
                <div id="divmenucontexthtml" runat="server" class="menucontexthtml">
                    <asp:Label ID="lblltitle" runat="server" CssClass="menucontexthtml-title" />
                    <asp:Literal ID="ltrMenuContext" runat="server" />
                </div>
            </portal:mojoPanel>
        </asp:Panel>
        <mp:CornerRounderBottom ID="cbottom1" runat="server" />
    </portal:mojoPanel>
</portal:ModulePanel>
