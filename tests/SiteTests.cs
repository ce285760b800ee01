/*
 * Drives the running site over HTTP and checks the HTML, redirects and downloads it returns, using
 * the database file under src/App_Data. Send manages cookies itself: it sends the field cookie
 * unless other cookies are given, and it stores the first Set-Cookie it receives, so calls made by
 * one test share a session. xUnit creates a new instance for each test, so every test starts with
 * no session. Tests that change or move the database file undo the change in finally, so later
 * tests still see the sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace PSWebReports.Tests
{
    /// <summary>
    /// Through the site that tests/run.sh starts on 127.0.0.1 (PS_SITE_URL), on its sample database.
    /// </summary>
    public class SiteTests
    {
        private static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("PS_SITE_URL") ?? "http://127.0.0.1:8089/");
        private static readonly string Database = Path.Combine(TestDatabase.Root, "src", "App_Data", "reporting.db");
        /// <summary>
        /// A DR value in the parser's month-first form, from midnight 30 days ago to 23:59:59
        /// today.
        /// </summary>
        private static readonly string Range = "&DR=" + HttpUtility.UrlEncode(DateTime.Today.AddDays(-30).ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture)
            + " 12:0:0 AM;" + DateTime.Today.ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture) + " 11:59:59 PM");

        private string cookie = "";

        private HttpResponseMessage Send(string path, string cookies = null, Dictionary<string, string> form = null)
        {
            // Redirects are not followed, so a test can read the Location of a redirect. Automatic
            // cookies are off, so the Cookie header set below is the only one sent.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }))
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, new Uri(Site, path));
                // Cookies given to the call replace the session cookie for this request only; with
                // neither, an empty header is sent.
                request.Headers.Add("Cookie", cookies ?? cookie);
                if (form != null)
                {
                    request.Content = new FormUrlEncodedContent(form);
                }
                HttpResponseMessage response = client.SendAsync(request).Result;
                IEnumerable<string> session;
                if (response.Headers.TryGetValues("Set-Cookie", out session))
                {
                    // Keeps only the name=value part of the first Set-Cookie: "name=value; path=/"
                    // is stored as "name=value".
                    cookie = session.First().Split(';')[0];
                }
                return response;
            }
        }

        private string Get(string path, string cookies = null)
        {
            HttpResponseMessage response = Send(path, cookies);
            // Anything other than 200, a redirect included, fails the test here.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static int Count(string text, string part)
        {
            // Counts non-overlapping literal occurrences; Regex.Escape stops characters such as
            // '=' or '"' from acting as regex syntax.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        private static void ChangeDatabase(string sql)
        {
            TestDatabase.Execute("Data Source=" + Database, sql);
        }

        [Fact]
        public void DashboardWidgetsFill()
        {
            string home = Get("HomePage.aspx");
            // The default layout has five widgets, each with one contentpageurl attribute.
            Assert.Equal(5, Count(home, "contentpageurl="));
            Assert.Contains("Dashboard.js", home);

            string overall = Get("AjaxPages/OverallSavings.aspx");
            Assert.Matches("trees planted", overall);
            Assert.DoesNotMatch(@"<span class=""widget-content-digits"">0\.0</span>", overall);
            // The Charting stub draws one circle per point, so 30 circles means one point for each
            // of the last 30 days.
            Assert.Equal(30, Count(Get("AjaxPages/SavingsTrend.aspx"), "<circle"));
            Assert.Contains("<polygon", Get("AjaxPages/HourlyPowerCost.aspx"));
            Assert.Equal(5, Count(Get("AjaxPages/TopEnergySaver.aspx"), "alt=\"pcimage\""));
            Assert.Equal(5, Count(Get("AjaxPages/BottomEnergySaver.aspx"), "alt=\"pcimage\""));
        }

        [Fact]
        public void WidgetSettingsAndLayoutComeFromCookies()
        {
            string thirtyDays = Get("AjaxPages/OverallSavings.aspx");
            // The cookie name contains spaces; only the value is escaped.
            string oneDay = Get("AjaxPages/OverallSavings.aspx", "Overall Savings Settings=" + Uri.EscapeDataString("type:0&period:0"));
            Assert.NotEqual(thirtyDays, oneDay);

            string layout = Get("HomePage.aspx", "WODR=" + Uri.EscapeDataString("c1:0&c2:1&c3:"));
            Assert.Equal(1, Count(layout, "contentpageurl="));
            Assert.Contains("AjaxPages/OverallSavings.aspx", layout);

            // A layout with fewer than three entries, or with a column that is not all digits, gives
            // the default layout.
            foreach (string broken in new[] { "c1:01", "c1:0&c2:x1&c3:" })
            {
                // Each broken value must give the same five widgets as having no cookie at all.
                Assert.Equal(5, Count(Get("HomePage.aspx", "WODR=" + Uri.EscapeDataString(broken)), "contentpageurl="));
            }
        }

        [Fact]
        public void PagesAnswerAndFailuresGoToOops()
        {
            Get("WebForm2.aspx");
            Assert.Contains("could not be made", Get("Oops.aspx"));
            for (int widget = 1; widget <= 5; widget++)
            {
                // Maps widgets to report types: widgets 1 to 3 use CRT=1, widget 4 uses CRT=2 and
                // widget 5 uses CRT=3.
                Assert.Contains("WKS-LON-01", Get("ShowReport.aspx?CRT=" + Math.Max(1, widget - 2) + "&HP=1&WN=" + widget));
            }

            // With the file moved, the site cannot open its database and must redirect to
            // Oops.aspx. Send is used because Get would reject the redirect status.
            File.Move(Database, Database + ".moved");
            try
            {
                Assert.Equal("Oops.aspx", Send("HomePage.aspx").Headers.Location.ToString().Split('/').Last());
            }
            finally
            {
                File.Move(Database + ".moved", Database);
            }
        }

        [Fact]
        public void ReportsOpenWithTheChosenOptions()
        {
            for (int report = 1; report <= 4; report++)
            {
                foreach (string operation in new[] { "0", "1" })
                {
                    // ID=1011 turns on the detailed report, IP and MAC address but not the name,
                    // hence "IP Address" and no "Workstation Name".
                    string page = Get("ShowReport.aspx?CRT=" + report + "&RT=" + operation + Range + "&ID=1011");
                    Assert.Contains("IP Address", page);
                    Assert.DoesNotContain("Workstation Name", page);
                    Assert.Contains(operation == "0" ? "Energy Saved" : "Potential Energy Savings", page);
                }
            }

            string hours = Get("ShowReport.aspx?CRT=1&RT=0" + Range + "&ID=1100&WD=0111110&TR=" + HttpUtility.UrlEncode("9:00 AM;5:00 PM"));
            Assert.Contains("9:00 AM to 5:00 PM ( Mo, Tu, We, Th, Fr)", hours);

            // The range lies in 2020, before the sample data, so the page has nothing to report.
            string before = Get("ShowReport.aspx?CRT=1&RT=0&ID=1100&DR=" + HttpUtility.UrlEncode("1/1/2020 12:0:0 AM;1/2/2020 11:59:59 PM"));
            Assert.Contains("Power Save was not installed", before);
        }

        [Fact]
        public void DetailGridPages()
        {
            string path = "ShowReport.aspx?CRT=1&RT=0" + Range + "&ID=1100";
            string first = Get(path);
            Assert.Contains("WKS-LON-01", first);
            // Copies every hidden field, view state included, HTML-decoded, so the POST is
            // accepted as a postback of the first page.
            var form = Regex.Matches(first, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
            form["__EVENTTARGET"] = "ctl00$ContentPlaceHolder1$GridViewWithPager2";
            // An event target of the grid with argument Page$2 is the form post that makes a
            // GridView move to its second page.
            form["__EVENTARGUMENT"] = "Page$2";

            string second = Send(path, null, form).Content.ReadAsStringAsync().Result;
            Assert.Contains("WKS-LEE-04", second);
            Assert.DoesNotContain("WKS-LON-01", second);
        }

        [Fact]
        public void SchemaVersionOneShowsPowerPlans()
        {
            Assert.Contains("Custom Policies & Savings", Get("ShowReport.aspx?CRT=2&RT=0" + Range + "&ID=1100"));
            // Writes to the site's own database, so the finally block must put the version back to
            // 2.
            ChangeDatabase("UPDATE tbl_Products SET SchemaVersion = 1");
            try
            {
                string plans = Get("ShowReport.aspx?CRT=2&RT=0" + Range + "&ID=1100");
                Assert.Contains("Custom Power Plans & Savings", plans);
                Assert.Contains("Savings by Custom Power Plans", plans);
                Assert.Contains("Energy Cost", Get("ShowReport.aspx?CRT=1&RT=0" + Range + "&ID=1100"));
            }
            finally
            {
                ChangeDatabase("UPDATE tbl_Products SET SchemaVersion = 2");
            }
        }

        [Fact]
        public void ExportsDownloadFreshAndAfterShowReport()
        {
            string query = "CRT=1&RT=1" + Range + "&ID=1111";
            foreach (bool afterShowReport in new[] { false, true })
            {
                // Clearing the cookie makes the first pass export with no session and the second
                // export after ShowReport in the same session.
                cookie = "";
                if (afterShowReport)
                {
                    Get("ShowReport.aspx?" + query);
                }
                foreach (string type in new[] { ".html", ".xml", ".csv", ".txt" })
                {
                    HttpResponseMessage response = Send("Export.aspx?" + query + "&FN=report&FT=" + type);
                    // The file name in Content-Disposition comes back in quotes.
                    Assert.Equal("\"report" + type + "\"", response.Content.Headers.ContentDisposition.FileName);
                    string file = response.Content.ReadAsStringAsync().Result;
                    // ID=1111 includes MAC addresses, so every format must contain one.
                    Assert.Contains("00:1A:2B:3C:4D:0B", file);
                }
            }
        }

        [Fact]
        public void WidgetReportExportsWithItsOwnQuery()
        {
            // Opens the widget report first so the export runs in a session that has already shown
            // it, with the same query.
            Get("ShowReport.aspx?CRT=3&HP=1&WN=4");
            HttpResponseMessage response = Send("Export.aspx?CRT=3&HP=1&WN=4&FN=top&FT=.csv");
            Assert.Equal("\"top.csv\"", response.Content.Headers.ContentDisposition.FileName);
            Assert.Contains("WKS-LON-01", response.Content.ReadAsStringAsync().Result);
        }
    }
}
