using System.Web.UI.WebControls;

namespace GridViewWithPager
{
    /// <summary>
    /// The paged grid of the report page; paging is GridView's own.
    /// </summary>
    public class GridViewWithPager : GridView
    {
    }
}
