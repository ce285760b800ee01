namespace PSWebReports {
    public partial class HomePage {
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder2;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder3;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder4;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder5;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder6;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder7;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder8;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder9;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder10;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder11;
        protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder12;
    }
}
