/*
 * Runs a code-enforcement setup screen. It holds a tree of case type categories, case types,
 * inspection types and assignment groups, and expands each node only when it is opened. Selecting
 * an assignment group node shows an editable grid of inspector assignments. Each tree node ID
 * carries database keys after a five-character prefix (TCAT_, TYPE_, REVW_, AGRP_), and the
 * expansion, grid and Get Assignments handlers parse those IDs back into keys. The selected
 * group's keys go into state values that LoadAssignmentCollection and the grid add, update and
 * delete handlers read, so DisplayNodeGrid must run before any grid edit. The Get Assignments flow
 * keeps its own keys in separate state values, may first ask the user in a modal page, and ends in
 * a child applet whose close handler redisplays the grid.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>
	/// Case Inspection Assignment Setup Applet
	/// </summary>
	public class AssignmentSetupApplet : Welririx.UI.Web.VisualApplet
	{
		#region String Constants
		// Component IDs:
		private const string m_ASSIGNCOL = "CaseAssignment";
		
		// Control ID:
		private const string m_CASETYPE_TREE_ID = "trCaseTypeTree";

		// Tree Node IDs for the template components:
		private const string m_ROOT_ID					= "treeNodeAppTypes";
		/// <summary>
		/// Key of the top-level category whose children ExpandRootNode loads; the root node itself
		/// has the string ID above, not a TCAT_ ID.
		/// </summary>
		private const int	 m_ROOT_KEY					= 1;
		
		// Control ID
		private const string m_ASSIGNMENT_GRID_ID	    = "gdAssignmentList";
		/// <summary>
		/// State keys for the assignment group shown in the grid. DisplayNodeGrid writes them, and
		/// LoadAssignmentCollection, SaveAssignment and the row handlers read them. Readers unbox
		/// or cast them with no null check, so a missing value throws, and the callers' catch
		/// blocks turn that into an error box.
		/// </summary>
		private const string m_ASSIGN_APTYPE_KEY		= "AssignmentAppTypeKey";
		private const string m_ASSIGN_INSPTYPE_KEY		= "AssignmentCaseInspTypeKey";
		private const string m_ASSIGN_GROUP				= "AssignmentGroup";
		/// <summary>
		/// CurrentPage names the page the applet is showing. InitialLoad runs the base load only
		/// while this is the tree page, and it is set to the modal page while the Assignments Exist
		/// dialog is open.
		/// </summary>
		private const string m_CURRENTPAGE				= "CurrentPage";
		private const string m_ACTIVEPAGE				= "ActivePage";

		/// <summary>
		/// Separate state for a pending Get Assignments request, kept across the modal dialog so
		/// that OnCloneTypeSelect can rebuild the child applet call. An empty group marks a request
		/// made from an inspection type node.
		/// </summary>
		private const string m_GET_APTYPE_KEY			= "GetAssignmentAppTypeKey";
		private const string m_GET_INSPTYPE_KEY			= "GetAssignmentCaseInspTypeKey";
		private const string m_GET_GROUP				= "GetAssignmentGroup";

		// Images for tree nodes:
		private const string m_AppCatImageFile		= "folder";
		private const string m_AppTypeImageFile		= "page";
		private const string m_ReviewImageFile		= "page";
		private const string m_AssignmentGroupImageFile		= "page";

		#endregion String Constants

		#region Methods

		/// <summary>
		/// Tree page that InitView shows; PagePath comes from the base applet.
		/// </summary>
		protected override string PageUrl
		{
			get	
			{
				return PagePath + "/AssignmentSetupTree.aspx";
			}
		}

		/// <summary>
		/// Built from the applet instance ID, so each open instance of the applet gets its own key.
		/// </summary>
		protected string SessionPopupSource
		{
			get
			{
				return this.VContext.InstanceId + "_SOURCE";
			}
		}
		/// <summary>
		/// Makes sure the shared assignment collection is in CompList under the CaseAssignment ID.
		/// LoadAssignmentCollection fetches it from there and does nothing if it is absent.
		/// </summary>
		protected override Welririx.Core.Result SetDefaultValues() 
		{
			Result res = Result.Success;
			try 
			{
				res = base.SetDefaultValues();
				
				if (res.IsSuccess) 
				{
					// Create the assignment collection.
					ICaseAssignmentCollection col = (ICaseAssignmentCollection)this.CompList.GetByID(m_ASSIGNCOL);
					// An existing collection is reused, so repeated default setup does not create
					// a second one.
					if (col == null) 
					{
						col = (ICaseAssignmentCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentCollection", CurrentUser);

						if (col != null) 
						{
							CompList.Add(col, m_ASSIGNCOL);
						}
					}
				}
			}
			catch (Exception e) 
			{
				// Exceptions are shown to the user and not rethrown; the result still holds
				// whatever the base call returned.
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// Clears every state value this applet writes, including the pending Get Assignments keys,
		/// on top of the base cleanup.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();

			ClearStateValue(m_ASSIGN_APTYPE_KEY);
			ClearStateValue(m_ASSIGN_INSPTYPE_KEY);
			ClearStateValue(m_ASSIGN_GROUP);

			ClearStateValue(m_CURRENTPAGE);
			ClearStateValue(m_ACTIVEPAGE);

			ClearStateValue(m_GET_APTYPE_KEY);
			ClearStateValue(m_GET_INSPTYPE_KEY);
			ClearStateValue(m_GET_GROUP);
		}

		public override Welririx.Core.Result InitView() 
		{
			// Marks the tree page as current so that the following InitialLoad performs the base
			// load.
			this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
			return this.SetViewPage(PageUrl);
		}

		protected override Welririx.Core.Result InitialLoad() 
		{
			Result res = Result.Success;

			this.SaveStateValue(m_ACTIVEPAGE, this.VContext.Page);

			string currentpage = "AssignmentSetupTree.aspx";

			// Missing state counts as the tree page, so a first load with nothing saved still runs
			// the base load.
			if (GetStateValue(m_CURRENTPAGE)!=null)
			{
				currentpage = GetStateValue(m_CURRENTPAGE).ToString();
			}

			// While the modal HasInspectionAssignments.aspx page is current, the base load is
			// skipped and Success is returned.
			if (currentpage == "AssignmentSetupTree.aspx")
			{
				try 
				{
					res = base.InitialLoad(); //only call it when the calling parent applet is AssignmentSetupTree.aspx
				}
				catch (Exception e) 
				{
					OpenErrorBox(e);
				}
			}
			
			return res;
		}

		public Result ExpandRootNode()
		{		
			return PopulateAppTypeCategory(m_ROOT_KEY, m_ROOT_ID);
		}


		/// <summary>
		/// Expands the node the tree reports as the action node, choosing the loader by ID prefix.
		/// Any other prefix, including the AGRP_ group leaves, adds nothing.
		/// </summary>
		public Result ExpandSelectedNode()
		{
			Result res = Result.Success;

			try 
			{
				TreeSelectionState selectionState = GetControlValue(m_CASETYPE_TREE_ID) as TreeSelectionState;

				// No tree state means there is no expansion to handle, and this is reported as
				// success.
				if (selectionState == null) 
				{
					return res;
				}
				
				string nodeId = selectionState.ActionNodeId;

				// Queued before any of the add commands from the branches below, so the reset
				// reaches the page ahead of the new children.
				Page.AddCommand(new CmdResetNode(m_CASETYPE_TREE_ID, nodeId));

				int nTrimmedKey;
				if (nodeId == m_ROOT_ID) 
				{
					res = ExpandRootNode();
				}
				else if (nodeId.StartsWith("TCAT_")) 
				{
					// Example: TCAT_15 gives key 15, whose subcategories and then case types
					// become the node's children.
					nTrimmedKey = Converter.CastToInt(nodeId.Substring(5, nodeId.Length-5));
					res = PopulateAppTypeCategory(nTrimmedKey, nodeId);
				}
				else if (nodeId.StartsWith("TYPE_")) 
				{	
					res = PopulateAppType(nodeId);	
				}
				else if (nodeId.StartsWith("REVW_")) 
				{
					// Inspection type nodes expand into assignment group leaves.
					res = AddAssignmentGroupNode(nodeId);
				}				
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// Shows the assignment grid when an assignment group node is the action node, and the
		/// blank control otherwise. It also saves the node's keys to state for later grid edits.
		/// </summary>
		public Result DisplayNodeGrid()
		{
			Result res = Result.Success;

			try 
			{
				TreeSelectionState selectionState = GetControlValue(m_CASETYPE_TREE_ID) as TreeSelectionState;

				if (selectionState == null) 
				{
					return res;
				}

				string nodeId = selectionState.ActionNodeId;

				if (nodeId != "" && nodeId != null && nodeId.StartsWith("AGRP_")) 
				{
					// IDs have the form AGRP_<group>_<inspection type key>_<case type key>.
					// Example: in AGRP_NORTH_12_7 the underscore after the group is at 10 and the
					// last one is at 13. That gives case type 7, inspection type 12 and group
					// NORTH; the group ends at its first underscore.
					int nApTypeIdx		= nodeId.Substring(5).IndexOf("_") + 5;
					int nCaseInspTypeIdx= nodeId.LastIndexOf("_");
					
					int nApTypeKey		= Converter.CastToInt(nodeId.Substring(nCaseInspTypeIdx+1));
					this.SaveStateValue(m_ASSIGN_APTYPE_KEY, nApTypeKey);

					int nInspTypeKey	= Converter.CastToInt(nodeId.Substring(nApTypeIdx+1, nCaseInspTypeIdx-nApTypeIdx-1));
					this.SaveStateValue(m_ASSIGN_INSPTYPE_KEY, nInspTypeKey);

					String sGroup		= nodeId.Substring(5,nApTypeIdx-5);
					this.SaveStateValue(m_ASSIGN_GROUP, sGroup);

					// The collection is loaded before the swap, so a failed load shows the blank
					// control instead of the grid.
					res = LoadAssignmentCollection();

					CmdSwapView swapCmd;
					if (res.IsSuccess) 
					{
						SwapView("uccTypes", PagePath + "/AssignmentSetupGrid.ascx", out swapCmd);
					}
					else
					{
						SwapView("uccTypes", PagePath + "/InspectionAssignmentBlank.ascx");
					}
						
				}
				else
				{
					SwapView("uccTypes", PagePath + "/InspectionAssignmentBlank.ascx");
				}		
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// OnClose and OnValidate both just close the view; validation does no extra work here.
		/// </summary>
		public Result OnClose() 
		{
			return base.CloseView();
		}

		public Result OnValidate() 
		{
			return base.CloseView();
		}

		#region Grid Handling

		/// <summary>
		/// Returns the first control value key ending in sName, in the dictionary's enumeration
		/// order, or an empty string when none matches. The full key is needed to attach a
		/// validation message to a grid column through the !gcInspector suffix.
		/// </summary>
		private string GetGridName(string sName)
		{
			string sControl = "";
			string sTempName = "";
			IDictionaryEnumerator valuesEnum = this.VContext.ControlValues.GetEnumerator();
			if(valuesEnum != null)
			{
				while (valuesEnum.MoveNext())
				{
					sTempName = valuesEnum.Key.ToString();
					if(sTempName.EndsWith(sName))
					{
						sControl = sTempName;
						break;
					}
				}
			}
			return sControl;
		}

		/// <summary>
		/// The comp argument is ignored and the call goes to the single-argument overload.
		/// </summary>
		protected override Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		/// <summary>
		/// Checks the new row's area against existing assignments before saving. Only the first
		/// added row is read, here and in SaveAssignment.
		/// </summary>
		protected override Result AddGridRows(GridState grid)
		{
			Result res = Result.Success;

			try 
			{
				IEnumerator enumAssign;
				bool bAreaAssigned = false;
				enumAssign = grid.AddedRows.GetEnumerator();
				// The result of MoveNext is not checked, so at least one added row must exist for
				// Current to hold a row.
				enumAssign.MoveNext();

				GridState.GridRow tempRow = (GridState.GridRow)enumAssign.Current;
				string strAssignmentArea = tempRow.Cells["gcAssignmentArea"].Value.ToString();

				ICaseAssignment assign = (ICaseAssignment)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
				if (assign != null) 
				{
					int nCaseInspTypeKey = (int) this.GetStateValue(m_ASSIGN_INSPTYPE_KEY);
					string strAssignmentGroup = (string) this.GetStateValue(m_ASSIGN_GROUP);

					// An assignment key of 0 is passed because the new row has no key yet.
					// bAreaAssigned comes back true when the area is already taken.
					res = assign.CheckAssignmentArea(nCaseInspTypeKey,0,strAssignmentGroup,strAssignmentArea, ref bAreaAssigned);
				}
				// If the check fails without flagging the area, the failed result is returned and
				// nothing is saved or shown.
				if (res.IsSuccess && !bAreaAssigned)
				{
					res = SaveAssignment(false);
				}
				else if (bAreaAssigned)
				{
					string strMessage = "This assignment area has been assigned to another inspector.";
					// The message goes on the inspector column of the grid, whose full control
					// name is found by suffix.
					SetValidationMessage(GetGridName(m_ASSIGNMENT_GRID_ID)+"!gcInspector",strMessage);
				}
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// The comp argument is ignored, as for adds.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		/// <summary>
		/// Same flow as AddGridRows, but for the first updated row. That row's own assignment key
		/// goes to the area check, and the save runs in update mode.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid)
		{
			Result res = Result.Success;

			try 
			{
				IEnumerator enumAssign;
				bool bAreaAssigned = false;
				enumAssign = grid.UpdatedRows.GetEnumerator();
				enumAssign.MoveNext();

				GridState.GridRow tempRow = (GridState.GridRow)enumAssign.Current;
				string strAssignmentArea = tempRow.Cells["gcAssignmentArea"].Value.ToString();

				ICaseAssignment assign = (ICaseAssignment)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
				if (assign != null) 
				{
					int nCaseInspTypeKey = (int) this.GetStateValue(m_ASSIGN_INSPTYPE_KEY);
					// int.Parse throws on a non-numeric key cell; the catch below turns that into
					// an error box.
					int nAssignmentKey = int.Parse(tempRow.Cells["gcAssignmentKey"].Value.ToString());
					string strAssignmentGroup = (string) this.GetStateValue(m_ASSIGN_GROUP);

					res = assign.CheckAssignmentArea(nCaseInspTypeKey,nAssignmentKey,strAssignmentGroup,strAssignmentArea, ref bAreaAssigned);
				}
				if (res.IsSuccess && !bAreaAssigned)
				{
					res = SaveAssignment(true);
				}
				else if (bAreaAssigned)
				{
					string strMessage = "This assignment area has been assigned to another inspector.";
					SetValidationMessage(GetGridName(m_ASSIGNMENT_GRID_ID)+"!gcInspector",strMessage);
				}
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// The comp argument is ignored, as for adds.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid, string comp)
		{
			return DeleteGridRows(grid);
		}

		/// <summary>
		/// Deletes only the first deleted key. The record is loaded first, so a key with no
		/// matching record deletes nothing.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid)
		{
			Result res = Result.Success;

			try 
			{
				int nAssignmentKey = Converter.CastToInt(grid.DeletedKeys[0].ToString());
				ICaseAssignment assign = (ICaseAssignment)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);

				if (assign != null) 
				{
					assign.AssignmentKey = nAssignmentKey;

					res = assign.LoadByKey();
					if (res.IsSuccess && res.Code!=Result.NoDataFound.Code) 
					{
						res = assign.DeleteCaseAssignment();
						if (res.IsSuccess) 
						{							
							// The shared collection is reloaded and the grid refreshed only after
							// a successful delete.
							res = LoadAssignmentCollection();
							if (res.IsSuccess) 
							{
								grid.Refresh(true);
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
		#endregion Grid Handling

		/// <summary>
		/// Reads the key, inspector and area from the first added or updated grid row, and fills an
		/// assignment with the tree keys held in state. It then validates the inspector and adds or
		/// updates the record; bUpdate selects both the row list and the write call.
		/// </summary>
		private Result SaveAssignment(bool bUpdate) 
		{
			Result res = Result.Success;

			try 
			{
				int nAssignmentKey = 0;
				string strInspector = "";
				string strAssignArea = "";
				bool bValidationSuccess = false;

				ICaseAssignment assign = (ICaseAssignment)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", CurrentUser);
				if (assign != null) 
				{
					// The grid is found by the suffix of its full control name. An empty name or
					// missing grid state skips the save and returns Success.
					string strGridName = GetControlName(m_ASSIGNMENT_GRID_ID);
					if (strGridName !=null && strGridName.Length>0) 
					{
						GridState grid = GetControlValue(strGridName) as GridState;
						if (grid != null) 
						{
							string strCell = "";
							if (bUpdate) 
							{
								// Cells are matched by column display name, so a renamed column
								// heading is no longer read and its variable keeps its default.
								foreach (GridState.GridCell cell in grid.UpdatedRows[0].Cells)
								{
									strCell = cell.Column.DisplayName;
									switch (strCell)
									{
										case "Assignment Key":
											nAssignmentKey = Converter.CastToInt(cell.Value.ToString());
											break;
										case "Inspector":
											strInspector = cell.Value.ToString();
											break;
										case "Assignment Area":
											strAssignArea = cell.Value.ToString();
											break;
									}
								}

								assign.AssignmentKey = nAssignmentKey;
								// An update goes ahead only when the existing assignment loads. An
								// unknown key leaves bValidationSuccess false and returns the load
								// result.
								res = assign.LoadByKey(); 
								if (res.IsSuccess && !res.IsNoDataFound) 
								{
									bValidationSuccess = true;
								}
							}
							else 
							{
								foreach (GridState.GridCell Cell in grid.AddedRows[0].Cells)
								{
									strCell = Cell.Column.DisplayName;
									switch (strCell)
									{
										case "Assignment Key":
											nAssignmentKey = Converter.CastToInt(Cell.Value.ToString());
											break;
										case "Inspector":
											strInspector = Cell.Value.ToString();
											break;
										case "Assignment Area":
											strAssignArea = Cell.Value.ToString();
											break;
									}
								}
								// New rows have no stored record to check, so they go straight on
								// to the inspector check.
								bValidationSuccess = true;
							}

							if (bValidationSuccess) 
							{
								int nAppTypeKey				= (int) this.GetStateValue(m_ASSIGN_APTYPE_KEY);
								int nCaseInspTypeKey		= (int) this.GetStateValue(m_ASSIGN_INSPTYPE_KEY);
								string strAssignmentGroup	= (string) this.GetStateValue(m_ASSIGN_GROUP);

								// Case type, inspection type and group come from the tree
								// selection that DisplayNodeGrid saved, not from the grid row.
								assign.CaseType.CaseTypeKey					= nAppTypeKey;
								assign.InspectionType.CaseInspTypeKey		= nCaseInspTypeKey;
								assign.AssignmentGroup.AssignmentGroup		= strAssignmentGroup;
								
								assign.Inspector.EmployeeID					= strInspector;								
								res = assign.Inspector.LoadByID();
								// An unknown employee ID, or one not flagged as an inspector,
								// stops the save. A validation message is added to the inspector
								// column and merged into the returned result.
								if(res.IsNoDataFound || !assign.Inspector.IsInspector)
								{
									string strControlId = grid.ID + "!gcInspector";
									res += this.SetValidationMessage( strControlId, "Invalid Inspector ID");
									return res;
								}

								assign.AssignmentArea  = strAssignArea;
								
								if (bUpdate) 
								{
									res = assign.UpdateCaseAssignment();
								}
								else 
								{
									res = assign.AddCaseAssignment();
								}

								// After a successful write the collection is reloaded and the grid
								// refreshed, so the grid shows the stored data.
								if (res.IsSuccess) 
								{
									res = LoadAssignmentCollection();
									if (res.IsSuccess) 
									{
										grid.Refresh(true);
									}
								}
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

		/// <summary>
		/// Refills the shared assignment collection for the group, inspection type and case type
		/// held in state. The group name is first turned into its key by loading the group.
		/// </summary>
		private Result LoadAssignmentCollection() 
		{
			Result res = Result.Success;

			try 
			{
				ICaseAssignmentCollection col = (ICaseAssignmentCollection)this.CompList.GetByID(m_ASSIGNCOL);
				if (col != null) 
				{
					// The collection is cleared first, so when the group is not found it stays
					// empty instead of keeping the previous group's rows.
					res = col.Clear();
					if (res.IsSuccess) 
					{						
						// Load the assignment collection.
					
						int nAppTypeKey				= (int) this.GetStateValue(m_ASSIGN_APTYPE_KEY);
						int nCaseInspTypeKey		= (int) this.GetStateValue(m_ASSIGN_INSPTYPE_KEY);

						string strAssignmentGroup	= (string) this.GetStateValue(m_ASSIGN_GROUP);

						ICaseAssignmentGroup oAssignmentGroup = (ICaseAssignmentGroup)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentGroup", CurrentUser);
						if (oAssignmentGroup != null) 
						{
							oAssignmentGroup.AssignmentGroup = strAssignmentGroup;
							res = oAssignmentGroup.Load(); 
							if (res.IsSuccess && res.Code!=Result.NoDataFound.Code) 
							{
								col.CaseType								= nAppTypeKey;
								col.InspectionType							= nCaseInspTypeKey;
								col.AssignmentGroup							= oAssignmentGroup.AssignmentGroupKey;
								res = col.Load();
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

		/// <summary>
		/// Opens the inspector search popup; its result is passed to SystemPopupClosed.
		/// </summary>
		public Result InspectorPopupSearch() 
		{
			string strApplet = "Welririx.Resources.InspectorPopupApplet";
			EventDelegate eventDelegate = new EventDelegate(this.SystemPopupClosed);

			// Typically this will be looking for employees that are classified as inspectors,
			// i.e., the IsInspector switch is turned on.
			object [] parameters = new object[4] {true,true,"Welririx.Resources.Employee", "Employee.EmployeeID"};
			return CallChildApplet(strApplet, eventDelegate, parameters);
		}

		/// <summary>
		/// Context menu action for an inspection type node. Existing assignments are counted by
		/// inspection type only. If any exist, a modal page asks how to proceed; otherwise the
		/// child applet runs at once with ALL.
		/// </summary>
		public Result OnInspTypeGetAssignments() 
		{
			Result res = Result.Success;

			ICaseAssignmentCollection assigns = (ICaseAssignmentCollection)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentCollection", null, CurrentUser);
			TreeSelectionState selectionState = GetControlValue(m_CASETYPE_TREE_ID) as TreeSelectionState;

			if (assigns != null && selectionState != null) 
			{
				int nApTypeKey					= 0;
				int nCaseInspTypeKey			= 0;

				string nodeId = selectionState.ActionNodeId;
				// Example: in REVW_12_7 the first and last underscores are both at 7, so the case
				// type key is 7 and the prefix-to-underscore span gives inspection type 12.
				int nApTypeIdx					= nodeId.Substring(5).IndexOf("_") + 5;
				int nCaseInspTypeIdx			= nodeId.LastIndexOf("_");
						
				nApTypeKey						= Converter.CastToInt(nodeId.Substring(nCaseInspTypeIdx+1));
				nCaseInspTypeKey				= Converter.CastToInt(nodeId.Substring(5, nApTypeIdx-5));
						
				assigns.InspectionType			= nCaseInspTypeKey;
				res = assigns.Load();
				if (res.IsSuccess) 
				{
					if (assigns.Count>0) 
					{
						this.SaveStateValue(m_GET_APTYPE_KEY,			nApTypeKey);
						this.SaveStateValue(m_GET_INSPTYPE_KEY,			nCaseInspTypeKey);
						// The empty group records that the request came from an inspection type
						// node; OnCloneTypeSelect uses this to choose the three-argument child
						// call.
						this.SaveStateValue(m_GET_GROUP,				"");

						// Switching the current page stops InitialLoad from running the base load
						// while the modal page is shown.
						this.SaveStateValue(m_CURRENTPAGE, "HasInspectionAssignments.aspx");
						OpenModalWindow(PagePath + "/HasInspectionAssignments.aspx", 400, 211, "Assignments Exist");
					}
					else
					{
						string strApplet = "Welririx.CDR.CodeEnforcement.GetAssignedInspectorsApplet";
						EventDelegate eventDelegate = new EventDelegate(this.GetAssignedInspectorsClosed);
						object [] parameters = new object[3] {nApTypeKey, nCaseInspTypeKey, GetAssignedInspectorsApplet.DuplicateType.ALL};
						res = CallChildApplet(strApplet, eventDelegate, parameters);
					}
				}						
			}
			return res;
		}
		/// <summary>
		/// Runs when the child applet closes and rebuilds the right-hand view from the current tree
		/// selection, as after a node click.
		/// </summary>
		public Result GetAssignedInspectorsClosed(params object [] val) 
		{
			Result res = Result.Success;
			res = DisplayNodeGrid();
			return res;
		}

		/// <summary>
		/// Receives the choice made in the modal page through CloseModalView. CANCEL ends the flow;
		/// any other choice goes to the child applet with the keys saved before the modal opened.
		/// </summary>
		public Result OnCloneTypeSelect(params object[] args)
		{
			Result res = Result.Success;

			if  ((args != null) && (args.Length>0)) 
			{
				GetAssignedInspectorsApplet.DuplicateType  duplicateSel = (GetAssignedInspectorsApplet.DuplicateType) args[0]; 
				if (duplicateSel !=GetAssignedInspectorsApplet.DuplicateType.CANCEL) 
				{
					int nApTypeKey				= (int) this.GetStateValue(m_GET_APTYPE_KEY);
					int nCaseInspTypeKey		= (int) this.GetStateValue(m_GET_INSPTYPE_KEY);
					string strAssignmentGroup	= (string) this.GetStateValue(m_GET_GROUP);

					// An empty group means the request came from an inspection type node, so no
					// group argument is passed.
					if (strAssignmentGroup.Length == 0)
					{
						string strApplet = "Welririx.CDR.CodeEnforcement.GetAssignedInspectorsApplet";
						EventDelegate eventDelegate = new EventDelegate(this.GetAssignedInspectorsClosed);				
						object [] parameters = new object[3] {nApTypeKey, nCaseInspTypeKey,duplicateSel};
						res = CallChildApplet(strApplet, eventDelegate, parameters);
					}
					else
					{
						string strApplet = "Welririx.CDR.CodeEnforcement.GetAssignedInspectorsApplet";
						EventDelegate eventDelegate = new EventDelegate(this.GetAssignedInspectorsClosed);
						object [] parameters = new object[4] {nApTypeKey, nCaseInspTypeKey, strAssignmentGroup,duplicateSel};
						res = CallChildApplet(strApplet, eventDelegate, parameters);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Each button resets the current page to the tree before closing, so the next InitialLoad
		/// runs the base load again. Each then reports its choice to OnCloneTypeSelect.
		/// </summary>
		public Result OnHasAssignmentsReplaceClick() 
		{
			this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
			return CloseModalView("OnCloneTypeSelect", GetAssignedInspectorsApplet.DuplicateType.REPLACE);
		}

		public Result OnHasAssignmentsAddClick() 
		{
			this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
			return CloseModalView("OnCloneTypeSelect", GetAssignedInspectorsApplet.DuplicateType.CONCATENTATE);
		}

		public Result OnHasAssignmentsCancelClick() 
		{
			this.SaveStateValue(m_CURRENTPAGE, "AssignmentSetupTree.aspx");
			return CloseModalView("OnCloneTypeSelect", GetAssignedInspectorsApplet.DuplicateType.CANCEL);
		}

		/// <summary>
		/// Context menu action for an assignment group node. It parses the AGRP_ ID as
		/// DisplayNodeGrid does and counts existing assignments for that inspection type and group.
		/// It then either asks in the modal page or calls the child applet with the group and ALL.
		/// </summary>
		public Result OnGetAssignments()
		{
			Result res = Result.Success;

			ICaseAssignmentCollection assigns = (ICaseAssignmentCollection)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentCollection", null, CurrentUser);
			ICaseAssignmentGroup oAssignmentGroup = (ICaseAssignmentGroup)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentGroup", null, CurrentUser);
			TreeSelectionState selectionState = GetControlValue(m_CASETYPE_TREE_ID) as TreeSelectionState;

			if (assigns!=null && oAssignmentGroup!=null && selectionState != null) 
			{
				// Declare a local integer variable holding application type key value.
				int nApTypeKey				= 0;
				
				// Declare a local integer variable holding inspection type key value
				int nCaseInspTypeKey		= 0;
				
				// Declare a local string variable holding assignment group value.
				string strAssignmentGroup	= "";

				string nodeId				= selectionState.ActionNodeId;
				int nApTypeIdx				= nodeId.Substring(5).IndexOf("_") + 5;
				int nCaseInspTypeIdx		= nodeId.LastIndexOf("_");
				
				nApTypeKey					= Converter.CastToInt(nodeId.Substring(nCaseInspTypeIdx+1));
				nCaseInspTypeKey			= Converter.CastToInt(nodeId.Substring(nApTypeIdx+1, nCaseInspTypeIdx-nApTypeIdx-1));
				strAssignmentGroup			= nodeId.Substring(5, nApTypeIdx-5);
													
				oAssignmentGroup.AssignmentGroup				= strAssignmentGroup;
				// The group name is turned into its key here. If that load fails, the failed
				// result is returned without opening the modal or the child applet.
				res = oAssignmentGroup.LoadByID();
				if (res.IsSuccess) 
				{
					assigns.InspectionType			= nCaseInspTypeKey;
					assigns.AssignmentGroup			= oAssignmentGroup.AssignmentGroupKey;
					res = assigns.Load();
				}

				if (res.IsSuccess) 
				{
					if (assigns.Count>0) 
					{
						this.SaveStateValue(m_GET_APTYPE_KEY,			nApTypeKey);
						this.SaveStateValue(m_GET_INSPTYPE_KEY,			nCaseInspTypeKey);
						this.SaveStateValue(m_GET_GROUP,				strAssignmentGroup);

						this.SaveStateValue(m_CURRENTPAGE, "HasInspectionAssignments.aspx");
						OpenModalWindow(PagePath + "/HasInspectionAssignments.aspx", 400, 211, "Assignments Exist");
					}
					else
					{
						string strApplet = "Welririx.CDR.CodeEnforcement.GetAssignedInspectorsApplet";
						EventDelegate eventDelegate = new EventDelegate(this.GetAssignedInspectorsClosed);
						object [] parameters = new object[4] {nApTypeKey, nCaseInspTypeKey, strAssignmentGroup,GetAssignedInspectorsApplet.DuplicateType.ALL};
						res = CallChildApplet(strApplet, eventDelegate, parameters);
					}
				}						
			}
			return res;
		}

		/// <summary>
		/// Adds a TCAT_&lt;key&gt; node under sNodeId for each category whose parent is nKey. If
		/// the component cannot be created, a message is shown but Success is returned, so
		/// PopulateAppTypeCategory still goes on to add case types.
		/// </summary>
		private Result AddAppTypeCategoryNodes(int nKey, string sNodeId)
		{
			Result res = Result.Success;

			try 
			{
				ICaseTypeCategoryCollection types = (ICaseTypeCategoryCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCategoryCollection", CurrentUser);
				if (types == null) 
				{
					OpenMessageBox("Failed to create CaseTypeCategoryCollection component.");
					return res;
				}

				types.ParentCategory = nKey;
				res = types.Load();
				if (res.IsSuccess && !res.IsNoDataFound) 
				{
					string nodeLabel;
					foreach (ICaseTypeCategory appType in types)
					{
						int typeKey = appType.CaseTypeCategoryKey;
						nodeLabel = appType.CategoryName;
						TreeNodeWeb node = new TreeNodeWeb("TCAT_"+typeKey,nodeLabel);
						node.IconUrl = m_AppCatImageFile;

						// add expansion commands
						Page.AddCommand(new CmdAddTreeNode(m_CASETYPE_TREE_ID, sNodeId, node, true));
		
						// add command to hide expand icon
						if (!CategoryHasChildNodes(typeKey))
						{
							// The expand icon is removed for categories that have neither
							// subcategories nor case types, which costs up to two extra loads per
							// category.
							Page.AddCommand(new CmdNoMoreTreeNodes(m_CASETYPE_TREE_ID, "TCAT_"+typeKey));							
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

		/// <summary>
		/// True when the category has subcategories or, failing that, case types; a component that
		/// cannot be created counts as no children.
		/// </summary>
		private bool CategoryHasChildNodes(int nCatKey)
		{
			bool hasNodes = false;

			Result res = Result.Success;
			ICaseTypeCategoryCollection caseCats = (ICaseTypeCategoryCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCategoryCollection", CurrentUser);
			if (caseCats != null)
			{
				caseCats.ParentCategory = nCatKey;
				res = caseCats.Load();
				if (res.IsSuccess && !res.IsNoDataFound) 
				{
					hasNodes = true;
				}
			}

			if (!hasNodes)
			{
				ICaseTypeCollection appTypes = (ICaseTypeCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCollection", CurrentUser);
				if (appTypes != null)
				{
					appTypes.CaseTypeCategory = nCatKey;
					res = appTypes.Load();
					if (res.IsSuccess && !res.IsNoDataFound) 
					{
						hasNodes = true;
					}
				}
			}
			return hasNodes;
		}
		
		/// <summary>
		/// Categories are added before case types, and a failed category load skips the case types.
		/// </summary>
		private Result PopulateAppTypeCategory(int nCatKey, string sNodeID)
		{
			Result res = Result.Success;
			res = AddAppTypeCategoryNodes(nCatKey, sNodeID);

			if (res.IsSuccess)
			{
				return AddAppTypeNodes(nCatKey, sNodeID);		
			}
			else
			{
				return res;
			}
		}

		/// <summary>
		/// Adds a TYPE_&lt;key&gt; node, labelled with code and description, for each case type in
		/// category nKey. Types that have no inspection types get their expand icon hidden.
		/// </summary>
		private Result AddAppTypeNodes(int nKey, string sNodeId)
		{
			Result res = Result.Success;

			try 
			{
				ICaseTypeCollection caseTypes = (ICaseTypeCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCollection", CurrentUser);
				if (caseTypes == null) 
				{
					OpenMessageBox("Failed to create CaseTypeCollection component.");
					return res;
				}

				caseTypes.CaseTypeCategory = nKey;
				res = caseTypes.Load();
				if (res.IsSuccess && !res.IsNoDataFound) 
				{
					foreach (ICaseType caseType in caseTypes)
					{
						string type			= caseType.CaseType;
						int casetypekey		= caseType.CaseTypeKey;
						TreeNodeWeb node	= new TreeNodeWeb("TYPE_"+casetypekey, type + " - " + caseType.Description);
						node.IconUrl		= m_AppTypeImageFile;
					
						// add expansion commands
						Page.AddCommand(new CmdAddTreeNode(m_CASETYPE_TREE_ID, sNodeId, node, true));
	
						// expansion commands for the inspection type nodes
						IInspectionTypeCollection inspTypes = (IInspectionTypeCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.InspectionTypeCollection", CurrentUser);
						if (inspTypes != null) 
						{
							inspTypes.CaseType = casetypekey;
							res = inspTypes.Load();
							// Only a successful load that finds no data hides the icon. Each load
							// overwrites res, so the last one becomes the method's return value.
							if (res.IsSuccess && res.IsNoDataFound)
							{
								Page.AddCommand(new CmdNoMoreTreeNodes(m_CASETYPE_TREE_ID, "TYPE_"+casetypekey));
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

		/// <summary>
		/// Expands a TYPE_ node. The key after the prefix is checked by loading the case type, and
		/// only a type that exists gets inspection type children.
		/// </summary>
		private Result PopulateAppType(string sNodeId)
		{
			Result res = Result.Success;

			try 
			{
				// trim the nodeId to just the integer
				string strKey = sNodeId.Substring(5, sNodeId.Length-5);
				int nKey = Converter.CastToInt(strKey);

				ICaseType caseType = (ICaseType)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseType", CurrentUser);
				if (caseType != null) 
				{
					caseType.CaseTypeKey = nKey; 
					res = caseType.LoadByKey();
					if (res.IsSuccess && !res.IsNoDataFound) 
					{
						res = AddInspectionTypeNode(nKey, sNodeId);
					}
				}
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return res;
		}

		/// <summary>
		/// Adds one REVW_&lt;inspection type key&gt;_&lt;case type key&gt; node per inspection type
		/// of the case type. Carrying the case type key lets later handlers recover both keys from
		/// the node ID alone.
		/// </summary>
		private Result AddInspectionTypeNode(int nCaseTypeKey, string sNodeId)
		{
			Result res = Result.Success;
				
			try
			{
				IInspectionTypeCollection inspTypes = (IInspectionTypeCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.InspectionTypeCollection", CurrentUser);
				if (inspTypes != null) 
				{
					inspTypes.CaseType = nCaseTypeKey;
					res = inspTypes.Load();
					if (res.IsSuccess && !res.IsNoDataFound) 
					{
						foreach (IInspectionType at in inspTypes)
						{
							int typekey			= at.CaseInspTypeKey;
							string nodeKey		= "REVW_" + typekey + "_" + nCaseTypeKey;
							string code			= at.Code;
							string description	= at.Description;
							TreeNodeWeb leaf	= new TreeNodeWeb(nodeKey, code + " - " + description);
							leaf.IconUrl		= m_ReviewImageFile;

							// If the current user has the access to get assignments, add the Get Assignments
							// context menu option.
							if (this.CurrentUser.HasAccess(3076)	&&
								this.CurrentUser.HasAccess(3077))
							{
								// The Get Assignments menu item is added only for users who hold
								// both access rights 3076 and 3077.
								MenuCommand getAssignments = new MenuCommand("Get Assignments", "OnInspTypeGetAssignments");
								leaf.ContextMenu.Add(getAssignments);
							}

							Page.AddCommand(new CmdAddTreeNode(m_CASETYPE_TREE_ID, sNodeId, leaf, true));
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

		/// <summary>
		/// Adds under an inspection type node one leaf for each assignment group currently in
		/// force. All groups are loaded, not only those linked to the inspection type.
		/// </summary>
		private Result AddAssignmentGroupNode(
			string sInspectionTypeNodeId)
		{
			Result res = Result.Success;

			try
			{
				ICaseAssignmentGroupCollection oAssignmentGroupCollection = (ICaseAssignmentGroupCollection)this.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentGroupCollection", CurrentUser);
				if (oAssignmentGroupCollection != null) 
				{
					res = oAssignmentGroupCollection.Load();
					if (res.IsSuccess && !res.IsNoDataFound) 
					{
						DateTime defaultDate = DateTime.MinValue;
						DateTime currentDate = DateTime.Now;

						foreach (ICaseAssignmentGroup oAssignmentGroup in oAssignmentGroupCollection)
						{
							DateTime effDate = oAssignmentGroup.EffectiveDate;
							DateTime endDate = oAssignmentGroup.ExpireDate;
							
							// A group is in force when its effective date is unset
							// (DateTime.MinValue) or not after now, and its expire date is unset
							// or after now. Example: an expire date equal to now leaves the group
							// out.
							if (effDate.CompareTo(defaultDate)==0 || effDate.CompareTo(currentDate)<=0 )
							{
								if (endDate.CompareTo(defaultDate)==0 || endDate.CompareTo(currentDate)>0)
								{
								string strAssignmentGroup           = oAssignmentGroup.AssignmentGroup;

								int nApTypeIdx						= sInspectionTypeNodeId.IndexOf("_");
								int nCaseInspTypeIdx				= sInspectionTypeNodeId.LastIndexOf("_");

								// Example: REVW_12_7 has underscores at 4 and 7, so 2 characters
								// are taken from index 5. That gives inspection type 12 and case
								// type 7, and the leaf ID becomes AGRP_<group>_12_7.
								string strInspTypeKey				= sInspectionTypeNodeId.Substring(5,nCaseInspTypeIdx-nApTypeIdx-1);
								string strApTypeKey					= sInspectionTypeNodeId.Substring(nCaseInspTypeIdx+1);

								string strNodeKey					= "AGRP_" + strAssignmentGroup + "_" + strInspTypeKey + "_" + strApTypeKey;

								TreeNodeWeb leaf					= new TreeNodeWeb(strNodeKey, strAssignmentGroup);
								leaf.IconUrl						= m_AssignmentGroupImageFile;

								// If the current user has the access to get assignments, add the Get Assignments
								// context menu option.
								if (this.CurrentUser.HasAccess(3076)	&&
									this.CurrentUser.HasAccess(3077))
								{
									MenuCommand getAssignments = new MenuCommand("Get Assignments", "OnGetAssignments");
									leaf.ContextMenu.Add(getAssignments);
								}

								Page.AddCommand(new CmdAddTreeNode(m_CASETYPE_TREE_ID, sInspectionTypeNodeId, leaf, true));
								
								#region No More Nodes
								// Add No More Nodes command
								Page.AddCommand(new CmdNoMoreTreeNodes(m_CASETYPE_TREE_ID, strNodeKey));
								#endregion No More Nodes
							}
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

		/// <summary>
		/// Same suffix lookup as GetGridName; SaveAssignment treats an empty result as no grid.
		/// </summary>
		private string GetControlName(string sName)
		{
			string sControl = "";
			IDictionaryEnumerator valuesEnum = this.VContext.ControlValues.GetEnumerator();
			if(valuesEnum != null)
			{
				while (valuesEnum.MoveNext())
				{
					if(valuesEnum.Key.ToString().EndsWith(sName))
					{
						sControl = valuesEnum.Key.ToString();
						break;
					}
				}
			}
			return sControl;
		}

		#endregion Methods
	}
}
