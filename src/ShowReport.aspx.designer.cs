namespace PSWebReports
{
    public partial class ShowReport
    {
        protected global::System.Web.UI.WebControls.Label lblReportTitle;
        protected global::System.Web.UI.WebControls.Label lblReportFromDate;
        protected global::System.Web.UI.WebControls.Label lblTo;
        protected global::System.Web.UI.WebControls.Label lblReportToDate;
        protected global::System.Web.UI.WebControls.Label lblWeekdays;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label52;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.Label lblRprtCrnDate;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.Label lblNoOfWks;
        protected global::System.Web.UI.WebControls.Label lblAverageSavings;
        protected global::System.Web.UI.WebControls.Label lblAvgPotentialSavings;
        protected global::System.Web.UI.WebControls.Label lblEnergyConsumed;
        protected global::System.Web.UI.WebControls.Label lblTotalEnergyConsumed;
        protected global::System.Web.UI.WebControls.Label Label10;
        protected global::System.Web.UI.WebControls.Label lblTotalCostOfEnergyConsumed;
        protected global::System.Web.UI.WebControls.Label lblTotalEnergySaved;
        protected global::System.Web.UI.WebControls.Label lblTotalPotentialEnergySavings;
        protected global::System.Web.UI.WebControls.Label Label13;
        protected global::System.Web.UI.WebControls.Label lblTotalProjectAnnualSavings;
        protected global::System.Web.UI.WebControls.Label lblTotalCurrencySavedText;
        protected global::System.Web.UI.WebControls.Label lblTotalCurrencySaved;
        protected global::System.Web.UI.WebControls.Label lblSummaryDesc;
        protected global::System.Web.UI.WebControls.Label lblPotentialNoOfWks;
        protected global::System.Web.UI.WebControls.Label Label23;
        protected global::System.Web.UI.WebControls.Label Label24;
        protected global::System.Web.UI.WebControls.Label lblCO2;
        protected global::System.Web.UI.WebControls.Label Label26;
        protected global::System.Web.UI.WebControls.Label Label30;
        protected global::System.Web.UI.WebControls.Label lblForest;
        protected global::System.Web.UI.WebControls.Label Label32;
        protected global::System.Web.UI.WebControls.Label Label27;
        protected global::System.Web.UI.WebControls.Label lblOil;
        protected global::System.Web.UI.WebControls.Label Label29;
        protected global::System.Web.UI.WebControls.Label Label33;
        protected global::System.Web.UI.WebControls.Label lblRoad;
        protected global::System.Web.UI.WebControls.Label Label35;
        protected global::System.Web.UI.WebControls.Label Label36;
        protected global::System.Web.UI.WebControls.Label Label37;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SummaryDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DivPowerSaveNotInstalled;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl BriefInfo;
        protected global::System.Web.UI.WebControls.Label lblConsumptionProfiles;
        protected global::GridViewWithPager.GridViewWithPager GridViewWithPager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DetailDiv;
        protected global::System.Web.UI.WebControls.Label lblDetails;
        protected global::GridViewWithPager.GridViewWithPager GridViewWithPager2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl disclaimer;
        protected global::System.Web.UI.WebControls.Label lblDisclaimer1;
        protected global::System.Web.UI.WebControls.Label lblEnergySavings;
        protected global::System.Web.UI.WebControls.Label lblEnergy;
        protected global::System.Web.UI.WebControls.Label lblSavings;
        protected global::System.Web.UI.WebControls.Label lblDisclaimerDesc;
    }
}
