namespace PSWebReports
{
    public partial class PSMasterPage
    {
        protected System.Web.UI.WebControls.ContentPlaceHolder head;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected System.Web.UI.WebControls.ImageButton ImgPSbeta;

        protected System.Web.UI.WebControls.Menu Menu1;

        protected System.Web.UI.ScriptManager MasterScriptManager;

        protected System.Web.UI.UpdatePanel MasterUpdatePanel;

        protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;

        protected System.Web.UI.WebControls.DropDownList DropDownList1;

        protected System.Web.UI.WebControls.TextBox MenuText;

        protected System.Web.UI.WebControls.DropDownList dropdown_start;

        protected System.Web.UI.WebControls.DropDownList dropdown_End;

        protected System.Web.UI.WebControls.DropDownList DropDownList_Items;

        protected System.Web.UI.WebControls.Label Label1;
    }
}
