<%@ Control Language="C#" AutoEventWireup="true" Inherits="PSWebReports.Widget" %>
<div class="widget">
    <asp:Panel ID="WidgetHead" runat="server" CssClass="widget-head">
    </asp:Panel>
    <asp:Panel ID="WidgetContent" runat="server" CssClass="widget-content">
    </asp:Panel>
</div>
