// Stand-in for the Welririx framework's visual applets (Welririx.UI.Web): the server side of a screen, its
// windows, child applets and their callbacks, messages, control values and the generic grid saving.
using System;
using System.Collections;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Feedback;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Web;

namespace Welririx.UI.Web
{
	public class BusObjPageItem
	{
		public BusObjPageItem(string sPage, string sMoniker, string sComponentID)
		{
			PageName = sPage;
			Moniker = sMoniker;
			ComponentID = sComponentID;
		}

		public string PageName { get; private set; }
		public string Moniker { get; private set; }
		public string ComponentID { get; private set; }
	}

	// The main business object of each page of an applet.
	public class BusObjPageCollection : ArrayList
	{
	}

	public class VisualApplet : Applet
	{
		private bool m_bDefaultsSet;

		public WebSession WebSession { get; set; }
		public string InstanceId { get; set; }
		public Context VContext { get; set; }
		public bool IsClean { get; set; }
		public VisualApplet ParentApplet { get; set; }
		public EventDelegate ParentCallback { get; set; }

		protected Page Page
		{
			get { return VContext.Page; }
		}

		protected string PagePath
		{
			get { return "~"; }
		}

		protected virtual string PageUrl
		{
			get { return ""; }
		}

		public virtual Result InitView()
		{
			return SetViewPage(PageUrl);
		}

		// Runs for each window of the applet once it is loaded; the first time it sets the default values.
		protected virtual Result InitialLoad()
		{
			if (m_bDefaultsSet)
			{
				return Result.Success;
			}
			m_bDefaultsSet = true;
			return SetDefaultValues();
		}

		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			return Result.Success;
		}

		internal Result RunInitialLoad()
		{
			return InitialLoad();
		}

		internal void RunCleanUp()
		{
			CleanUpStateSettings();
		}

		// The grid posting of the browser: added, updated or deleted rows.
		internal Result PostGrid(GridState grid, string sComponentID)
		{
			if (grid.AddedRows.Count > 0)
			{
				return AddGridRows(grid, sComponentID);
			}
			if (grid.UpdatedRows.Count > 0)
			{
				return UpdateGridRows(grid, sComponentID);
			}
			return DeleteGridRows(grid, sComponentID);
		}

		#region Windows

		protected Result SetViewPage(string sUrl)
		{
			return WebSession.OpenWindow(this, sUrl, null, false, null);
		}

		protected Result OpenModalWindow(string sUrl, int nHeight, int nWidth, string sTitle)
		{
			return WebSession.OpenWindow(this, sUrl, sTitle, true, null);
		}

		protected Result SwapView(string sContainer, string sUrl)
		{
			CmdSwapView cmd;
			return SwapView(sContainer, sUrl, out cmd);
		}

		protected Result SwapView(string sContainer, string sUrl, out CmdSwapView cmd)
		{
			cmd = new CmdSwapView(sContainer, sUrl);
			return Page.AddCommand(cmd);
		}

		protected Result CloseView()
		{
			WebSession.CloseApplet(this);
			return Result.Success;
		}

		// Closes the applet's own modal window and calls its own method with the arguments.
		protected Result CloseModalView(string sMethod, params object[] args)
		{
			WebSession.CloseWindow(VContext);
			return WebSession.Invoke(this, sMethod, args);
		}

		protected Result CloseModalView()
		{
			return CloseModalView(true);
		}

		// Closes a child applet and calls its parent back with the arguments (none when bCallParent is false).
		protected Result CloseModalView(bool bCallParent, params object[] args)
		{
			WebSession.CloseApplet(this);
			if (bCallParent && ParentCallback != null)
			{
				return WebSession.Callback(ParentApplet, ParentCallback, args);
			}
			return Result.Success;
		}

		protected Result CallChildApplet(string sMoniker, EventDelegate callback, object[] args)
		{
			return WebSession.StartApplet(sMoniker, args, this, callback);
		}

		#endregion Windows

		#region Controls and messages

		protected Result OpenMessageBox(string sMessage)
		{
			WebSession.Print("message " + WebSession.Quote(sMessage));
			return Result.Success;
		}

		protected void OpenErrorBox(Exception e)
		{
			WebSession.Print("error " + WebSession.Quote(e.Message));
		}

		protected Result SetValidationMessage(string sControlID, string sMessage)
		{
			WebSession.Print("invalid " + sControlID + " " + WebSession.Quote(sMessage));
			return Result.Success;
		}

		protected Result SetControlValue(string sControlID, object oValue)
		{
			string sKey = VContext.Resolve(sControlID) ?? sControlID;
			VContext.ControlValues[sKey] = oValue;
			WebSession.Print("value " + sKey + " " + WebSession.Quote(Converter.CastToString(oValue)));
			return Result.Success;
		}

		protected object GetControlValue(string sControlID)
		{
			return VContext.ControlValues[sControlID];
		}

		protected object FindControl(string sControlID)
		{
			return VContext.FindControl(sControlID);
		}

		protected string LoadLocalString(string sName)
		{
			return LocalStrings.Load(GetType(), sName);
		}

		// Puts the popup's value into the control that started the popup.
		public Result SystemPopupClosed(params object[] args)
		{
			if (args != null && args.Length > 0)
			{
				return SetControlValue(VContext.SourceID, args[0]);
			}
			return Result.Success;
		}

		#endregion Controls and messages

		#region Generic grid saving

		protected virtual Result AddGridRows(GridState grid, string comp)
		{
			return SaveGridRows(grid, comp);
		}

		protected virtual Result AddGridRows(GridState grid)
		{
			return SaveGridRows(grid, MainComponentID());
		}

		protected virtual Result UpdateGridRows(GridState grid, string comp)
		{
			return SaveGridRows(grid, comp);
		}

		protected virtual Result UpdateGridRows(GridState grid)
		{
			return SaveGridRows(grid, MainComponentID());
		}

		protected virtual Result DeleteGridRows(GridState grid, string comp)
		{
			return SaveGridRows(grid, comp);
		}

		protected virtual Result DeleteGridRows(GridState grid)
		{
			return SaveGridRows(grid, MainComponentID());
		}

		// The component of the current page, from GetMainBusObjPageCollection.
		private string MainComponentID()
		{
			BusObjPageCollection col;
			GetMainBusObjPageCollection(out col);
			foreach (BusObjPageItem item in col)
			{
				if (item.PageName == VContext.ViewName)
				{
					return item.ComponentID;
				}
			}
			return null;
		}

		// Saves the grid's added, updated and deleted rows into the items of the bound collection.
		private Result SaveGridRows(GridState grid, string sComponentID)
		{
			Result res = Result.Success;
			IComponentCollection col = (IComponentCollection)CompList.GetByID(sComponentID);
			foreach (GridState.GridRow row in grid.AddedRows)
			{
				IBusinessComponent item = col.NewItem();
				SetRowValues(item, row);
				res += item.Insert();
			}
			foreach (GridState.GridRow row in grid.UpdatedRows)
			{
				IBusinessComponent item = FindItem(col, grid, row.Key);
				SetRowValues(item, row);
				res += item.Update();
			}
			foreach (object oKey in grid.DeletedKeys)
			{
				res += FindItem(col, grid, oKey.ToString()).Delete();
			}
			if (res.IsSuccess)
			{
				res = col.Load();
				grid.Refresh(true);
			}
			return res;
		}

		private static void SetRowValues(IBusinessComponent item, GridState.GridRow row)
		{
			foreach (GridState.GridCell cell in row.Cells)
			{
				GridColumn.SetBoundValue(item, cell.Column.Bind, Converter.CastToString(cell.Value));
			}
		}

		private static IBusinessComponent FindItem(IComponentCollection col, GridState grid, string sKey)
		{
			GridColumn colKey = grid.Columns.Find(c => c.ID == grid.Grid.KeyColumn);
			foreach (IBusinessComponent item in col)
			{
				if (GridColumn.Format(GridColumn.GetBoundValue(item, colKey.Bind)) == sKey)
				{
					return item;
				}
			}
			return null;
		}

		#endregion Generic grid saving
	}

	public class ChildVisualApplet : VisualApplet
	{
		public virtual Result InitView(object oArgument)
		{
			return InitView();
		}
	}
}
