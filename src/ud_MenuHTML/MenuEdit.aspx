<%@ Page Language="C#" MasterPageFile="~/layout.Master" AutoEventWireup="false" Inherits="ud_MenuHTML.MenuEdit" %>
<%@ Register TagPrefix="portal" Namespace="mojoPortal.Web.UI" Assembly="mojoPortal" %>
<%@ Register TagPrefix="mp" Namespace="mojoPortal.Web.Controls" Assembly="mojoPortal" %>
<asp:Content ID="Content1" ContentPlaceHolderID="mainContent" runat="server">
<portal:mojoPanel ID="mp1" runat="server" CssClass="art-Post ">
    <mp:CornerRounderTop ID="ctop1" runat="server" />
    <asp:Panel ID="pnlStoreManager" runat="server" CssClass="art-Post-inner">
        <h2 class="moduletitle"><asp:Literal ID="ltrTitle" runat="server" /></h2>
        <portal:mojoPanel ID="MojoPanel1" runat="server" CssClass="modulecontent">
            <asp:UpdatePanel ID="upGrid" runat="server">
                <ContentTemplate>
                    <mp:mojoGridView ID="gvItems" runat="server" AutoGenerateColumns="false" CssClass="editgrid">
                        <Columns>
                            <asp:BoundField DataField="Name" />
                            <asp:BoundField DataField="SortOrder" />
                            <asp:TemplateField>
                                <ItemTemplate>
                                    <asp:ImageButton ID="ibtnEditItem" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Guid") %>'
                                        ImageUrl='<%# EditLinkImageUrl %>' AlternateText='<%# EditLinkText %>' ToolTip='<%# EditLinkText %>' CausesValidation="false" />
                                    <asp:ImageButton ID="ibtnDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Guid") %>'
                                        ImageUrl='<%# DeleteLinkImageUrl %>' AlternateText='<%# DeleteLinkText %>' ToolTip='<%# DeleteLinkText %>' CausesValidation="false" />
                                </ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </mp:mojoGridView>
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Panel ID="pnlEdit" runat="server" CssClass="settingrow">
                <div class="settingrow">
                    <mp:SiteLabel ID="lblName" runat="server" AssociatedControlID="txtName" ResourceFile="MenuHTMLResource" ConfigKey="MenuName" CssClass="settinglabel" />
                    <asp:TextBox ID="txtName" runat="server" MaxLength="255" />
                    <asp:RequiredFieldValidator ID="rfvName" runat="server" ControlToValidate="txtName" Display="Dynamic" ErrorMessage="*" />
                </div>
                <div class="settingrow">
                    <mp:SiteLabel ID="lblLink" runat="server" AssociatedControlID="txtLink" ResourceFile="MenuHTMLResource" ConfigKey="MenuLink" CssClass="settinglabel" />
                    <asp:TextBox ID="txtLink" runat="server" MaxLength="1000" />
                    <asp:RequiredFieldValidator ID="rfvLink" runat="server" ControlToValidate="txtLink" Display="Dynamic" ErrorMessage="*" />
                </div>
                <div class="settingrow">
                    <mp:SiteLabel ID="lblOrder" runat="server" AssociatedControlID="txtOrder" ResourceFile="MenuHTMLResource" ConfigKey="MenuOrder" CssClass="settinglabel" />
                    <asp:TextBox ID="txtOrder" runat="server" MaxLength="9" />
                    <asp:RequiredFieldValidator ID="rfvOrder" runat="server" ControlToValidate="txtOrder" Display="Dynamic" ErrorMessage="*" />
                    <asp:RegularExpressionValidator ID="rev" runat="server" ControlToValidate="txtOrder" ValidationExpression="^-?\d+$" Display="Dynamic" ErrorMessage="0-9" />
                </div>
                <div class="settingrow">
                    <mp:SiteLabel ID="lblImage" runat="server" AssociatedControlID="fuImageUrl" ResourceFile="MenuHTMLResource" ConfigKey="ItemImageUrlLabel" CssClass="settinglabel" />
                    <asp:FileUpload ID="fuImageUrl" runat="server" />
                    <asp:Label ID="lblImageUrlError" runat="server" CssClass="txterror" />
                    <asp:UpdatePanel ID="updImgDel" runat="server">
                        <ContentTemplate>
                            <div id="divImage" runat="server" visible="false">
                                <asp:Image ID="imgView" runat="server" AlternateText="" />
                                <asp:ImageButton ID="btnDeleteImg" runat="server" ImageUrl="~/Data/SiteImages/delete.gif" AlternateText="<%$ Resources:MenuHTMLResource, ButtonDelete %>" CausesValidation="false" />
                            </div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
                <div class="settingrow">
                    <mp:SiteLabel ID="lblTarget" runat="server" AssociatedControlID="ddlTarget" ResourceFile="MenuHTMLResource" ConfigKey="MenuTarget" CssClass="settinglabel" />
                    <asp:DropDownList ID="ddlTarget" runat="server" />
                </div>
                <div class="settingrow">
                    <mp:SiteLabel ID="lblHideUnauthenticate" runat="server" AssociatedControlID="chkHide" ResourceFile="MenuHTMLResource" ConfigKey="HideUnauthenticate" CssClass="settinglabel" />
                    <asp:CheckBox ID="chkHide" runat="server" />
                </div>
                <div id="divparent" runat="server" visible="false" class="settingrow">
                    <mp:SiteLabel ID="lblParent" runat="server" AssociatedControlID="lbCategoryParent" ResourceFile="MenuHTMLResource" ConfigKey="ParentSite" CssClass="settinglabel" />
                    <asp:ListBox ID="lbCategoryParent" runat="server" Rows="10" SelectionMode="Single" />
                    <asp:ImageButton ID="ibtnEdit" runat="server" AlternateText="<%$ Resources:MenuHTMLResource, ButtonEdit %>" CausesValidation="false" />
                    <asp:ImageButton ID="ibtnDelete" runat="server" AlternateText="<%$ Resources:MenuHTMLResource, ButtonDelete %>" CausesValidation="false" />
                </div>
                <div class="settingrow">
                    <portal:mojoButton ID="btnSave" runat="server" />
                    <portal:mojoButton ID="btnBack" runat="server" CausesValidation="false" />
                    <portal:mojoButton ID="btnDelete" runat="server" CausesValidation="false" />
                </div>
            </asp:Panel>
        </portal:mojoPanel>
    </asp:Panel>
    <mp:CornerRounderBottom ID="cbottom1" runat="server" />
</portal:mojoPanel>
</asp:Content>
