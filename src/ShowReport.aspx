<%@ Page Language="C#" MasterPageFile="~/PSMasterPage.master" AutoEventWireup="true" Inherits="PSWebReports.ShowReport" %>
<%@ Register TagPrefix="gvp" Namespace="GridViewWithPager" Assembly="PSWebReports" %>
<asp:Content ID="BodyContent" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2><asp:Label ID="lblReportTitle" runat="server" /></h2>
    <p>
        <asp:Label ID="lblReportFromDate" runat="server" />
        <asp:Label ID="lblTo" runat="server" Text="to" />
        <asp:Label ID="lblReportToDate" runat="server" />
        <asp:Label ID="lblWeekdays" runat="server" />
    </p>
    <div id="SummaryDiv" runat="server">
        <h3><asp:Label ID="Label1" runat="server" Text="Summary" /></h3>
        <table>
            <tr><td><asp:Label ID="Label52" runat="server" Text="Report created:" /></td><td><asp:Label ID="lblRprtCrnDate" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label4" runat="server" Text="Number of workstations:" /></td><td><asp:Label ID="lblNoOfWks" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblAverageSavings" runat="server" /></td><td><asp:Label ID="lblAvgPotentialSavings" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblEnergyConsumed" runat="server" Text="Total Energy Consumed:" /></td><td><asp:Label ID="lblTotalEnergyConsumed" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label10" runat="server" Text="Total Cost of Energy Consumed:" /></td><td><asp:Label ID="lblTotalCostOfEnergyConsumed" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblTotalEnergySaved" runat="server" /></td><td><asp:Label ID="lblTotalPotentialEnergySavings" runat="server" /></td></tr>
            <tr><td><asp:Label ID="Label13" runat="server" Text="Total Projected Annual Savings:" /></td><td><asp:Label ID="lblTotalProjectAnnualSavings" runat="server" /></td></tr>
            <tr><td><asp:Label ID="lblTotalCurrencySavedText" runat="server" /></td><td><asp:Label ID="lblTotalCurrencySaved" runat="server" /></td></tr>
        </table>
        <p>
            <asp:Label ID="lblSummaryDesc" runat="server" />
            <asp:Label ID="lblPotentialNoOfWks" runat="server" />
            <asp:Label ID="Label23" runat="server" Text="workstations" />
            <asp:Label ID="Label24" runat="server" Text="is equivalent to:" />
        </p>
        <ul>
            <li><asp:Label ID="Label5" runat="server" Text="CO2:" /> <asp:Label ID="lblCO2" runat="server" /> <asp:Label ID="Label26" runat="server" Text="tons of CO2 removed" /></li>
            <li><asp:Label ID="Label30" runat="server" Text="Trees:" /> <asp:Label ID="lblForest" runat="server" /> <asp:Label ID="Label32" runat="server" Text="acres of trees planted" /></li>
            <li><asp:Label ID="Label27" runat="server" Text="Oil:" /> <asp:Label ID="lblOil" runat="server" /> <asp:Label ID="Label29" runat="server" Text="barrels of oil conserved" /></li>
            <li><asp:Label ID="Label33" runat="server" Text="Cars:" /> <asp:Label ID="lblRoad" runat="server" /> <asp:Label ID="Label35" runat="server" Text="cars taken off the road" /></li>
        </ul>
        <asp:Label ID="Label7" runat="server" />
        <asp:Label ID="Label36" runat="server" />
        <asp:Label ID="Label37" runat="server" />
    </div>
    <div id="DivPowerSaveNotInstalled" runat="server">
        <p>Power Save was not installed on any workstation during the chosen period.</p>
    </div>
    <div id="BriefInfo" runat="server">
        <h3><asp:Label ID="lblConsumptionProfiles" runat="server" /></h3>
        <gvp:GridViewWithPager ID="GridViewWithPager1" runat="server" AutoGenerateColumns="False"
            AllowPaging="True" PageSize="10" OnPageIndexChanging="GridView1_PageIndexChanging" />
    </div>
    <div id="DetailDiv" runat="server">
        <h3><asp:Label ID="lblDetails" runat="server" /></h3>
        <gvp:GridViewWithPager ID="GridViewWithPager2" runat="server" AutoGenerateColumns="False"
            AllowPaging="True" PageSize="10" OnPageIndexChanging="GridView2_PageIndexChanging" />
    </div>
    <div id="disclaimer" runat="server">
        <p>
            <asp:Label ID="lblDisclaimer1" runat="server" />
            <asp:Label ID="lblEnergySavings" runat="server" />
            <asp:Label ID="lblEnergy" runat="server" Text="kWh and" />
            <asp:Label ID="lblSavings" runat="server" />.
        </p>
        <p><asp:Label ID="lblDisclaimerDesc" runat="server" /></p>
    </div>
</asp:Content>
