/*
 * Drives a modal tree for copying inspector assignments from one inspection type or assignment
 * group to another. InitView stores the destination case type, inspection type, optional
 * assignment group and duplicate mode in state, then opens the page, and InitialLoad fills the
 * root. The tree fills lazily: each expand request reaches ExpandSelectedNode, which picks a
 * loader by node ID prefix (TCAT_, TYPE_, INSP_) and queues tree commands on the page. Node IDs
 * carry the keys needed later, plus an @Y or @N suffix marking whether the node may be chosen.
 * SaveNodeInfo parses the chosen node into state, and OnSelectSourceAssignments reads that state
 * to copy the assignments and close the window.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement {
	public class GetAssignedInspectorsApplet : Welririx.UI.Web.ChildVisualApplet {
		
		/// <summary>
		/// Tree control ID, root node ID and the category key the root expands into;
		/// ExpandSelectedNode matches the root node ID literally.
		/// </summary>
		private const string m_APPTYPE_TREE_ID = "trApplicationTypeTree" ;
		private const string m_ROOT_ID = "treeNodeAppTypes" ;
		private const int m_ROOT_KEY = 1 ;
		/// <summary>
		/// State keys for the source node picked in the tree, written by SaveNodeInfo and read by
		/// OnSelectSourceAssignments.
		/// </summary>
		private const string m_SEL_INSPTYPEKEY = "SelAssignmentInspectionTypeKey" ;
		private const string m_SEL_ASSIGNGROUP = "SelAssignmentGroup" ;
		/// <summary>
		/// State keys for the destination passed to InitView, plus the duplicate mode.
		/// </summary>
		private const string m_APTYPEKEY = "APTypeKey" ;
		private const string m_INSPTYPEKEY = "InspTypeKey" ;
		private const string m_ASSIGNGROUP = "AssignmentGroup";
		private const string m_DUPACTION = "DuplicateAction";
		/// <summary>
		/// Icon names; categories and case types always use the unavailable icons, while inspection
		/// type and group nodes switch icon on whether they are enabled.
		/// </summary>
		private const string m_AppCatImageFile = "folderunavail";
		private const string m_AppTypeImageFile = "pageunavail";
		private const string m_InspectionImageGoFile = "page";
		private const string m_InspectionImageNoGoFile = "pageunavail";
		private const string m_AssignmentGroupImageGoFile = "page";
		private const string m_AssignmentGroupImageNoGoFile = "pageunavail";

		/// <summary>
		/// Reads as ALL when nothing is stored, so before InitView runs the copy never deletes
		/// existing assignments.
		/// </summary>
		protected DuplicateType DuplicateAction {
			get {
				if( GetStateValue( m_DUPACTION ) == null )
				{
					return DuplicateType.ALL;
				}
				return (DuplicateType)GetStateValue( m_DUPACTION );
			}
			set {
				SaveStateValue( m_DUPACTION, value );
			}
		}

		/// <summary>
		/// Of these values, only REPLACE changes behaviour in OnSelectSourceAssignments; the others
		/// all go straight to the copy.
		/// </summary>
		public enum DuplicateType : int  
		{
			ALL,
			REPLACE,
			CONCATENTATE,
			CANCEL
		};

		protected override string PageUrl {
			get { return PagePath + "/GetAssignedInspectors.aspx"; }
		}

		/// <summary>
		/// Clears every state key this applet writes, so a later InitView starts without a stale
		/// source selection or duplicate mode.
		/// </summary>
		protected override void CleanUpStateSettings() {
			base.CleanUpStateSettings();
			ClearStateValue( m_APTYPEKEY ) ;
			ClearStateValue( m_INSPTYPEKEY ) ;
			ClearStateValue( m_ASSIGNGROUP ) ;
			ClearStateValue( m_SEL_INSPTYPEKEY ) ;
			ClearStateValue( m_SEL_ASSIGNGROUP ) ;
			ClearStateValue( m_DUPACTION ) ;
		}

		public Result InitView(int nAPTypeKey, int nInspTypeKey, DuplicateType dupType) {
			SaveStateValue(m_APTYPEKEY, nAPTypeKey);
			SaveStateValue(m_INSPTYPEKEY, nInspTypeKey);
			
			// An empty string, not null, is stored because the tree loaders call ToString on this
			// value. An empty group means no destination group, which enables inspection type
			// nodes and disables every group node.
			SaveStateValue(m_ASSIGNGROUP, "" ) ;
			DuplicateAction = dupType;
			return OpenModalWindow( PageUrl ,350 ,636 , "Get Assigned Inspectors");
		}

		/// <summary>
		/// Same as the other overload but with a destination group; a non-empty group flips the
		/// tree so that only assignment group nodes can be chosen.
		/// </summary>
		public Result InitView(int nAPTypeKey, int nInspTypeKey, string sAssignmentGroup, DuplicateType dupType) {
			SaveStateValue(m_APTYPEKEY, nAPTypeKey);
			SaveStateValue(m_INSPTYPEKEY, nInspTypeKey);
			SaveStateValue(m_ASSIGNGROUP, sAssignmentGroup ) ;
			DuplicateAction = dupType;
			return OpenModalWindow( PageUrl, 350 , 636 , "Get Assigned Inspectors");
		}

		protected override Result InitialLoad() {
			Result res = Result.Success ;
			
			// The root is populated only when the base load succeeded, and its result is combined
			// into res.
			res = base.InitialLoad () ;
			if( res.IsSuccess ) {
				res += ExpandRootNode() ;
			}
			return res ;
		}

		public Result ExpandRootNode() {
			return PopulateAppTypeCategory(m_ROOT_KEY, m_ROOT_ID );
		}

		public Result ExpandSelectedNode() {
			Result res = Result.Success;
			try {
				TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as Welririx.UI.Web.Controls.TreeSelectionState;
				if (tss != null) {
					string sActionNodeId = tss.ActionNodeId;
					// A reset command for the acted-on node is queued ahead of the add commands
					// that the loaders below queue for it.
					Page.AddCommand(new CmdResetNode(m_APPTYPE_TREE_ID, sActionNodeId));
					if (sActionNodeId == m_ROOT_ID) {
						res = ExpandRootNode();
					}
					else if (sActionNodeId.StartsWith("TCAT_")) {
						// Category IDs are TCAT_ followed by the key, so skipping five characters
						// leaves the key; for example, TCAT_12 gives 12.
						int nAppCatKey = Welririx.Core.Converter.CastToInt(sActionNodeId.Substring(5, sActionNodeId.Length - 5));
						res = PopulateAppTypeCategory(nAppCatKey, sActionNodeId);
					}
					else if (sActionNodeId.StartsWith("TYPE_")) {
						// Case type nodes expand into inspection types, and inspection type nodes
						// into assignment groups. AGRP_ nodes match no branch, because they are
						// added already marked as having no more nodes.
						res = PopulateAppType(sActionNodeId);
					}
					else if (sActionNodeId.StartsWith("INSP_"))  {
						res = AddAssignmentGroupNode(sActionNodeId);
					}
				}
			}
			catch(Exception e) {
				// The exception is shown to the user, and res keeps whatever value it had before
				// the throw.
				OpenErrorBox(e);
			}
			return res;
		}

		public Result OnClose() {
			return CloseModalView();
		}

		/// <summary>
		/// Queues a TCAT_ node under sNodeId for each subcategory of nKey, and marks the ones with
		/// nothing beneath them as having no more nodes. If the collection cannot be created, a
		/// message is shown but success is still returned.
		/// </summary>
		private Result AddAppTypeCategoryNodes(int nKey, string sNodeId) {
			Result res = Result.Success;

			try {
				ICaseTypeCategoryCollection colAppCategory;
				colAppCategory = (ICaseTypeCategoryCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCategoryCollection", CurrentUser);
				if (colAppCategory == null) {
					OpenMessageBox("Failed to create CaseTypeCategoryCollection component.");
					return res;
				}

				colAppCategory.ParentCategory = nKey;

				res = colAppCategory.Load();
				if (res.IsSuccess && !res.IsNoDataFound) {
					foreach (ICaseTypeCategory ac in colAppCategory) {
						int nTCKey    = ac.CaseTypeCategoryKey;
						string sTCDesc = ac.CategoryName;

						TreeNodeWeb tncat = new TreeNodeWeb("TCAT_" + nTCKey.ToString(), sTCDesc);
						tncat.IconUrl = m_AppCatImageFile;
						Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, sNodeId, tncat, true));
						if (!CategoryHasChildNodes(nTCKey)) {
							Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, "TCAT_" + nTCKey.ToString()));
						}
					}
				}
			}
			catch (Exception e) {
				OpenErrorBox(e);
			}
			return res ;
	  }

		/// <summary>
		/// A category has children when it has subcategories or, failing that, case types; the case
		/// type query runs only when the first query finds none. A component that cannot be created
		/// counts as finding no children from that source.
		/// </summary>
		private bool CategoryHasChildNodes(int nCatKey) {			
			bool bHasChildren = false;

			Result oResult = Result.Success;

			ICaseTypeCategoryCollection categories = (ICaseTypeCategoryCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCategoryCollection", CurrentUser);
			if (categories != null) {
				categories.ParentCategory = nCatKey;
				oResult = categories.Load();
				if (oResult.IsSuccess && !oResult.IsNoDataFound) {
					bHasChildren = true;
				}
			}

			if (!bHasChildren) {
				ICaseTypeCollection casetypes = (ICaseTypeCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCollection",CurrentUser);
				if (casetypes != null ) {
					casetypes.CaseTypeCategory = nCatKey;
					oResult = casetypes.Load();
					if (oResult.IsSuccess && !oResult.IsNoDataFound) {
						bHasChildren = true;
					}
				}
			}
			return bHasChildren;
		}
		
		/// <summary>
		/// Case types are added only after the subcategories load succeeds, so their add commands
		/// follow the subcategory nodes under the same parent.
		/// </summary>
		private Result PopulateAppTypeCategory(int nCatKey, string sNodeID) {
			Result res = Result.Success ;
			res = AddAppTypeCategoryNodes(nCatKey, sNodeID);
			if (res.IsSuccess) {
				return AddAppTypeNodes(nCatKey, sNodeID);
			}
			return res ;
		}


		/// <summary>
		/// Queues a TYPE_ node for each case type in category nKey, then loads that type's
		/// inspection types to mark the node as having no more nodes when it has none. Because res
		/// is reassigned inside the loop, the value returned is that of the last load run.
		/// </summary>
		private Result AddAppTypeNodes(int nKey, string sNodeId) {
			Result res = Result.Success ;
			try {
				ICaseTypeCollection collection;
				collection = (ICaseTypeCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseTypeCollection", CurrentUser);
				if (collection == null) {
					OpenMessageBox("Failed to create CaseTypeCollection component.");
					return res ;
				}
				collection.CaseTypeCategory = nKey;
				res = collection.Load();
				if (res.IsSuccess && !res.IsNoDataFound) {
					foreach (ICaseType apptype in collection) {
						string caseType = apptype.CaseType;
						int key = apptype.CaseTypeKey;
						TreeNodeWeb tn = new TreeNodeWeb("TYPE_" + key.ToString(), caseType + " - " + apptype.Description);
						tn.IconUrl = m_AppTypeImageFile;
						Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, sNodeId, tn, true));
						//hit the Inspection Type Collection here
						IInspectionTypeCollection colInspType = (IInspectionTypeCollection)NewComponent("Welririx.CDR.CodeEnforcement.InspectionTypeCollection",CurrentUser);

						if (colInspType != null) {
							colInspType.CaseType = key;
							res = colInspType.Load();
							if (res.IsSuccess && res.IsNoDataFound) {
								Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, "TYPE_" + key.ToString()));
							}
						}
					}
				}
			}
			catch (Exception e) {
				OpenErrorBox(e);
			}
			return res ;
	    }



		/// <summary>
		/// Strips the TYPE_ prefix to get the key, so TYPE_7241 gives 7241. Inspection types are
		/// listed only when that case type still loads by key.
		/// </summary>
		private Result PopulateAppType(string sNodeId) {
			Result res = Result.Success;
			try {
				string sAppTypeKey = sNodeId.Substring(5, sNodeId.Length-5);
				int nAppTypeKey = Welririx.Core.Converter.CastToInt(sAppTypeKey);
				ICaseType appType = (ICaseType)NewComponent("Welririx.CDR.CodeEnforcement.CaseType", CurrentUser);
				if (appType != null) {
					appType.CaseTypeKey = nAppTypeKey;
					res = appType.LoadByKey();
					if (res.IsSuccess && !res.IsNoDataFound) {
						res = AddInspectionTypeNode(nAppTypeKey, sNodeId);
					}
				}
			}
			catch (Exception e) {
				OpenErrorBox(e);
			}
			return res ;
	     
		}

		/// <summary>
		/// Queues an INSP_ node under sNodeId for each inspection type of the case type, each
		/// tagged as choosable or not.
		/// </summary>
		private Result AddInspectionTypeNode(int nCaseTypeKey, string sNodeId) {
			Result res = Result.Success;

			try {
				IInspectionTypeCollection col = (IInspectionTypeCollection)NewComponent("Welririx.CDR.CodeEnforcement.InspectionTypeCollection",CurrentUser);
				
				if ( col != null ) {
					// enable/disable Insp Types from state
					bool bHasDestGroup = ( ( GetStateValue(m_ASSIGNGROUP).ToString().Length) > 0 );
					
					col.CaseType = nCaseTypeKey;
					res = col.Load();
					if (res.IsSuccess && !res.IsNoDataFound)  {
						foreach (IInspectionType inspType in col) {
							// craft the nodeID
							int nKey = inspType.CaseInspTypeKey;
							// The ID format is INSP_<inspection type key>_<case type key>, for
							// example INSP_2_7241. The @Y or @N added below is the suffix that
							// OnSelectSourceAssignments checks.
							string nodeID = "INSP_" + nKey.ToString() + "_"	+ nCaseTypeKey.ToString();
							
							string code = inspType.Code;
							string desc = inspType.Description;

							int nCurrInspTypeKey = (int)GetStateValue( m_INSPTYPEKEY );
							// An inspection type can be chosen only when no destination group was
							// given and it is not the destination inspection type. For example,
							// destination 2 with no group enables every type except 2, and any
							// destination group disables all of them.
							bool bEnableThisInspType = ( ( !bHasDestGroup ) && ( nCurrInspTypeKey != nKey ) );
							if( bEnableThisInspType ) {
								nodeID += "@Y";
							}
							else {
								nodeID += "@N";
							}
							
							TreeNodeWeb tninsp = new TreeNodeWeb(nodeID, code + " - " + desc );
							if( bEnableThisInspType ) {
								tninsp.IconUrl = m_InspectionImageGoFile ;
							}
							else {
								tninsp.IconUrl = m_InspectionImageNoGoFile ;
							}

							Page.AddCommand(new CmdAddTreeNode( m_APPTYPE_TREE_ID, sNodeId, tninsp, true ));
						}
					}
				}
			}
			catch (Exception e) {
				OpenErrorBox(e);
			}
			return res ;
	    }

		/// <summary>
		/// Loads every assignment group, with no filter by inspection type, and adds the effective
		/// ones as leaf nodes under the expanded inspection type node.
		/// </summary>
		private Result AddAssignmentGroupNode(string sInspectionTypeNodeId) {
			Result res = Result.Success;
			try {
				ICaseAssignmentGroupCollection col = (ICaseAssignmentGroupCollection)NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentGroupCollection",CurrentUser);
				if ( col != null ) {
					res = col.Load();
					if (res.IsSuccess && !res.IsNoDataFound) {
						//since the list returned could be empty, we should only enable one inspection type
						//so we need to know if we are in batch process.  If we are in batch process, all the items should be enabled
						bool bCanAddNode = ( ( GetStateValue(m_ASSIGNGROUP).ToString().Length) > 0 );
						// MinValue stands for an unset date: an unset effective date counts as
						// already started, and an unset expiry as never ending. A group effective
						// yesterday and expiring tomorrow passes, but one expiring exactly now
						// fails, since expiry must be later than now.
						DateTime minDate = DateTime.MinValue;
						DateTime now = DateTime.Now;

						foreach (ICaseAssignmentGroup assignGrp in col) {
							DateTime eff = assignGrp.EffectiveDate;
							DateTime exp = assignGrp.ExpireDate;

							// Only allow if assign group is still effective
							if( (eff.CompareTo(minDate) == 0 || eff.CompareTo(now) <= 0) && 
								(exp.CompareTo(minDate) == 0 || exp.CompareTo(now) > 0) ) {
								string sAssignGroup = assignGrp.AssignmentGroup;

								// craft the nodeID using Assign Group
								//sInspectionTypeNodeId has the format INSP_InspTypeKey_CaseTypeKey@Y (or @N)
								//however, the CaseTypeKey might not be relevant to the case assignments,
								//which is why we have an AssignmentGroup, but we need it in the sNodeID
								//so we can select the CaseTypeKey that we need if we have to expand the tree.
								int nPos1 = sInspectionTypeNodeId.IndexOf("_") ;
								int nPos2 = sInspectionTypeNodeId.LastIndexOf("_");
								int nInspTypeKey = (int)GetStateValue(m_INSPTYPEKEY);
								string sAssignGrpName = GetStateValue( m_ASSIGNGROUP ).ToString();
								// With INSP_2_7241@Y, the first and last underscores are at 4 and
								// 6, so the key is the one character starting at 5, "2", and the
								// case type key is "7241" once the suffix is split off.
								string sInspTypeKey = sInspectionTypeNodeId.Substring(5, ( nPos2 - nPos1 - 1 ) );
								string sCaseTypeKey = sInspectionTypeNodeId.Substring( nPos2 + 1 ).Split( '@' )[0] ;
								string nodeID = "AGRP_" + sAssignGroup + "_" + sInspTypeKey + "_" + sCaseTypeKey;
								// get the Inspection type key from the Node Id
								bool bEnableThisGroup = ( bCanAddNode && ( ( sInspTypeKey != nInspTypeKey.ToString() ) || ( sAssignGrpName != sAssignGroup ) ) ) ;
								if( bEnableThisGroup ) {
									nodeID += "@Y";
								}
								else {
									nodeID += "@N";
								}

								TreeNodeWeb tnInsp = new TreeNodeWeb(nodeID, sAssignGroup );
								if( bEnableThisGroup ) {
									tnInsp.IconUrl = m_AssignmentGroupImageGoFile ;
								}
								else {
									tnInsp.IconUrl = m_AssignmentGroupImageNoGoFile ;
								}
								Page.AddCommand(new CmdAddTreeNode( m_APPTYPE_TREE_ID, sInspectionTypeNodeId, tnInsp, true ));
								// Group nodes are leaves, which is why ExpandSelectedNode has no
								// AGRP_ branch.
								Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, nodeID));
							}
						}
					}
				}
			}
			catch (Exception e) {
				OpenErrorBox(e);
			}
			return res ;
	    }


		/// <summary>
		/// Returns the first control value key, in enumeration order, that ends with sName, or an
		/// empty string when none matches.
		/// </summary>
		private string GetControlName( string sName ) {
			string sControl = "" ;

			IDictionaryEnumerator enumControls = VContext.ControlValues.GetEnumerator();
			if( enumControls != null ) {
				while( enumControls.MoveNext() ) {
					if( enumControls.Key.ToString().EndsWith( sName ) ) {
						sControl = enumControls.Key.ToString();
						break;
					}
				}
			}
			return sControl;
		}

		/// <summary>
		/// Copies assignments from the selected source into the destination held in state; only a
		/// selected node with the Y suffix does anything.
		/// </summary>
		public Result OnSelectSourceAssignments() {
			Result res = Result.Success ;
			Welririx.UI.Web.Controls.TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as Welririx.UI.Web.Controls.TreeSelectionState;
			if (tss != null) {
				string nodeId = tss.ActionNodeId;
				if (nodeId != null && nodeId.Length > 0) {
					// make sure the Tree Node ID indicates an INSPECTION TYPE or INSPECTION GROUP Node
					if( ( nodeId.StartsWith( "AGRP_" ) || nodeId.StartsWith( "INSP_" ) ) ) {
						// get select node suffix identifier
						// ...@Y
						// ...@N
						string sNodeIdSuffix = nodeId.Substring( nodeId.Length -1,1 );
						// check Indicator suffix
						if( sNodeIdSuffix == "Y" ) {
							ICaseAssignment newCaAssign = (ICaseAssignment)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignment", null, CurrentUser);
							ICaseAssignmentCollection colSrcCaAssigns = (ICaseAssignmentCollection)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentCollection", null, CurrentUser);
							ICaseAssignmentGroup assignGrp = (ICaseAssignmentGroup)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseAssignmentGroup", null, CurrentUser);
							// All three components are required; if any one is missing, the copy
							// error is returned and the window stays open.
							if( colSrcCaAssigns != null && assignGrp != null && newCaAssign != null ) {
								int nDestInspTypeKey = (int)GetStateValue( m_INSPTYPEKEY );

								// get src insp type key from view state
								int nSrcInspTypeKey = 0 ;
								// get dest assign group from view state
								string sDestAssignGroupName = GetStateValue( m_ASSIGNGROUP ).ToString();
								string sSrcAssignGroupName = "";
								// The source comes from SaveNodeInfo, which must have run first;
								// otherwise it defaults to inspection type 0 and no group.
								if( GetStateValue( m_SEL_INSPTYPEKEY ) != null ) {
									nSrcInspTypeKey = (int)GetStateValue( m_SEL_INSPTYPEKEY );
								}
								if( GetStateValue( m_SEL_ASSIGNGROUP ) != null ) {
									sSrcAssignGroupName = GetStateValue( m_SEL_ASSIGNGROUP ).ToString();                      
								}
								// REPLACE first deletes the destination's existing assignments,
								// filtered by the destination inspection type and, if a group is
								// set, that group's key. The loop stops at the first failed
								// delete, and the copy below is then skipped.
								if( DuplicateAction == DuplicateType.REPLACE ) {
									colSrcCaAssigns.InspectionType = nDestInspTypeKey;
									if( sDestAssignGroupName.Length > 0 ) {
										assignGrp.AssignmentGroup = sDestAssignGroupName;
										res = assignGrp.LoadByID();
										if( res.IsSuccess ) {
											colSrcCaAssigns.AssignmentGroup = assignGrp.AssignmentGroupKey;
										}
									}
									//load the Col
									if( res.IsSuccess ) {
										res = colSrcCaAssigns.Load();
									}
									
									//since there were existing inspectors for this insp & AG, delete them
									if( res.IsSuccess ) {
										foreach( ICaseAssignment srcCaAssign in colSrcCaAssigns ) {
											res = srcCaAssign.DeleteCaseAssignment();
											if( !res.IsSuccess ) {
												// stop trying to delete from collection
												break;
											}
										}
									}
								}
								if( res.IsSuccess ) {
									res = Result.Success ;
									//clear the Col
									// spin back through and add the assignments
									bool bAreaAssigned = false;
									
									// The same collection is reused for the source, so the
									// destination filters are cleared before the source ones are
									// set.
									colSrcCaAssigns.ClearAll();
									
									colSrcCaAssigns.InspectionType = nSrcInspTypeKey;
									if( sSrcAssignGroupName.Length > 0 ) {
										
										assignGrp.ClearAll();
										
										assignGrp.AssignmentGroup = sSrcAssignGroupName;
										res = assignGrp.LoadByID();
										if( res.IsSuccess ) {
											colSrcCaAssigns.AssignmentGroup = assignGrp.AssignmentGroupKey;
										}
									}
									//load the Col
									if( res.IsSuccess ) {
										res = colSrcCaAssigns.Load();
									}
									
									if( res.IsSuccess ) {
										Result resCopy = Result.Success ;
										// transfer data from select col to new collection being added to destination
										foreach( ICaseAssignment srcCaAssign in colSrcCaAssigns ) {
											// One object is reused for every copy, so it is
											// cleared at the start of each pass.
											newCaAssign.ClearAll();
											string sCurrAG = "" ;
											bAreaAssigned = false;
											// When a source group was picked, every copy goes into
											// the destination group; otherwise each copy keeps the
											// group of its source assignment.
											if( sSrcAssignGroupName.Length > 0 ) {
												sCurrAG = sDestAssignGroupName;
											}
											else {
												sCurrAG = srcCaAssign.AssignmentGroup.AssignmentGroup;
											}
											//flag to detect an assignment issue
											
											res = newCaAssign.CheckAssignmentArea(nDestInspTypeKey, 0, sCurrAG, srcCaAssign.AssignmentArea, ref bAreaAssigned );
											
											// An area that CheckAssignmentArea reports as already
											// assigned is skipped without failing the copy, while
											// a failed check becomes the generic copy error.
											if( res.IsSuccess && !bAreaAssigned) {
												// Each copy takes the destination case type and
												// inspection type from state, and the inspector and
												// area from its source assignment.
												int nAppTypeKey = (int)GetStateValue( m_APTYPEKEY );
												newCaAssign.CaseType.CaseTypeKey = nAppTypeKey;
												newCaAssign.InspectionType.CaseInspTypeKey = nDestInspTypeKey;
												newCaAssign.AssignmentGroup.AssignmentGroup = sCurrAG;
												newCaAssign.AssignmentGroup.LoadByKey();
												newCaAssign.Inspector = srcCaAssign.Inspector;
												newCaAssign.AssignmentArea = srcCaAssign.AssignmentArea;
												res = newCaAssign.AddCaseAssignment();
											}
											else if( bAreaAssigned ) {
												// error - found something unassignable
												// continue processing
											}
											else if (!res.IsSuccess) {
												res = new Result(
													3941997,
													ResultSeverity.MISC_ERROR_NO_REC,
													"Error copying assignments"
												);
											}
											// keep the first failure: the copies after it must not hide it
											resCopy += res ;
										}
										res = resCopy ;
									}
									else if (newCaAssign == null)  {
										res = new Result(
														3941997,
														ResultSeverity.MISC_ERROR_NO_REC,
														"Error copying assignments"
													);
									}
								}
							}
							else {
								res = new Result(
												3941997,
												ResultSeverity.MISC_ERROR_NO_REC ,
												"Error copying assignments"
											);
							}
							// The window closes only when the whole copy succeeded, so a failure
							// leaves it open.
							if( res.IsSuccess ) {
								// close the applet
								res += OnClose() ;
							}
						}
					}
				}
			}
	      return res;
		}

		public Result SaveNodeInfo() 
		{
			Result res = Result.Success ;
			Welririx.UI.Web.Controls.TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as Welririx.UI.Web.Controls.TreeSelectionState;
			if (tss != null) {
				string nodeId = tss.ActionNodeId;
				if (nodeId != null && nodeId != "") {
					// make sure the Tree Node ID indicates an INSPECTION TYPE or INSPECTION GROUP Node
					if( ( nodeId.StartsWith( "AGRP_" ) || nodeId.StartsWith( "INSP_" ) ) ) {
						// parse the INSP Node ID into the INSPTYPEKEY and the AssignmentGroup
						// INSP_2_7241, where 2 is the INSPTYPEKEY and 7241 is the APTYPEKEY
						int nPos1 = nodeId.Substring( 5 ).IndexOf("_") + 5;
						// For AGRP_G1_2_7241@Y, the first underscore after the prefix is at 7 and
						// the last at 9, which gives group G1 and inspection type 2; for
						// INSP_2_7241@Y both positions are 6.
						int nPos2 = nodeId.LastIndexOf("_");
						// Get the node ID suffix as the "AppTypeKey"
						int nCaseTypeKey = Converter.CastToInt( nodeId.Substring( nPos2 + 1 ) ) ;
						int nInspTypeKey = 0;
						string sAssignGrp = "";
						// Check for differences between AssignGRP and INSP Nodes here
						if( nodeId.StartsWith("AGRP_" ) ) { //Could be the default
							nInspTypeKey = Converter.CastToInt( nodeId.Substring( nPos1 + 1, ( nPos2 - nPos1 - 1 ) ) );
							// substring starts after 5 digits "AGRP_"
							sAssignGrp = nodeId.Substring(5,( nPos1 - 5 ) );
						}
						else {
							// INSP_ nodes carry no group, so an empty group is stored, and
							// OnSelectSourceAssignments then loads the source without a group
							// filter.
							nInspTypeKey = Converter.CastToInt( nodeId.Substring( 5, ( nPos1 - 5 ) ) );
						}
						SaveStateValue( m_SEL_INSPTYPEKEY, nInspTypeKey );
						SaveStateValue( m_SEL_ASSIGNGROUP, sAssignGrp );
					}
				}
			}
			return res ;
		}

	}
}
