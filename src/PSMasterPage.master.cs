/*
 * Code-behind for the site master page. On each load it checks the database schema version to set
 * the label of one menu entry. It also sends the logo image button to the home page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Web.UI.DataVisualization.Charting;

namespace PSWebReports
{
    public partial class PSMasterPage : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

            ReportingDatabaseHandler db = new ReportingDatabaseHandler(ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString);

            // Schema versions above 1 label the second child of the first menu item as custom
            // policies, and older schemas label it as custom power plans.
            if (db.DataBaseSchemaVersion > 1)
                Menu1.Items[0].ChildItems[1].Text = "Savings by Custom Policies";
            else
                Menu1.Items[0].ChildItems[1].Text = "Savings by Custom Power Plans";
        }

        protected void Button1_Click(object sender, EventArgs e)
        {

        }
        protected void ImgPSbeta_Click(object sender, ImageClickEventArgs e)
        {
            // Clicking the logo image always redirects to HomePage.aspx.
            this.Response.Redirect("HomePage.aspx");
        }
    }
}
