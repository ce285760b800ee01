/*
 * Renders a power-save report page. On every request, postbacks included, Page_Load stores report
 * parameters in session and calls bindDataGridView1. The parameters are built from defaults when
 * the HP query value is set, and otherwise parsed from the request. bindDataGridView1 maps the
 * parameters to a report type and a custom type, then runs PowerSaveReportGenerator. It keeps the
 * resulting DataSet in ds and the generator's version in _UpgradeVersion, fills the summary
 * labels, and binds the summary grid and, if requested, the detail grid. The version and report
 * type decide label wording and grid columns, so both must be set before any label or grid method
 * runs. The paging handlers set the new page index and rebind, and any exception during generation
 * or binding redirects to Oops.aspx.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Diagnostics;

namespace PSWebReports
{
    public partial class ShowReport : System.Web.UI.Page
    {
        #region private fields

        /// <summary>
        /// Set only by bindDataGridView1 from the generator. A new page instance serves each
        /// request, so this is null until that method runs in the current request, and
        /// bindDataGridView2 depends on that having happened first.
        /// </summary>
        private DataSet ds = null;
        /// <summary>
        /// Page_Load resets it to 0 and bindDataGridView1 replaces it with the generator's
        /// CurrentVersion. A value of exactly 1 adds the Energy Cost column to the profile summary
        /// grid, while values above 1 switch Power Plan wording to Policy wording.
        /// </summary>
        private int _UpgradeVersion; // when this value is > 1 then the report will be labels as per upgraded version
        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs before any paging handler on every request, so the session parameters and the
        /// generated report are rebuilt each time, not only on the first visit.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = "Obvilix Power Save Report";

            // homepage report request
            if (!String.IsNullOrEmpty(this.Request.QueryString.Get("HP")))
            {
                // A non-empty HP query value selects the default parameters. Any other request,
                // including one where HP is present but empty, is parsed as a custom report.
                Session["ReportParameters"] = ReportingParser.GetDefaultReportParameters(Request);
            }
            else // direct custom report requests
            {
                Session["ReportParameters"] = ReportingParser.GetReportParameters(Request, Response);
            }

            // Reset before binding. If session holds no parameters, bindDataGridView1 does nothing
            // and the version stays 0.
            this._UpgradeVersion = 0;

            // bind control
            this.bindDataGridView1();
        }

        protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Rebinding through bindDataGridView1 runs the report generator again and rebinds the
            // detail grid too. This is on top of the generation Page_Load already did in this
            // request.
            this.GridViewWithPager1.PageIndex = e.NewPageIndex;
            this.bindDataGridView1();
        }

        protected void GridView2_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // bindDataGridView2 reuses the ds built by Page_Load in this request, so only the
            // detail grid is rebound and no new report is generated.
            this.GridViewWithPager2.PageIndex = e.NewPageIndex;
            this.bindDataGridView2();
        }

        private string ConvertToStdTime(string time)
        {
            string stime = "";
            if (time != "")
            {
                string time12 = time.Remove(time.IndexOf(' '));
                string[] ptime = time12.Split(new Char[] { ':' });
                if (time.Contains("PM"))
                {
                    if (ptime[0] != "12")
                    {
                        stime = (Convert.ToInt32(ptime[0]) + 12).ToString() + ":" + ptime[1] + ":00";
                    }
                    else
                    {
                        stime = ptime[0] + ":" + ptime[1] + ":00";
                    }
                }
                else
                {
                    if (ptime[0] == "12")
                    {
                        stime = "00:" + ptime[1] + ":00";
                    }
                    else
                    {
                        stime = ptime[0] + ":" + ptime[1] + ":00";
                    }
                }
            }
            return stime;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the whole report from the parameters in session. It picks the types and summary
        /// table, generates the data, fills the labels and binds both grids. It shows the
        /// not-installed block instead when the summary table is absent from the generated DataSet.
        /// </summary>
        private void bindDataGridView1()
        {
            // Defaults for consumption-profile reports. The switch below overrides the table name
            // and headings for the other report types.
            string tableToLoad = "energyConsumptionProfiles";
            this.lblConsumptionProfiles.Text = "Energy Consumption Profiles & Savings";
            this.lblDetails.Text = "Detailed Power Save Performance Report";

            // Discards any output buffered so far in this response before the page content is
            // produced.
            Response.ClearContent();
            Response.ContentType = "text/html";

            // Visibility is reset at the start of each bind so every run decides it afresh. The
            // not-installed branch and the no-detail branch below hide these blocks.
            this.DivPowerSaveNotInstalled.Visible = false;
            this.BriefInfo.Visible = true;
            this.DetailDiv.Visible = true;

            // get reportroperties from session
            if (Session["ReportParameters"] != null)
            {
                // The as cast gives null if the session value is not a ReportParameters. The
                // report type below is fullOperation only when the trimmed name equals the
                // full-operation name exactly, case included; any other name gives
                // potentialSavings.
                ReportParameters reportParameters = Session["ReportParameters"] as ReportParameters;

                // set reports 'type' depending on report 'name'
                PSReportType reportType = (reportParameters.Name.Trim().Equals("Full operation reports")) ? PSReportType.fullOperation : PSReportType.potentialSavings;

                // Stays customConsumptionProfile, with the default table and headings, when
                // ReportType matches none of the four cases.
                PSCustomReportType customReportType = PSCustomReportType.customConsumptionProfile;
                switch (reportParameters.ReportType)
                {
                    case (int)ReportParameters.ParameterReportType.customConsumptionProfile:
                        customReportType = PSCustomReportType.customConsumptionProfile;
                        tableToLoad = "energyConsumptionProfiles";
                        break;

                    // Power-plan reports load the customPowerPlans table, which DatabindGridView1
                    // lays out with its six-column power-plan layout.
                    case (int)ReportParameters.ParameterReportType.customPowerPlan:
                        customReportType = PSCustomReportType.customPowerPlan;
                        tableToLoad = "customPowerPlans";
                        lblConsumptionProfiles.Text = "Custom Power Plans & Savings";
                        break;

                    case (int)ReportParameters.ParameterReportType.topPowerSavers:
                        customReportType = PSCustomReportType.customTopPowerSavers;
                        // An empty table name makes the summary grid binding be skipped below. Top
                        // and bottom reports therefore keep isPowerSavePluginInstalled true and go
                        // straight to the detail grid check.
                        tableToLoad = "";
                        lblDetails.Text = "";

                        // don't show summary for top/bottom charts
                        this.SummaryDiv.Visible = false;
                        break;

                    case (int)ReportParameters.ParameterReportType.bottomPowerSavers:
                        customReportType = PSCustomReportType.customBottomPowerSavers;
                        tableToLoad = "";
                        lblDetails.Text = "";

                        // don't show summary for top/bottom charts
                        this.SummaryDiv.Visible = false;
                        break;
                }
    
                // Argument setup, generation, label filling and grid binding all sit inside this
                // try. A missing table or row in the generated DataSet therefore ends in the
                // redirect below.
                try
                {
                    // set the report generation arguments
                    ReportGenerationArgs reportGenArgs = new ReportGenerationArgs();
                    // Dates, include flags, time window and weekdays are copied unchanged from the
                    // session parameters.
                    reportGenArgs.FromDate = reportParameters.FromDate;
                    reportGenArgs.ToDate = reportParameters.ToDate;
                    reportGenArgs.ReportType = reportType;
                    reportGenArgs.PSCustomReportType = customReportType;
                    reportGenArgs.IncludeDetailedReport = reportParameters.IncludeDetailedReport;
                    reportGenArgs.IncludeWksIpAddress = reportParameters.IncludeWksIpAddress;
                    reportGenArgs.IncludeWksMACAddress = reportParameters.IncludeWksMACAddress;
                    reportGenArgs.IncludeWksName = reportParameters.IncludeWksName;
                    // Always false on this page, even for requests that arrived with the HP query
                    // value.
                    reportGenArgs.FromHomePage = false;
                    // Fixed at 25 here rather than taken from the request parameters.
                    reportGenArgs.NoOfWksReport = 25;
                    reportGenArgs.ReportOnEventsBetween = reportParameters.ReportOnEventsBetween;
                    reportGenArgs.ReportTimespanAndWeekdays = reportParameters.ReportTimespanAndWeekdays;
                    reportGenArgs.ReportWeekDays = reportParameters.ReportWeekDays;
                    reportGenArgs.StartTime = reportParameters.StartTime;
                    reportGenArgs.EndTime = reportParameters.EndTime;
                    // The report name is derived from the report type chosen above, not copied
                    // from reportParameters.Name.
                    reportGenArgs.ReportName = ReportingParser.GetReportName(reportGenArgs.ReportType);

                    // get the report results as a dataset
                    PowerSaveReportGenerator psReportGen = new PowerSaveReportGenerator(reportGenArgs);
                    // Both ds and _UpgradeVersion must be set before SetReportSummaryLabel and the
                    // grid binders run, because those read the fields for wording and columns.
                    this.ds = psReportGen.GetReportAsDataSet();
                    this._UpgradeVersion = psReportGen.CurrentVersion;

                    // Only power-plan reports are relabelled here. Consumption-profile and
                    // top/bottom reports keep the heading left by the switch.
                    if (customReportType == PSCustomReportType.customPowerPlan && this._UpgradeVersion > 1) // label as 'custom policy' if version is upgraded
                    {
                        this.lblConsumptionProfiles.Text = "Custom Policies & Savings";
                    }

                    // save the custom report object
                    Session["ReportGenerationArgs"] = reportGenArgs;
                    // Both the arguments and the generator's report data are kept in session,
                    // leaving them available to later requests in the same session.
                    Session["ReportData"] = psReportGen.GetReportData();

                    // set report summary labels
                    this.SetReportSummaryLabel(this.ds, reportType, customReportType, reportParameters.ReportOnEventsBetween);

                    // bind datagrid depending on the report summary table dataset
                    bool isPowerSavePluginInstalled = true;
                    // DatabindGridView1 returns false when ds has no table of that name, and that
                    // result is what selects the not-installed view below.
                    if (!String.IsNullOrEmpty(tableToLoad))
                    {
                        isPowerSavePluginInstalled = this.DatabindGridView1(ds, reportType, tableToLoad);
                    }
                    // Reached when the summary table exists or was skipped. The detail grid is
                    // bound only if a detailed report was requested; otherwise its block is
                    // hidden.
                    if (isPowerSavePluginInstalled)
                    {
                        // if we need to show detailed sub reports then use the non-generic method
                        if (reportGenArgs.IncludeDetailedReport)
                        {
                            this.DatabindGridView2(ds, reportType, customReportType, reportParameters); // use this method if not using the generic way
                        }
                        else
                        {
                            this.DetailDiv.Visible = false;
                        }

                        // set disclaimer labels
                        DataRow drSummaryCalcs = ds.Tables["reportSummary"].Rows[ds.Tables["reportSummary"].Rows.Count-1];
                        // Both values are read by position from the last row of reportSummary,
                        // counting back from its column count. With 20 columns, the energy label
                        // takes index 13 and the savings label index 9. An empty reportSummary
                        // makes the row index -1, which throws and leads to the redirect.
                        this.lblEnergySavings.Text = drSummaryCalcs.ItemArray.GetValue(drSummaryCalcs.ItemArray.Length - 7).ToString();
                        this.lblSavings.Text = drSummaryCalcs.ItemArray.GetValue(drSummaryCalcs.ItemArray.Length - 11).ToString();
                    }
                    else
                    {
                        // Shown instead of the summary and detail blocks when the summary table is
                        // absent from ds.
                        this.DivPowerSaveNotInstalled.Visible = true;
                        this.BriefInfo.Visible = false;
                        this.DetailDiv.Visible = false;
                    }
                }
                catch (Exception ex) // on error redirect user
                {
                    // Only the exception message is traced. Response.Redirect(string) ends the
                    // current response, so nothing after it runs in this request.
                    System.Diagnostics.Trace.Write("bindDataGridView1 got an exception :" + ex.Message);
                    Response.Redirect("Oops.aspx");
                }
            }
        }

        /// <summary>
        /// Fills the header and totals labels from row 0 of reportSummary. Actual or potential
        /// wording follows the report type, and disclaimer wording follows the custom type and
        /// _UpgradeVersion. It throws if the table is missing or has no rows, and the caller's
        /// catch then redirects.
        /// </summary>
        private void SetReportSummaryLabel(DataSet ds, PSReportType reportType, PSCustomReportType customReportType, bool reportsEventBetween)
        {
            this.lblReportTitle.Text = ds.Tables["reportSummary"].Rows[0]["Title"].ToString();
            this.lblReportFromDate.Text = ds.Tables["reportSummary"].Rows[0]["StartDate"].ToString();
            this.lblReportToDate.Text = ds.Tables["reportSummary"].Rows[0]["EndDate"].ToString();
	    this.lblWeekdays.Text = ds.Tables["reportSummary"].Rows[0]["TimespanAndWeekdays"].ToString();
            this.lblRprtCrnDate.Text = ds.Tables["reportSummary"].Rows[0]["CreationDateTime"].ToString();
            this.lblNoOfWks.Text = ds.Tables["reportSummary"].Rows[0]["NumberOfWorkstations"].ToString(); 

            // fullOperation reports describe what was saved; every other report type is worded as
            // potential savings.
            if (reportType == PSReportType.fullOperation)
            {
	            this.lblSummaryDesc.Text = "The energy saved by powering down your ";
                this.lblAverageSavings.Text = "Average Savings:";
                this.lblTotalEnergySaved.Text = "Total Energy Saved:";
                this.lblTotalCurrencySavedText.Text = "Total Currency Saved:";
                this.lblDisclaimer1.Text = "Power Save has Saved";
            }
            else
            {
                this.lblSummaryDesc.Text = "The potential energy saved by powering down your ";
                this.lblAverageSavings.Text = "Average Potential Savings:";
                this.lblTotalEnergySaved.Text = "Total Potential Energy Savings:";
                this.lblTotalCurrencySavedText.Text = "Total Potential Currency Savings:";
                this.lblDisclaimer1.Text = "If Power Save had been enabled during the audit period you could have saved";
            }

            // Consumption-profile reports always get profile wording. Other custom types say
            // Policies when the version is above 1 and Power Plans otherwise, so this relies on
            // _UpgradeVersion being set before the call.
            if (customReportType == PSCustomReportType.customConsumptionProfile)
            {
                this.lblDisclaimerDesc.Text = "The Consumption Profiles used in this report are based on the most recently applied Consumption Profiles.";
            }
            else if (this._UpgradeVersion > 1)
            {
                this.lblDisclaimerDesc.Text = "The Policies used in this report are based on the most recently applied Policies.";
            }
            else
            {
                this.lblDisclaimerDesc.Text = "The Power Plans used in this report are based on the most recently applied Power Policies.";
            }

            this.lblAvgPotentialSavings.Text = ds.Tables["reportSummary"].Rows[0]["AverageSavings"].ToString();
            // Only the two energy totals get a kWh suffix; the other values are shown as their
            // ToString text.
            this.lblTotalPotentialEnergySavings.Text = ds.Tables["reportSummary"].Rows[0]["TotalEnergySaved"].ToString() + " kWh";
            this.lblTotalEnergyConsumed.Text = ds.Tables["reportSummary"].Rows[0]["TotalEnergyConsumed"].ToString() + " kWh";
            this.lblTotalCostOfEnergyConsumed.Text = ds.Tables["reportSummary"].Rows[0]["TotalCostOfEnergyConsumed"].ToString();
            this.lblTotalProjectAnnualSavings.Text = ds.Tables["reportSummary"].Rows[0]["TotalProjectedAnnualSavings"].ToString();
            this.lblTotalCurrencySaved.Text = ds.Tables["reportSummary"].Rows[0]["TotalSavings"].ToString();

            // NumberOfWorkstations from row 0 fills both this label and lblNoOfWks.
            this.lblPotentialNoOfWks.Text = ds.Tables["reportSummary"].Rows[0]["NumberOfWorkstations"].ToString();
            this.lblCO2.Text = ds.Tables["reportSummary"].Rows[0]["CO2EquivalentOfEnergySaved"].ToString();
            this.lblForest.Text = ds.Tables["reportSummary"].Rows[0]["PlantingEquivalentOfEnergySaved"].ToString();
            this.lblOil.Text = ds.Tables["reportSummary"].Rows[0]["OilOfBarrelsEquivalentOfEnergySaved"].ToString();
            this.lblRoad.Text = ds.Tables["reportSummary"].Rows[0]["CarsOffTheRoadEquivalentOfEnergySaved"].ToString();
        }

        /// <summary>
        /// Rebinds only the detail grid when it pages, using the ds produced earlier in this
        /// request rather than generating again. It recomputes the report and custom types from the
        /// session parameters to pass to DatabindGridView2.
        /// </summary>
        private void bindDataGridView2()
        {
            Response.ClearContent();
            Response.ContentType = "text/html";

            // get reportroperties from session
            if (Session["ReportParameters"] != null)
            {
                ReportParameters reportParameters = Session["ReportParameters"] as ReportParameters;

                // set reports 'type' depending on report 'name'
                PSReportType reportType = (reportParameters.Name.Equals("Full operation reports")) ? PSReportType.fullOperation : PSReportType.potentialSavings;

                // Defaults to customConsumptionProfile when ReportType matches none of the cases.
                // No table name or heading is changed in this switch.
                PSCustomReportType customReportType = PSCustomReportType.customConsumptionProfile;
                switch (reportParameters.ReportType)
                {
                    case (int)ReportParameters.ParameterReportType.customConsumptionProfile:
                        customReportType = PSCustomReportType.customConsumptionProfile;
                        break;

                    case (int)ReportParameters.ParameterReportType.customPowerPlan:
                        customReportType = PSCustomReportType.customPowerPlan;
                        break;

                    case (int)ReportParameters.ParameterReportType.topPowerSavers:
                        customReportType = PSCustomReportType.customTopPowerSavers;
                        break;

                    case (int)ReportParameters.ParameterReportType.bottomPowerSavers:
                            customReportType = PSCustomReportType.customBottomPowerSavers;
                        break;
                }

                try
                {
                    // Set again because top and bottom reports blank this heading when
                    // bindDataGridView1 runs earlier in the same request.
                    this.lblDetails.Text = "Detailed Power Save Performance Report";
                    // ds is null when Page_Load's bind found no parameters in session, and in that
                    // case nothing is rebound.
                    if (this.ds != null)
                    {
                        this.DatabindGridView2(ds, reportType, customReportType, reportParameters);
                    }
                }
                catch (Exception ex) // on error redirect user
                {
                    System.Diagnostics.Trace.Write("bindDataGridView2 got an exception :" + ex.Message);
                    Response.Redirect("Oops.aspx");
                }
            }
        }

        // generic databind method for any report summary datatable	
        private bool DatabindGridView1(DataSet ds, PSReportType reportType, string summaryTableName)
        {
            // Columns are created only on the first request, not on postbacks, while the data
            // binding at the end runs every time. The customPowerPlans table gets six columns;
            // every other summary table gets eight, or nine when _UpgradeVersion is exactly 1.
            if (!IsPostBack)
            {
                // create datacolumns dynamically according to report
                ReportingDatabaseHandler dbHandler = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);
                // The currency symbol is read through the connectionstring entry of the
                // configuration and is used only in header text.
                string currencySym = dbHandler.GetCurrencySymbol();

                if (summaryTableName.Equals("customPowerPlans"))
                {
                    BoundField lacNameColumn = new BoundField();
                    lacNameColumn.DataField = "Name";
                    lacNameColumn.HeaderText = "Name";
                    lacNameColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

                    BoundField wksCountColumn = new BoundField();
                    wksCountColumn.DataField = "WorkstationCount";
                    wksCountColumn.HeaderText = "Workstation Count";
                    wksCountColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField avgSavingsColumn = new BoundField();
                    avgSavingsColumn.DataField = "PotentialAvgSavings";
                    // Header wording follows the report type. With a symbol of $, a fullOperation
                    // header reads Average Savings, a line break, then ($).
                    if (reportType == PSReportType.fullOperation)
                    {
                        avgSavingsColumn.HeaderText = "Average Savings" + System.Environment.NewLine
                               + "(" + currencySym + ")";
                    }
                    else
                    {
                        avgSavingsColumn.HeaderText = "Potential Average Savings" + System.Environment.NewLine
                            + "(" + currencySym + ")";
                    }
                    avgSavingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField energyConsumedColumn = new BoundField();
                    energyConsumedColumn.DataField = "EnergyConsumed";
                    energyConsumedColumn.HeaderText = "Energy Consumed" + System.Environment.NewLine + "(kWh)";
                    energyConsumedColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    // The power-plan layout binds the PotentialEnergySavings and PotentialSavings
                    // fields for both report types; only the header wording changes.
                    BoundField potentialSavingsColumn = new BoundField();
                    potentialSavingsColumn.DataField = "PotentialEnergySavings";
                    if (reportType == PSReportType.fullOperation)
                    {
                        potentialSavingsColumn.HeaderText = "Energy Saved" + System.Environment.NewLine + "(kWh)";
                    }
                    else
                    {
                        potentialSavingsColumn.HeaderText = "Potential Energy Savings" + System.Environment.NewLine + "(kWh)";
                    }
                    potentialSavingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField savingsColumn = new BoundField();
                    savingsColumn.DataField = "PotentialSavings";
                    if (reportType == PSReportType.fullOperation)
                    {
                        savingsColumn.HeaderText = "Savings" + System.Environment.NewLine
                            + "(" + currencySym + ")";
                    }
                    else
                    {
                        savingsColumn.HeaderText = "Potential Savings" + System.Environment.NewLine
                            + "(" + currencySym + ")";
                    }
                    savingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    // Columns appear in the order they are added: name, workstation count, average
                    // savings, energy consumed, energy savings, savings.
                    GridViewWithPager1.Columns.Add(lacNameColumn);
                    GridViewWithPager1.Columns.Add(wksCountColumn);
                    GridViewWithPager1.Columns.Add(avgSavingsColumn);
                    GridViewWithPager1.Columns.Add(energyConsumedColumn);
                    GridViewWithPager1.Columns.Add(potentialSavingsColumn);
                    GridViewWithPager1.Columns.Add(savingsColumn);
                }
                else
                {
                    // Profile layout: watt ratings for the monitor and computer states come first,
                    // followed by workstation count, energy saved and savings.
                    BoundField nameColumn = new BoundField();
                    nameColumn.DataField = "Name";
                    nameColumn.HeaderText = "Name";
                    nameColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

                    BoundField MonitorOnColumn = new BoundField();
                    MonitorOnColumn.DataField = "MonitorOn";
                    MonitorOnColumn.HeaderText = "Monitor On" + System.Environment.NewLine + "(watts)";
                    MonitorOnColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField MonitorStandbyColumn = new BoundField();
                    MonitorStandbyColumn.DataField = "MonitorStandby";
                    MonitorStandbyColumn.HeaderText = "Monitor Standby" + System.Environment.NewLine + "(watts)";
                    MonitorStandbyColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField PCOnColumn = new BoundField();
                    PCOnColumn.DataField = "PCOn";
                    PCOnColumn.HeaderText = "Computer On" + System.Environment.NewLine + "(watts)";
                    PCOnColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField PCStandbyColumn = new BoundField();
                    PCStandbyColumn.DataField = "PCStandby";
                    PCStandbyColumn.HeaderText = "Computer Standby" + System.Environment.NewLine + "(watts)";
                    PCStandbyColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField EnergyCostColumn = null;
                    // Built only when the version is exactly 1. At 0 or above 1 it stays null, and
                    // the matching check further down keeps it out of the grid.
                    if (this._UpgradeVersion == 1)
                    {
                        EnergyCostColumn = new BoundField();
                        EnergyCostColumn.DataField = "EnergyCost";
                        EnergyCostColumn.HeaderText = "Energy Cost" + System.Environment.NewLine + "(¢/KWh)";
                        EnergyCostColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                    }

                    BoundField wksCountColumn = new BoundField();
                    wksCountColumn.DataField = "WorkstationCount";
                    wksCountColumn.HeaderText = "Workstation Count";
                    wksCountColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    // Profile tables bind the EnergySaved and Savings fields, unlike the
                    // power-plan layout's Potential-prefixed fields.
                    BoundField energySavedColumn = new BoundField();
                    energySavedColumn.DataField = "EnergySaved";
                    if (reportType == PSReportType.fullOperation)
                    {
                        energySavedColumn.HeaderText = "Energy Saved" + System.Environment.NewLine + "(kWh)";
                    }
                    else
                    {
                        energySavedColumn.HeaderText = "Potential Energy Savings" + System.Environment.NewLine + "(kWh)";
                    }
                    energySavedColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    BoundField savingsColumn = new BoundField();
                    savingsColumn.DataField = "Savings";
                    if (reportType == PSReportType.fullOperation)
                    {
                        savingsColumn.HeaderText = "Savings" + System.Environment.NewLine
                            + "(" + currencySym + ")";
                    }
                    else
                    {
                        savingsColumn.HeaderText = "Potential Savings" + System.Environment.NewLine
                            + "(" + currencySym + ")";
                    }
                    savingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                    GridViewWithPager1.Columns.Add(nameColumn);
                    GridViewWithPager1.Columns.Add(MonitorOnColumn);
                    GridViewWithPager1.Columns.Add(MonitorStandbyColumn);
                    GridViewWithPager1.Columns.Add(PCOnColumn);
                    GridViewWithPager1.Columns.Add(PCStandbyColumn);
                    if (this._UpgradeVersion == 1)
                    {
                        GridViewWithPager1.Columns.Add(EnergyCostColumn);
                    }
                    GridViewWithPager1.Columns.Add(wksCountColumn);
                    GridViewWithPager1.Columns.Add(energySavedColumn);
                    GridViewWithPager1.Columns.Add(savingsColumn);
                }
            }

            // DataTableCollection's string indexer returns null for an unknown name, so a missing
            // table gives false without throwing.
            if (ds.Tables[summaryTableName] != null)
            {
                GridViewWithPager1.DataSource = ds.Tables[summaryTableName].DefaultView;
                GridViewWithPager1.DataBind();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the detail grid's columns from the include flags in the parameters and binds the
        /// grid to the IncludeDetailedReport table of ds. If that table is absent, reading its
        /// DefaultView throws, and the callers' catch turns that into a redirect.
        /// </summary>
        private void DatabindGridView2(DataSet ds, PSReportType reportType,
            PSCustomReportType customReportType, ReportParameters reportParameters)
        {
            // As with the summary grid, columns are created only on the first request, and later
            // requests only rebind the data.
            if (!IsPostBack)
            {
                // create datacolumns dynamically accodring to the report params
                BoundField wksNameColumn = null;
                // The three workstation-identity columns are built only when their flags are set.
                // They are added further down under the same flags, so a null field is never added
                // to the grid.
                if (reportParameters.IncludeWksName)
                {
                    wksNameColumn = new BoundField();
                    wksNameColumn.DataField = "wksName";
                    wksNameColumn.HeaderText = "Workstation Name";
                    wksNameColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                }

                BoundField ipAddressColumn = null;
                if (reportParameters.IncludeWksIpAddress)
                {
                    ipAddressColumn = new BoundField();
                    ipAddressColumn.DataField = "IPAddress";
                    ipAddressColumn.HeaderText = "IP Address";
                    ipAddressColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                }

                BoundField macAddressColumn = null;
                if (reportParameters.IncludeWksMACAddress)
                {
                    macAddressColumn = new BoundField();
                    macAddressColumn.DataField = "MACAddress";
                    macAddressColumn.HeaderText = "MAC Address";
                    macAddressColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                }

                BoundField powerPlanColumn = new BoundField();
                powerPlanColumn.DataField = "PowerPlan";
                // Same three-way wording as the disclaimer: Consumption Profile for profile
                // reports, otherwise Policy for versions above 1, otherwise Power Plan.
                if (customReportType == PSCustomReportType.customConsumptionProfile)
                {
                    powerPlanColumn.HeaderText = "Consumption Profile";
                }
                else if (this._UpgradeVersion > 1) // label as 'policy' if version is upgraded
                {
                    powerPlanColumn.HeaderText = "Policy";
                }
                else
                {
                    powerPlanColumn.HeaderText = "Power Plan";
                }
                powerPlanColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

                BoundField serverNameColumn = new BoundField();
                serverNameColumn.DataField = "ServerName";
                serverNameColumn.HeaderText = "Server Name";
                serverNameColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Left;

                BoundField monitorStandbyColumn = new BoundField();
                monitorStandbyColumn.DataField = "MonitorStandby";
                monitorStandbyColumn.HeaderText = "Monitor Standby" + System.Environment.NewLine + "(days)";
                monitorStandbyColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                BoundField computerStandbyColumn = new BoundField();
                computerStandbyColumn.DataField = "ComputerStandby";
                computerStandbyColumn.HeaderText = "Computer Standby" + System.Environment.NewLine + "(days)";
                computerStandbyColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                BoundField computerOffColumn = new BoundField();
                computerOffColumn.DataField = "ComputerOff";
                computerOffColumn.HeaderText = "Computer Off" + System.Environment.NewLine + "(days)";
                computerOffColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                BoundField potentialSavingsColumn = new BoundField();
                potentialSavingsColumn.DataField = "PotentialEnergySavings";
                if (reportType == PSReportType.fullOperation)
                {
                    potentialSavingsColumn.HeaderText = "Energy Saved" + System.Environment.NewLine + "(kWh)";
                }
                else
                {
                    potentialSavingsColumn.HeaderText = "Potential Energy Savings" + System.Environment.NewLine + "(kWh)";
                }
                potentialSavingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                BoundField energyConsumedColumn = new BoundField();
                energyConsumedColumn.DataField = "EnergyConsumed";
                energyConsumedColumn.HeaderText = "Energy Consumed" + System.Environment.NewLine + "(kWh)";
                energyConsumedColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                BoundField savingsColumn = new BoundField();
                savingsColumn.DataField = "PotentialSavings";
                // The currency symbol is fetched again here, separately from the summary grid's
                // lookup.
                ReportingDatabaseHandler dbHandler = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);
                string currencySym = dbHandler.GetCurrencySymbol();
                if (reportType == PSReportType.fullOperation)
                {
                    savingsColumn.HeaderText = "Savings" + System.Environment.NewLine
                       + "(" + currencySym + ")";
                }
                else
                {
                    savingsColumn.HeaderText = "Potential Savings" + System.Environment.NewLine
                        + "(" + currencySym + ")";
                }
                savingsColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                // SrNo has a blank header and is always the first column.
                BoundField srNoColumn = new BoundField();
                srNoColumn.DataField = "SrNo";
                srNoColumn.HeaderText = " ";
                srNoColumn.ItemStyle.HorizontalAlign = HorizontalAlign.Right;

                // Final order is SrNo, then the included identity columns, then eight fixed
                // columns. With name and IP address included and MAC excluded, the grid has 1 + 2
                // + 8 = 11 columns.
                this.GridViewWithPager2.Columns.Add(srNoColumn);

                if (reportParameters.IncludeWksName)
                {
                    GridViewWithPager2.Columns.Add(wksNameColumn);
                }
                if (reportParameters.IncludeWksIpAddress)
                {
                    GridViewWithPager2.Columns.Add(ipAddressColumn);
                }
                if (reportParameters.IncludeWksMACAddress)
                {
                    GridViewWithPager2.Columns.Add(macAddressColumn);
                }

                GridViewWithPager2.Columns.Add(powerPlanColumn);
                GridViewWithPager2.Columns.Add(serverNameColumn);
                GridViewWithPager2.Columns.Add(monitorStandbyColumn);
                GridViewWithPager2.Columns.Add(computerStandbyColumn);
                GridViewWithPager2.Columns.Add(computerOffColumn);
                GridViewWithPager2.Columns.Add(potentialSavingsColumn);
                GridViewWithPager2.Columns.Add(energyConsumedColumn);
                GridViewWithPager2.Columns.Add(savingsColumn);

            }

            // databind the grid
            GridViewWithPager2.DataSource = ds.Tables["IncludeDetailedReport"].DefaultView;
            GridViewWithPager2.DataBind();
        }

        #endregion

    }
}
