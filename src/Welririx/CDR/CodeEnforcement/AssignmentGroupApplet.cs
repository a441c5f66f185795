/*
 * Runs the assignment group maintenance page. SetDefaultValues creates a case assignment group
 * collection component and registers it in CompList, and InitialLoad then fetches it by the same
 * name and loads it. Added, updated and deleted grid rows are checked for duplicate group names
 * and for use in case assignment records before base persists them. The property popup saves the
 * clicked control's source ID in session under a per-instance key. The child applet's callback
 * reads and removes that key to fill the field, and CleanUpStateSettings clears any leftover key.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.CDR.CodeEnforcement;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.CodeEnforcement
{
	public class AssignmentGroupApplet : VisualApplet
	{
		// Component names
		private const string m_ASSGNGROUPCOL = "CaseAssignmentGroupCol";

		// Component monikers
		private const string m_Moniker_Assignment = "Welririx.CDR.CodeEnforcement.CaseAssignment";
		/// <summary>
		/// Used with NewComponent to create single-group instances for the duplicate and usage
		/// checks in the grid overrides.
		/// </summary>
		private const string m_Moniker_AssignmentGroup = "Welririx.CDR.CodeEnforcement.CaseAssignmentGroup";
		/// <summary>
		/// Also passed to GetMainBusObjPageCollection, so the page and the loaded collection share
		/// one moniker and component name.
		/// </summary>
		private const string m_Moniker_AssignmentGroupCollection = "Welririx.CDR.CodeEnforcement.CaseAssignmentGroupCollection";

        protected override string PageUrl
        {
            get
            {
                // InitView loads this URL through SetViewPage.
                return PagePath + @"/AssignmentGroup.aspx";
            }
        }

        protected string PopupSource
        {
            get
            {
                // The session key includes VContext.InstanceId, so a saved popup source belongs to
                // this applet instance only.
                return VContext.InstanceId + "_SOURCE";
            }
        }

		#region OnLoad events

        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            try
            {
                res = base.SetDefaultValues();
                // The collection is created only after base defaults succeed, and it is added only
                // if NewComponent returns non-null; otherwise LoadAssignmentGroups later finds
                // nothing and loads nothing.
                if (res.IsSuccess)
                {
                    // Instantiate component and add it to the collection
                    ICaseAssignmentGroupCollection assgnCompGrpCol = (ICaseAssignmentGroupCollection)NewComponent(m_Moniker_AssignmentGroupCollection, CurrentUser);
                    if (assgnCompGrpCol != null)
                        CompList.Add(assgnCompGrpCol, m_ASSGNGROUPCOL);
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }

            return res;
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // This drops a source ID left behind when a property popup never called
            // SetSelectedProperty back.
            if (VContext.Session[PopupSource] != null)
            {
                VContext.Session.Remove(PopupSource);
            }
        }

        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("AssignmentGroup.aspx", m_Moniker_AssignmentGroupCollection, m_ASSGNGROUPCOL));

			return Result.Success;
		}

        public override Result InitView()
        {
            Result res = Result.Success;
            try
            {
                res = SetViewPage(PageUrl);
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        protected override Result InitialLoad()
        {
            Result res = base.InitialLoad();
            if (res.IsSuccess)
            {
                // Groups load only when base.InitialLoad succeeds, and the result of this load
                // becomes the overall result.
                res = LoadAssignmentGroups();
            }

            return res;
        }
		#endregion

		#region Grid events

        /// <summary>
        /// Scans the control values for the first key that ends with sName and returns the full
        /// key, or "" if none matches; for example, a key such as "x_gdAssignmentGroup" matches
        /// "gdAssignmentGroup". Callers append "!gcGroup" to target the group column with a
        /// validation message.
        /// </summary>
        private string GetGridName(string sName)
        {        	
            string sGridName = "";
            string sControlID = "";

            IDictionaryEnumerator oEnum = VContext.ControlValues.GetEnumerator();
            if (oEnum != null)
            {                
                while (oEnum.MoveNext())
                {
                    sControlID = oEnum.Key.ToString();
                    if (sControlID.EndsWith(sName))
                    {
                        sGridName = sControlID;
                        break;
                    }
                }
            }

            return sGridName;
        }		

		public Result OnObjectModelPopup()
		{
			Result res = Result.Success;

        	return res;
        }
        
		/// <summary>
		/// Records which control opened the popup so the callback knows which field to fill, then
		/// opens the property tree child applet with the Case type name as its single argument.
		/// </summary>
		public Result OnPropertyPopup()
        {
			Result res = Result.Success;

			//Save sourceID of calling button
			VContext.Session[PopupSource] = VContext.SourceID;
			
			string targetAppletMoniker = "Welririx.CDR.CodeEnforcement.PropertyTreeApplet";
			EventDelegate callbackDelegate = new EventDelegate(this.SetSelectedProperty);			

			object[] args = new object[1];
			args[0] = "Welririx.CDR.CodeEnforcement.Case";
			
			res = CallChildApplet(targetAppletMoniker, callbackDelegate, args);

			return res;
        }
		
		/// <summary>
		/// Callback from the child applet; oParams[0] is taken as the chosen property ID. If the
		/// session key is already gone, nothing is set and success is returned.
		/// </summary>
		public Result SetSelectedProperty(params object[] oParams)
		{
			Result res = Result.Success;
			
			//This function is called via CallChildApplet.
	        if ((oParams != null) && (oParams.Length > 0))
			{
	     		string sPropertyID = oParams[0].ToString();
				
				//Look up the target field by the saved sourceid
				if (VContext.Session[PopupSource] != null)
				{
					string targetField = (string)VContext.Session[PopupSource];			
					// The key is removed before the value is set, so a repeated callback cannot
					// write to the field again.
					VContext.Session.Remove(PopupSource);			
					res = SetControlValue(targetField, sPropertyID);				
				}
			}

            return res;
		}
		
		public Result OnCloseAssignmentGroup()
		{
			return CloseView();
		}
		#endregion

		#region Button events
        protected override Result AddGridRows(GridState grid, string comp)
        {
            // The comp argument is ignored, and every call goes through the single-argument
            // overload.
            return AddGridRows(grid);
        }

		/// <summary>
		/// One group component is reused to check each added row's gcGroup name against existing
		/// groups. The loop stops at the first duplicate or failed call. A duplicate blocks all
		/// added rows, and a null component leaves nothing saved while success is returned.
		/// </summary>
		protected override Result AddGridRows(GridState grid)
		{
            Result res = Result.Success;
            bool bGroupNameExist = false;
            try
            {
                string strGroupName = string.Empty;
                IEnumerator aEnum = grid.AddedRows.GetEnumerator();

                // Instantiate component to check duplicate
                ICaseAssignmentGroup assgnCompGrp = (ICaseAssignmentGroup)NewComponent(m_Moniker_AssignmentGroup, CurrentUser);
                if (assgnCompGrp != null)
                {
                    // Check each added row's name
                    while ((res.IsSuccess) && (!bGroupNameExist) && aEnum.MoveNext())
                    {
                        GridState.GridRow aRow = (GridState.GridRow)aEnum.Current;
                        strGroupName = aRow.Cells["gcGroup"].Value.ToString();
                        res = assgnCompGrp.CheckAssignmentGroupExist(strGroupName, ref bGroupNameExist);
                    }
                    if (res.IsSuccess)
                    {
                        if (bGroupNameExist)
                        {
                            SetValidationMessage(GetGridName("gdAssignmentGroup") + "!gcGroup", LoadLocalString("DuplicateAssignmentGroup"));
                        }
                        else
                        {
                            res = base.AddGridRows(grid);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
		}

        protected override Result UpdateGridRows(GridState grid, string comp)
        {
            // The comp argument is ignored, and every call goes through the single-argument
            // overload.
            return UpdateGridRows(grid);
        }

		/// <summary>
		/// Each updated row is reloaded by its gcAGKey. The name is checked for duplicates only
		/// when it differs from the stored name. The in-use check runs for every found row, even
		/// one whose name is unchanged. For example, a row with key 5 whose stored group is
		/// referenced by an assignment sets bUsed, and no row is updated. The loop ends at the
		/// first blocking result.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid)
		{
            Result res = Result.Success;
            bool bGroupNameExist = false, bUsed = false;
            try
            {
                int nKey = 0;
                string strGroupName = string.Empty;
                IEnumerator aEnum = grid.UpdatedRows.GetEnumerator();
                // Check each updated row
                while ((res.IsSuccess) && (!bGroupNameExist) && (!bUsed) && aEnum.MoveNext())
                {
                    GridState.GridRow aRow = (GridState.GridRow)aEnum.Current;
                    nKey = Converter.CastToInt(aRow.Cells["gcAGKey"].Value.ToString());
                    strGroupName = aRow.Cells["gcGroup"].Value.ToString();

                    // Instantiate component to load data
                    ICaseAssignmentGroup assgnCompGrp = (ICaseAssignmentGroup)NewComponent(m_Moniker_AssignmentGroup, CurrentUser);
                    if (assgnCompGrp != null)
                    {
                        assgnCompGrp.AssignmentGroupKey = nKey;
                        res = assgnCompGrp.LoadByKey();
                    }

                    // A LoadByKey that returns NoDataFound still passes IsSuccess, so the code
                    // comparison skips rows whose key has no stored group.
                    if ((res.IsSuccess) && (res.Code != Result.NoDataFound.Code))
                    {
                        ICaseAssignment assgnComp = (ICaseAssignment)NewComponent(m_Moniker_Assignment, CurrentUser);
                        if (assgnComp != null)
                        {
                            // If update the assignment group name
                            if (assgnCompGrp.AssignmentGroup != strGroupName)
                                res = assgnCompGrp.CheckAssignmentGroupExist(strGroupName, ref bGroupNameExist);
                            // Check if used in the case assignment table
                            if ((res.IsSuccess) && (!bGroupNameExist))
                                res = assgnComp.CheckAssignmentGroupInUsed(assgnCompGrp.AssignmentGroupKey, ref bUsed);
                        }
                    }
                }

                // Do update
                if (res.IsSuccess)
                {
                    // The first blocking condition decides the message, and base.UpdateGridRows
                    // runs only when neither check was set.
                    if (bGroupNameExist)
                    {
                        string sWarningMessage = "The assignment group name already exists.";
                        SetValidationMessage(GetGridName("gdAssignmentGroup") + "!gcGroup", sWarningMessage);
                    }
                    else if (bUsed)
                    {
                        string sWarningMessage = "The assignment group has been used in the assignment record.";
                        SetValidationMessage(GetGridName("gdAssignmentGroup") + "!gcGroup", sWarningMessage);
                    }
                    else
                    {
                        res = base.UpdateGridRows(grid);
                    }
                }
            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
		}

        protected override Result DeleteGridRows(GridState grid, string comp)
        {
            // The comp argument is ignored, and every call goes through the single-argument
            // overload.
            return DeleteGridRows(grid);
        }

		/// <summary>
		/// Only the first deleted key is loaded. If it has no stored group, no check or delete
		/// happens. Otherwise every deleted key is checked for use, stopping at the first used one.
		/// An empty DeletedKeys list makes the index throw, and the catch reports it through
		/// OpenErrorBox.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid)
		{
            Result res = Result.Success;
            bool bUsed = false;
            try
            {
                int nKey = Converter.CastToInt(grid.DeletedKeys[0].ToString());
                // Instantiate component to load data
                ICaseAssignmentGroup assgnCompGrp = (ICaseAssignmentGroup)NewComponent(m_Moniker_AssignmentGroup, CurrentUser);
                if (assgnCompGrp != null)
                {
                    assgnCompGrp.AssignmentGroupKey = nKey;
                    res = assgnCompGrp.LoadByKey();
                }

                // Display error message if the chosen element is used in the assignment table
                if ((res.IsSuccess) && (res.Code != Result.NoDataFound.Code))
                {
                    ICaseAssignment assgnComp = (ICaseAssignment)NewComponent(m_Moniker_Assignment, CurrentUser);
                    if (assgnComp != null)
                    {
                        // Check if any chosen group is used in the case assignment table
                        for (int i = 0; (res.IsSuccess) && (!bUsed) && (i < grid.DeletedKeys.Count); i++)
                            res = assgnComp.CheckAssignmentGroupInUsed(Converter.CastToInt(grid.DeletedKeys[i].ToString()), ref bUsed);
                    }

                    if (res.IsSuccess)
                    {
                        if (bUsed)
                        {
                            // The grid is refreshed before the message is shown, and no rows are
                            // deleted when any chosen group is in use.
                            grid.Refresh(true);
                            if (res.IsSuccess)
                            {
                                string strMsg = "The assignment group has been used in the assignment record.";
                                res = OpenMessageBox(strMsg);
                            }
                        }
                        else
                        {
                            res = base.DeleteGridRows(grid);
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
		}
		#endregion		

		#region Private Methods
		
		/// <summary>
		/// Uses the collection registered under m_ASSGNGROUPCOL in SetDefaultValues; if it is
		/// absent, success is returned without loading.
		/// </summary>
		private Result LoadAssignmentGroups()
		{
			Result res = Result.Success;

			try
			{
				// Get Component References
				ICaseAssignmentGroupCollection assgnCompGrpCol = (ICaseAssignmentGroupCollection)CompList.GetByID(m_ASSGNGROUPCOL);

				if (assgnCompGrpCol != null)
				{
					// The collection's load result is passed back as InitialLoad's result.
					res = assgnCompGrpCol.LoadAssignmentGroupCollection();
				}
			}
			catch (System.Exception ex)
			{
				OpenErrorBox(ex);
			}

			return res;
		}
		#endregion
	}
}
