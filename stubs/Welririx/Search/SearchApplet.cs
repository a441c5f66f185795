// Stand-in for the Welririx framework's search applets (Welririx.Search): a screen whose view holds a
// SearchGridLayout, and custom search windows that call back with their grid.
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Search
{
	public class SearchApplet : VisualApplet
	{
		public Result InitView(bool bSearchNow, string sUrl)
		{
			return SetViewPage(sUrl);
		}

		public Result PerformSearch()
		{
			foreach (object oControl in VContext.Controls.Values)
			{
				if (oControl is SearchGridLayout)
				{
					return ((SearchGridLayout)oControl).Search();
				}
			}
			return Result.NoDataFound;
		}

		// Opens the view as a modal search window; its Select calls back with the window's GridState.
		protected Result OpenCustomSearchWindow(EventDelegate callback, bool bMultiSelect, bool bSearchNow, string sUrl)
		{
			return WebSession.OpenWindow(this, sUrl, "Search", true, callback);
		}
	}
}
