// Stand-in for the framework's search applets (Welririx.Search): a search page (src/Search.aspx)
// hosts the applet's search user control; its SearchGridLayout names the business component that
// searches, and the applet returns the GridState of the rows chosen.
namespace Welririx.Search
{
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    /// <summary>A business component a search layout names: the rows that meet the criteria.</summary>
    public interface ISearchComponent
    {
        Result Search(string p_Criteria, ref DataTable p_Rows);
    }

    public abstract class SearchApplet : VisualApplet
    {
        private const string m_STATE_ControlUrl = "SearchControlUrl";

        /// <summary>Opens the search page with the search user control.</summary>
        public Result InitView(bool p_SearchOnOpen, bool p_MultipleSelect, string p_ControlUrl)
        {
            SaveStateValue(m_STATE_ControlUrl, p_ControlUrl);
            return OpenModalWindow(PagePath + "/Search.aspx", 700, 500, "Search");
        }

        protected override Result InitialLoad()
        {
            return SwapView("uccSearch", (string)GetStateValue(m_STATE_ControlUrl));
        }

        /// <summary>Fills the layout's grid with what its component finds for the criteria typed.</summary>
        public virtual Result PerformSearch()
        {
            SearchGridLayout l_Layout = Page == null ? null : Page.FindAll<SearchGridLayout>().FirstOrDefault();
            if (l_Layout == null) return Result.Success;
            ISearchComponent l_Component = NewComponent(l_Layout.Moniker, CurrentUser) as ISearchComponent;
            Grid l_Grid = FindControl(l_Layout.GridID) as Grid;
            if (l_Component == null || l_Grid == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Search layout " + l_Layout.ID + " has no component or grid");
            }
            EditBox l_Criteria = FindControl(l_Layout.CriteriaID) as EditBox;
            DataTable l_Rows = new DataTable();
            Result l_Result = l_Component.Search(l_Criteria == null ? "" : l_Criteria.Text, ref l_Rows);
            return l_Result.IsSuccess ? l_Result + l_Grid.AddData(l_Rows) : l_Result;
        }

        /// <summary>Select: returns the chosen rows to the caller; nothing chosen leaves the search open.</summary>
        public Result OnClickSearchSelect()
        {
            SearchGridLayout l_Layout = Page.FindAll<SearchGridLayout>().FirstOrDefault();
            GridState l_State = l_Layout == null ? null : GetControlValue(l_Layout.GridID) as GridState;
            return l_State == null || l_State.SelectedRows.Count == 0 ? Result.Success : CloseModalView(l_State);
        }
    }
}
