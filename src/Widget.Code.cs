/*
 * Renders a dashboard panel with a header bar and a content area, configured by properties set
 * before Page_Load. Page_Load appends the header table to the literal inside WidgetHead and
 * optionally hides the header. It then rewrites the literal inside WidgetContent: a waiting image
 * plus a contentpageurl attribute when ContentPageUrl is set, and a clickable background image
 * with an onclick handler when OnContentClick is set.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace PSWebReports
{
    public class Widget : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Panel WidgetHead;
        protected System.Web.UI.WebControls.Panel WidgetContent;

        #region properties

        public String Title { get; set; }
        public String ContentPageUrl { get; set; }

        public Boolean IsRemovable { get; set; }

        public Boolean IsConfigurable { get; set; }

        public Boolean IsCollapsible { get; set; }
        
        public String OnContentClick { get; set; }

        public Boolean OpenInNewWindow { get; set; }

        public String ContentBGImage { get; set; }

        public Boolean IsHeadVisible { get; set; }
        #endregion


        #region Constructor
        /// <summary>
        /// Every header button is on and the header is visible by default, so markup only needs to
        /// set the features it turns off.
        /// </summary>
        public Widget()
        {
            IsRemovable = true;
            IsConfigurable = true;
            IsCollapsible = true;
            OpenInNewWindow = false;
            IsHeadVisible = true;
        }
        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {

            // The first child of WidgetHead must be a LiteralControl, or the cast gives null and
            // the appends below throw. Text is appended to, so any markup already in the literal
            // stays ahead of the table.
            System.Web.UI.LiteralControl lControl = WidgetHead.Controls[0] as System.Web.UI.LiteralControl;

            lControl.Text += "<table width=\"100%\" cellspacing=\"0\" cellpadding=\"0\" border = \"0\" ><tr>";
            if (IsCollapsible)
            {
                lControl.Text += "<td width = \"15px\"><a href=\"#\" class=\"collapse\">COLLAPSE</a></td>";
            }
            lControl.Text += "<td class = \"widgetTitle\" align = \"left\" valign = \"top\"><span style=\"font-size:14px\">" + Title + "</span></td>";
            if (IsConfigurable)
            {
                lControl.Text += "<td width = \"30px\"><a href=\"#\" class=\"settings\">EDIT</a></td>";
            }
            if (IsRemovable)
            {
                lControl.Text += "<td width = \"30px\"><a href=\"#\" class=\"remove\">CLOSE</a></td>";
            }
            lControl.Text += "</tr></table>";

            // The header markup is still built when hidden. Hiding only sets Visible and swaps the
            // content's CssClass to widget-without-head.
            if (!IsHeadVisible)
            {
                WidgetHead.Visible = false;
                WidgetContent.CssClass = "widget-without-head";
            }

            if (!String.IsNullOrEmpty(ContentPageUrl))
            {
                WidgetContent.Attributes.Add("contentpageurl", ContentPageUrl);

                System.Web.UI.LiteralControl cControl = WidgetContent.Controls[0] as System.Web.UI.LiteralControl;
                // This replaces the content literal's text rather than appending to it, leaving
                // only a centred waiting image.
                cControl.Text ="<table  cellpadding=\"0\" cellspacing=\"0\" style=\"margin-left:auto;margin-right:auto;text-align:left\"><tr><td align=\"center\" width='350px' height=\"150px\"><img src=\"images/waiting.gif\"/></td></tr></table>";
            }

            if (!String.IsNullOrEmpty(OnContentClick))
            {
                String css = "";
                if (!String.IsNullOrEmpty(ContentBGImage))
                {
                    // When ContentPageUrl and ContentBGImage are both set, this runs later and
                    // overwrites the waiting image table.
                    System.Web.UI.LiteralControl cControl = WidgetContent.Controls[0] as System.Web.UI.LiteralControl;
                    cControl.Text = "<table width=\"100%\" align=\"center\" height=\"100%\"><tr><td align=\"center\" valign=\"middle\"><img src=";
                    cControl.Text += ContentBGImage;
                    cControl.Text += " ></img></td></tr></table>";
                }
                 css += "cursor: pointer;";
                

                // The style attribute gets only the pointer cursor here, whether or not a
                // background image was set.
                WidgetContent.Attributes.Add("style", css);
                // OpenInNewWindow chooses between window.open and sending the current window to
                // OnContentClick.
                if (OpenInNewWindow)
                {
                    WidgetContent.Attributes.Add("onclick", "Javascript:window.open('" + OnContentClick + "')");
                }
                else
                {
                    WidgetContent.Attributes.Add("onclick", "Javascript:window.location.href='" + OnContentClick + "'");
                }
            }

        }
        #endregion
    }
}
