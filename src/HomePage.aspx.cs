/*
 * Builds a dashboard out of twelve placeholders, treated as three columns of four slots, and fills
 * them with widget controls made by GetWidget. Page_Load reads a saved layout from the WODR cookie
 * and checks it. If it passes, each digit in the layout names the widget that goes into the
 * matching slot. If there is no cookie or the layout is rejected, a fixed six-widget layout is
 * used instead. GetWidget turns an index from 0 to 5 into a configured Widget user control, and a
 * SqlException during loading ends in a redirect to Oops.aspx.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PSWebReports {
    public partial class HomePage : Page {
        /// <summary>
        /// Runs on every request, so the layout is rebuilt from the cookie each time. The cookie
        /// layout and the default layout never both apply, because the fallback runs only when
        /// positions is empty.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e) {
            try {
                using(var connection =
                    new SqlConnection(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString)) {
                    connection.Open();

                    Title = "Obvilix Dashboard";

                    // Get returns null when the browser sent no cookie of that name, which leads
                    // straight to the default layout below.
                    var value = Request.Cookies.Get("WODR");

                    String[] columnsPosn;
                    String positions = "";


                    if(value != null) {
                        // Decoded before parsing so that escaped separators such as %3A and %26
                        // become ':' and '&' before the split.
                        positions = Uri.UnescapeDataString(value.Value);
                        // A '-1' anywhere in the decoded text discards the whole layout, and the
                        // empty string then selects the default layout.
                        if(positions.Contains("-1")) {
                            positions = "";
                        }
                        // So is a layout with fewer than three '&'-separated entries, or with
                        // anything but digits in the four places after a column's ':'.
                        columnsPosn = positions.Split('&');
                        // When an entry has no ':', IndexOf gives -1, so the check starts at the
                        // entry's first character. Entries after the third are not checked.
                        if(columnsPosn.Length < 3 || columnsPosn.Take(3).Any(column =>
                            column.Substring(column.IndexOf(':') + 1).Take(4).Any(digit => digit < '0' || digit > '9'))) {
                            positions = "";
                        }
                        if(positions != "") {
                            // Only the first three entries are read.
                            for(int i = 0; i < 3; i++) {
                                // The characters after ':' are widget indexes for this column's
                                // slots, top first. For example, with "a:012&b:34&c:5", entry 0
                                // puts widgets 0, 1 and 2 into PlaceHolder1 to 3, entry 1 puts 3
                                // and 4 into PlaceHolder5 and 6, and entry 2 puts 5 into
                                // PlaceHolder9. Characters after the fourth are ignored.
                                char[] widgetArr = columnsPosn[i].Substring(
                                    columnsPosn[i].IndexOf(':') + 1).ToCharArray();
                                // An entry with nothing after ':' leaves its column empty rather
                                // than failing.
                                if(widgetArr.Length != 0) {
                                    // Entry 0 fills PlaceHolder1 to 4, entry 1 fills PlaceHolder5
                                    // to 8, and entry 2 fills PlaceHolder9 to 12. Each Length
                                    // check stops at the number of characters present.
                                    if(i == 0) {
                                        PlaceHolder1.Controls.Add(
                                            GetWidget(Convert.ToInt32(widgetArr[0].ToString())));
                                        if(widgetArr.Length > 1) {
                                            PlaceHolder2.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[1].ToString())));
                                        }
                                        if(widgetArr.Length > 2) {
                                            PlaceHolder3.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[2].ToString())));
                                        }
                                        if(widgetArr.Length > 3) {
                                            PlaceHolder4.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[3].ToString())));
                                        }
                                    } else if(i == 1) {
                                        PlaceHolder5.Controls.Add(
                                            GetWidget(Convert.ToInt32(widgetArr[0].ToString())));
                                        if(widgetArr.Length > 1) {
                                            PlaceHolder6.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[1].ToString())));
                                        }
                                        if(widgetArr.Length > 2) {
                                            PlaceHolder7.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[2].ToString())));
                                        }
                                        if(widgetArr.Length > 3) {
                                            PlaceHolder8.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[3].ToString())));
                                        }
                                    } else {
                                        PlaceHolder9.Controls.Add(
                                            GetWidget(Convert.ToInt32(widgetArr[0].ToString())));
                                        if(widgetArr.Length > 1) {
                                            PlaceHolder10.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[1].ToString())));
                                        }
                                        if(widgetArr.Length > 2) {
                                            PlaceHolder11.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[2].ToString())));
                                        }
                                        if(widgetArr.Length > 3) {
                                            PlaceHolder12.Controls.Add(
                                                GetWidget(Convert.ToInt32(widgetArr[3].ToString())));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached with an empty positions both when no cookie was sent and when the
                    // checks above cleared the layout.
                    if(value == null || positions == "") {
                        // The default layout fills the first two slots of each column with indexes
                        // 0 to 5 in order, leaving PlaceHolder3, 4, 7, 8, 11 and 12 empty.
                        PlaceHolder[] columns = {PlaceHolder1, PlaceHolder2, PlaceHolder5, PlaceHolder6, PlaceHolder9, PlaceHolder10};

                        for(var i = 0; i < 6; i++) {
                            columns[i].Controls.Add(GetWidget(i));
                        }
                    }
                }
            } catch(SqlException) {
                // A SqlException from opening the connection, or from anywhere later in the block,
                // sends the browser to the error page instead of rendering the dashboard.
                Response.Redirect("Oops.aspx");
            }
        }

        /// <summary>
        /// Each call loads a new instance of Widget.ascx, so every slot gets its own control. The
        /// index selects the title, content and click target.
        /// </summary>
        public Widget GetWidget(Int32 index) {
            var widget = (Widget) LoadControl("~/Widget.ascx");
            var dt = DateTime.Now;
            switch(index) {
                // Index 0 is a fixed banner with no header and no collapse, configure or remove
                // options. Its content is a background image, and a click opens an external page
                // in a new window.
                case 0:
                    widget.Title = "Power Save";
                    widget.IsCollapsible = false;
                    widget.IsConfigurable = false;
                    widget.IsRemovable = false;
                    widget.OpenInNewWindow = true;
                    widget.IsHeadVisible = false;
                    widget.ContentBGImage = "images/ObvilixPowerSave.png";
                    widget.OnContentClick = "http://www.obvilix.com/en-uk/enterprise/power-save_en-uk/";
                    break;

                // Indexes 1 to 5 load their content from a page under AjaxPages and link to
                // ShowReport.aspx. The WN parameter in each link equals the case index.
                case 1:
                    widget.Title = "Overall Savings";
                    widget.ContentPageUrl = "AjaxPages/OverallSavings.aspx";
                    widget.OnContentClick = "ShowReport.aspx?CRT=1&HP=1&WN=1";
                    break;

                case 2:
                    widget.Title = "Savings Trend";
                    widget.ContentPageUrl = "AjaxPages/SavingsTrend.aspx";
                    widget.OnContentClick = "ShowReport.aspx?CRT=1&HP=1&WN=2";
                    break;

                case 3:
                    widget.Title = "Hourly Power Savings";
                    widget.ContentPageUrl = "AjaxPages/HourlyPowerCost.aspx";
                    widget.OnContentClick = "ShowReport.aspx?CRT=1&HP=1&WN=3";
                    break;

                case 4:
                    widget.Title = "Top Energy Savers";
                    widget.ContentPageUrl = "AjaxPages/TopEnergySaver.aspx";
                    widget.OnContentClick = "ShowReport.aspx?CRT=3&HP=1&WN=4";
                    break;

                case 5:
                    widget.Title = "Bottom Energy Savers";
                    widget.ContentPageUrl = "AjaxPages/BottomEnergySaver.aspx";
                    widget.OnContentClick = "ShowReport.aspx?CRT=4&HP=1&WN=5";
                    break;
            }
            // Indexes outside 0 to 5, such as the digits 6 to 9 that the cookie check still
            // accepts, return the loaded control with none of these properties set.
            return widget;
        }
    }
}
