<%@ Page Language="C#" MasterPageFile="~/PSMasterPage.master" AutoEventWireup="true" Inherits="PSWebReports.HomePage" %>
<asp:Content ID="HeadContent" ContentPlaceHolderID="head" runat="server">
    <script type="text/javascript" src="Dashboard.js"></script>
</asp:Content>
<asp:Content ID="BodyContent" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table width="100%">
        <tr>
            <td class="column" valign="top" width="33%">
                <asp:PlaceHolder ID="PlaceHolder1" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder2" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder3" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder4" runat="server" />
            </td>
            <td class="column" valign="top" width="33%">
                <asp:PlaceHolder ID="PlaceHolder5" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder6" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder7" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder8" runat="server" />
            </td>
            <td class="column" valign="top" width="33%">
                <asp:PlaceHolder ID="PlaceHolder9" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder10" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder11" runat="server" />
                <asp:PlaceHolder ID="PlaceHolder12" runat="server" />
            </td>
        </tr>
    </table>
</asp:Content>
