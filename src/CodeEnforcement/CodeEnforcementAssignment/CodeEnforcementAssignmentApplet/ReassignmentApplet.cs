/*
 * Search applet over case assignments that lets the user remove selected assignments or reassign
 * their inspector or assignment area. The reassign handlers check the grid selection and open a
 * modal page. For areas, they first reject selections that repeat a type key and assignment group
 * pair, and store the pairs in state. The save handlers set "UpdateType" and close the view with
 * the method name UpdateCaseAssignment and the entered value. UpdateCaseAssignment reads
 * assignment keys from the grid's selected rows, calls the component method chosen by
 * "UpdateType", and reruns the search. Controls are located by matching the end of their keys in
 * VContext.ControlValues.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Utils;
using Welririx.Core.Business;
using Welririx.Search;
using Welririx.Web;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	public class ReassignmentApplet : Welririx.Search.SearchApplet
	{
		/// <summary>
		/// This is only a suffix: the real control key is found by GetControlName.
		/// </summary>
		private const string m_RESULT_GRID_ID = "gdSearch";
		public ReassignmentApplet() : base()
		{
		}
		protected string SessionPopupSource
		{
			get
			{
				return VContext.InstanceId + "_SOURCE";
			}
		}
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("CurrentPage");
			ClearStateValue("DeletedKey");
			ClearStateValue("ServiceRequestNumber");
            ClearStateValue("AssignmentArray");
            ClearStateValue("UpdateType");
		}
		public override Result InitView()
		{
			// "CurrentPage" records which page is active and is overwritten when a reassign dialog
			// opens.
			SaveStateValue("CurrentPage", "ReassignmentSetup.ascx");
			return base.InitView(false, PagePath + "/ReassignmentSetup.ascx");
		}
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			try
			{
				res = base.InitialLoad();
				// IsClean is set only when the base load succeeds; an exception is shown in an
				// error box and the method still returns Success.
				if (res.IsSuccess)
					IsClean = true;
			}
			catch(Exception obEx)
			{
				OpenErrorBox(obEx);
			}
			return res;
		}
		public Result OnReassignInspector()
		{
			Result res = Result.Success;
			try
			{
				GridState grid = GetControlValue(GetControlName(m_RESULT_GRID_ID)) as GridState;
				// With no grid or no selected row, a message is shown and no dialog opens.
				if (grid != null && grid.SelectedRows.Count > 0)
				{
					SaveStateValue("CurrentPage", "ReassignInspector.aspx");
					res = OpenModalWindow(PagePath + "/ReassignInspector.aspx", 436, 436, "Reassign Inspector"); 
				}
				else
				{
					res = OpenMessageBox("Select a row from the grid.");
					return res;
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return res;
		}
		public Result OnReassignAssignmentArea()
		{
			Result res = Result.Success;
            bool NoDuplicateAssignmentArea = true;
			try
			{
				GridState grid = GetControlValue(GetControlName(m_RESULT_GRID_ID)) as GridState;
				if (grid != null && grid.SelectedRows.Count > 0)
				{
					string sColumnBind = "";
					string sAssignmentGroup = "";
					string sTypeKey = "";
					string sTypeGroup = "";
                    ArrayList sAssignment = new ArrayList();

					// Reads each selected row's "Type Key" and "Assignment Group" cells by display
					// name and joins them, e.g. "12|-|North".
					foreach (GridState.GridRow row in grid.SelectedRows)
					{
						foreach (GridState.GridCell cell in row.Cells)
						{
							sColumnBind = cell.Column.DisplayName;
							switch (sColumnBind)
							{
								case "Type Key":
									sTypeKey = cell.Value.ToString();
									break;
								case "Assignment Group":
									sAssignmentGroup = cell.Value.ToString();
									break;
							}
						}
						sTypeGroup = sTypeKey + "|-|" + sAssignmentGroup;

                        // If two selected rows give the same pair, e.g. both "12|-|North", the
                        // loop stops and the dialog is replaced by a message.
                        if (sAssignment.Contains(sTypeGroup))
                        {
                            NoDuplicateAssignmentArea = false;
                            break;
                        }
                        else
                        {
                            sAssignment.Add(sTypeGroup);
                        }
					}

                    if (NoDuplicateAssignmentArea == true)
                    {
                        // The pair list is read back by OnSaveReassignAssignmentArea to check each
                        // group against the new area.
                        SaveStateValue("AssignmentArray", sAssignment);
                        SaveStateValue("CurrentPage", "ReassignAssignmentArea.aspx");
                        res = OpenModalWindow(PagePath + "/ReassignAssignmentArea.aspx", 436, 436, "Reassign Assignment Area"); 
                    }
                    else
                    {
                        string sMessage = "Assignment area could not assign to more than one record within the same group";
                        res = OpenMessageBox(sMessage);
                        return res;
                    }
				}
				else
				{
					res = OpenMessageBox("Select a row from the grid.");
					return res;
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return res;
		}
		public Result OnRemoveAssignments()
		{
			Result res = Result.Success;
			try
			{
				string sName = GetControlName(m_RESULT_GRID_ID);
				if (sName != null && sName!="")
				{
					GridState grid = GetControlValue(sName) as GridState;
					if (grid != null)
					{		
					
						if (grid.SelectedRows.Count == 0)
						{
							res = OpenMessageBox("Select a row from the grid.");
							return res;
						}
						ArrayList aKeys = new ArrayList();
						int iAssignmentKey;
						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							// Keys come from the internal "AssignmentKey" column and are deleted
							// in one call; on success the search reruns so the grid drops the
							// removed rows.
							iAssignmentKey = Converter.CastToInt(row.Cells.GetByInternalColumnID("AssignmentKey").Value.ToString());
							aKeys.Add(iAssignmentKey); 			
						}	
						ICaseAssignment oCaseAssignment = (ICaseAssignment)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
						if (oCaseAssignment != null)
						{
							res = oCaseAssignment.DeleteAssignmentByKey(aKeys);
							if (res.IsSuccess)
							{
								res =  PerformSearch();
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return res;
		}
		public Result UpdateCaseAssignment(params object[] objParams)
		{
			Result res = Result.Success;
			try
			{	
				// With no value passed back, nothing is updated and the search is not rerun.
				if (objParams == null || objParams[0] == null)
				{
					return res;
				}
				GridState grid = GetControlValue(GetControlName(m_RESULT_GRID_ID)) as GridState;
				if (grid != null)		
				{
					
					ArrayList aKeys = new ArrayList();
					// Keys are taken from the grid selection at the moment the dialog closes, not
					// from the selection stored when it opened.
					foreach (GridState.GridRow row in grid.SelectedRows)
					{
						aKeys.Add(Converter.CastToInt(row.Cells.GetByInternalColumnID("AssignmentKey").Value.ToString()));
						if (res.HasFailed)
							break;
					}
					if (res.IsSuccess)
					{
						ICaseAssignment oCaseAssignment = (ICaseAssignment)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
						if (oCaseAssignment != null)
						{
							string sType = (string)GetStateValue("UpdateType");
							// The type comes from the save handler that closed the dialog; any
							// other value updates nothing, but the search still reruns.
							switch(sType)
							{
								case "Inspector":
									string sInspector = objParams[0].ToString();
									res = oCaseAssignment.ReassignInspector(aKeys,sInspector);
									break;
								case "Assignment Area":
									string sArea = objParams[0].ToString();
									res = oCaseAssignment.ReassignArea(aKeys,sArea);
									break;
								default:
									break;
							}
						}
					}
				}
				if (res.IsSuccess)
				{
					res = PerformSearch();
				}
			}
			catch(Exception obEx)
			{
				OpenErrorBox(obEx);
			}
			return res;
		}
		public Result OnSaveReassignInspector()
		{
			Result res = Result.Success;
			try
			{
				string sInspector = (string)GetControlValue("ebInspector");
				SaveStateValue("UpdateType", "Inspector");
				res = CloseModalView("UpdateCaseAssignment", sInspector);
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return res;
		}
		public Result OnSaveReassignAssignmentArea()
		{
			Result res = Result.Success;
			try
			{
				string sArea = (string)GetControlValue("ebAssignmentArea");
                SaveStateValue("UpdateType", "Assignment Area");

                bool bUsed = false;
                ICaseAssignment oCaseAssignment = (ICaseAssignment)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
                if (oCaseAssignment != null)
                {
                    string sTypeGroup = "";
                    int iSize = 0;
                    int iInspType = 0;
                    string sGroup = "";

                    // Splits each stored pair, e.g. "12|-|North" gives iSize 2, type 12 and, from
                    // index 5, group "North".
                    ArrayList sAssignment = (ArrayList)GetStateValue("AssignmentArray");
                    for (int i = 0; i < sAssignment.Count; i++)
                    {
                        sTypeGroup = sAssignment[i].ToString();
                        iSize = sTypeGroup.IndexOf("|-|");
                        iInspType = Converter.CastToInt(sTypeGroup.Substring(0, iSize));
                        sGroup = sTypeGroup.Substring(iSize + 3);
                        // bUsed is set by reference; the loop stops at the first area already in
                        // use or at the first failed check.
                        res = oCaseAssignment.CheckAssignmentArea(iInspType, 0, sGroup, sArea, ref bUsed);
                        if (res.IsSuccess)
                        {
                            if (bUsed)
                                break;
                        }
                        else
                            break;
                    }
                    // The dialog closes with the area only when every pair is free; if the area is
                    // in use a message is shown and the dialog stays open.
                    if (res.IsSuccess && !bUsed)
                    {
                        res = CloseModalView("UpdateCaseAssignment", sArea);
                    }
                    else if (bUsed)
                    {
                        string sMessage2 = "The assignment area has been assigned to another record.";
                        OpenMessageBox(sMessage2);
                    }
                }

			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return res;
		}

		public Result ShowInspectionCaseTypePopup()
		{
			// The delegate runs when the case type search popup closes and receives its grid
			// state.
			return OpenCustomSearchWindow(new EventDelegate(InspectionCaseTypePopupClosed), true, true, PagePath + "/AssignmentInspectionCaseTypePopup.ascx");
		}

		public Result InspectionCaseTypePopupClosed(params object[] info)
		{
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState grid = (GridState)info[0];
                string sBinding = "InspectionType.Code";
                if (grid.SelectedKey != null && sBinding != null && grid.SelectedRows.Count > 0)
                {
                    int index = 0;
                    // find the bind
                    for (index = 0; index < grid.Columns.Count; index++)
                    {
                        if (grid.Columns[index].Bind == sBinding)
                            break;
                    }

                    IDictionaryEnumerator e = VContext.ControlValues.GetEnumerator();
                    while (e.MoveNext())
                    {
                        // The value goes to the first control whose key contains "ebInspType".
                        if (e.Key.ToString().IndexOf("ebInspType") != -1)
                        {
                            return SetControlValue(e.Key.ToString(), Converter.CastToString(grid.SelectedRows[0].Cells[index].Value));
                        }
                    }				

                }
            }
            // Returned when no grid state arrives, nothing is selected, or no matching edit box is
            // found.
            return Welririx.Core.Result.NoDataFound;
		}

		private string GetControlName(string sName)
		{
			string cName = "";
			// Returns the first key ending with the given name, or "" if none matches; if several
			// match, the dictionary's enumeration order decides.
			IDictionaryEnumerator e = VContext.ControlValues.GetEnumerator();
			if (e != null)
			{
				while (e.MoveNext()) 
				{
					if(e.Key.ToString().EndsWith(sName))
						{
							cName = e.Key.ToString();
							break;
						}
				} 
			}
			return cName;
		}
	}
}
