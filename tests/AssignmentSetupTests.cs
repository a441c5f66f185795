/*
 * Drives the assignment setup screen through a scripted web session and checks the lines it
 * writes. It covers the case type tree, a group's assignment grid, adding, updating and deleting
 * rows with their validation, the inspector lookup, copying assignments from another inspection
 * type, and closing. The constructor logs in as admin and opens the applet before each test, and
 * every test starts from the SessionTest seed rows, so expected keys follow from those rows.
 * Shown() returns only the lines written since its previous call, so a bare Shown() call discards
 * output that the test does not check.
 */
using Welririx.Core.Data;
using Xunit;

namespace Welririx.CDR.CodeEnforcement.Tests
{
	public class AssignmentSetupTests : SessionTest
	{
		/// <summary>
		/// Full id of the assignment grid as it appears in output lines; actions address the same
		/// grid by the shorter gdAssignmentList.
		/// </summary>
		private const string m_GRID = "uccTypes_gdAssignmentList";

		public AssignmentSetupTests()
		{
			// BrowseWithoutAccessCodesHasNoGetAssignmentsMenu logs in with only the first of these
			// two numbers, and its tree then carries no menu entries.
			Session.Login("admin", 3076, 3077);
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentSetupApplet");
		}

		// Opens the grid of inspection type INIT and group Default.
		private void ViewDefaultGroup()
		{
			// Tree node ids read AGRP_group_inspection type key_case type key, so this is group
			// Default of type 100 under case type 10, holding seed rows 1 and 2.
			Session.Select("trCaseTypeTree", "AGRP_Default_100_10");
			// Drains the tree and grid output so callers assert only on what their own actions
			// write.
			Shown();
		}

		[Fact]
		public void BrowseListsCategoriesCaseTypesInspectionTypesAndGroupsInEffect()
		{
			// Before any expansion only the root Case Types folder is listed.
			Assert.Equal(new[] { "page AssignmentSetupTree.aspx \"Process Manager\"", "node trCaseTypeTree - treeNodeAppTypes \"Case Types\" folder" }, Shown());
			Session.Expand("trCaseTypeTree", "treeNodeAppTypes");
			// Empty has no children, so a nomore line follows it at once; Signs, whose parent is
			// Zoning, appears only under Zoning.
			Assert.Equal(new[] { "reset trCaseTypeTree treeNodeAppTypes", "node trCaseTypeTree treeNodeAppTypes TCAT_5 \"Empty\" folder", "nomore trCaseTypeTree TCAT_5",
				"node trCaseTypeTree treeNodeAppTypes TCAT_2 \"Housing\" folder", "node trCaseTypeTree treeNodeAppTypes TCAT_3 \"Zoning\" folder" }, Shown());
			Session.Expand("trCaseTypeTree", "TCAT_3");
			Assert.Equal(new[] { "reset trCaseTypeTree TCAT_3", "node trCaseTypeTree TCAT_3 TCAT_4 \"Signs\" folder", "node trCaseTypeTree TCAT_3 TYPE_11 \"ZON - Zoning Violation\" page" }, Shown());
			Session.Expand("trCaseTypeTree", "TCAT_4");
			Assert.Contains("nomore trCaseTypeTree TYPE_12", Shown());
			Session.Expand("trCaseTypeTree", "TYPE_10");
			Assert.Contains("node trCaseTypeTree TYPE_10 REVW_101_10 \"REIN - Reinspection\" page menu \"Get Assignments\"", Shown());
			Session.Expand("trCaseTypeTree", "REVW_100_10");
			// Retired and Future are left out because their seeded start and end values place them
			// outside the period in effect.
			Assert.Equal(new[] { "reset trCaseTypeTree REVW_100_10",
				"node trCaseTypeTree REVW_100_10 AGRP_Default_100_10 \"Default\" page menu \"Get Assignments\"", "nomore trCaseTypeTree AGRP_Default_100_10",
				"node trCaseTypeTree REVW_100_10 AGRP_District_100_10 \"District\" page menu \"Get Assignments\"", "nomore trCaseTypeTree AGRP_District_100_10" }, Shown());
		}

		[Fact]
		public void BrowseWithoutAccessCodesHasNoGetAssignmentsMenu()
		{
			// Unlike the constructor's admin login, this one passes only the first number.
			Session.Login("clerk", 3076);
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentSetupApplet");
			Session.Expand("trCaseTypeTree", "TYPE_10");
			Session.Expand("trCaseTypeTree", "REVW_100_10");
			Assert.DoesNotContain(Shown(), line => line.Contains("menu"));
		}

		[Fact]
		public void ViewShowsTheGroupsAssignmentsOrTheBlankView()
		{
			Shown();
			// Selecting a group node swaps in the grid, while selecting the inspection type node
			// above it swaps in the blank view.
			Session.Select("trCaseTypeTree", "AGRP_Default_100_10");
			Assert.Equal(new[] { "swap uccTypes AssignmentSetupGrid.ascx", "grid " + m_GRID + ": Assignment Key | Assignment Group | Inspector | Assignment Area",
				"1: 1 | Default | E100 | North", "2: 2 | Default | E200 | South" }, Shown());
			Session.Select("trCaseTypeTree", "REVW_100_10");
			Assert.Equal(new[] { "swap uccTypes InspectionAssignmentBlank.ascx" }, Shown());
		}

		[Fact]
		public void AddSavesAndShowsTheAssignment()
		{
			ViewDefaultGroup();
			// Seed assignments use keys 1 to 3, so the new row gets key 4 and takes the group of
			// the grid it is added to.
			Session.Add("gdAssignmentList", "gcInspector=E300", "gcAssignmentArea=West");
			Assert.Contains("4: 4 | Default | E300 | West", Shown());
		}

		[Fact]
		public void AddRefusesAnAssignedAreaAndAnInvalidInspector()
		{
			ViewDefaultGroup();
			// Seed row 1 already holds North in the same inspection type and group, so the new row
			// is refused on the inspector cell.
			Session.Add("gdAssignmentList", "gcInspector=E300", "gcAssignmentArea=North");
			Assert.Equal(new[] { "invalid " + m_GRID + "!gcInspector \"This assignment area has been assigned to another inspector.\"" }, Shown());
			// E999 is not in Employee, while E900 is there with 0 in its last column and is absent
			// from the inspector lookup; both are refused alike.
			Session.Add("gdAssignmentList", "gcInspector=E999", "gcAssignmentArea=West");
			Session.Add("gdAssignmentList", "gcInspector=E900", "gcAssignmentArea=West");
			Assert.Equal(new[] { "invalid " + m_GRID + "!gcInspector \"Invalid Inspector ID\"", "invalid " + m_GRID + "!gcInspector \"Invalid Inspector ID\"" }, Shown());
			// a group renamed in the Assignment Groups screen after the tree showed it
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentGroupApplet");
			// Seed groups use keys 1 to 4, so Weekend gets key 5, the key that the update below
			// addresses.
			Session.Add("gdAssignmentGroup", "gcGroup=Weekend");
			Session.Close();
			Session.Expand("trCaseTypeTree", "REVW_100_10");
			Session.Select("trCaseTypeTree", "AGRP_Weekend_100_10");
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentGroupApplet");
			Session.Update("gdAssignmentGroup", "5", "gcGroup=Holiday");
			Session.Close();
			Shown();
			// The grid still names Weekend, so the save fails with an error result instead of a
			// cell message.
			Session.Add("gdAssignmentList", "gcInspector=E300", "gcAssignmentArea=West");
			Assert.Equal(new[] { "result Error 100 \"No assignment group Weekend\"" }, Shown());
		}

		[Fact]
		public void UpdateCountsOnlyOtherRowsForTheArea()
		{
			ViewDefaultGroup();
			// Row 2 keeps South, and its own area does not count against it.
			Session.Update("gdAssignmentList", "2", "gcInspector=E300");
			Assert.Contains("2: 2 | Default | E300 | South", Shown());
			// Row 1 is another row of the same type and group and already holds North.
			Session.Update("gdAssignmentList", "2", "gcAssignmentArea=North");
			Assert.Equal(new[] { "invalid " + m_GRID + "!gcInspector \"This assignment area has been assigned to another inspector.\"" }, Shown());
		}

		[Fact]
		public void DeleteRemovesTheAssignment()
		{
			ViewDefaultGroup();
			Session.Delete("gdAssignmentList", "1");
			Assert.Equal(new[] { "grid " + m_GRID + ": Assignment Key | Assignment Group | Inspector | Assignment Area", "2: 2 | Default | E200 | South" }, Shown());
		}

		[Fact]
		public void InspectorLookupListsInspectorsAndFillsTheCell()
		{
			ViewDefaultGroup();
			// The lookup lists E100 to E300 but not E900.
			Session.Lookup("gdAssignmentList!gcInspector");
			Assert.Equal(new[] { "modal InspectorPopup.aspx \"Inspectors\"", "grid gdInspectors: Employee ID | Name",
				"E100: E100 | Ann Adams", "E200: E200 | Bob Brown", "E300: E300 | Cy Clark" }, Shown());
			Session.Check("gdInspectors", "E300");
			Session.Click("mcSelect");
			Assert.Equal(new[] { "close InspectorPopup.aspx", "value " + m_GRID + "!gcInspector \"E300\"" }, Shown());
		}

		[Fact]
		public void GetAssignmentsCopiesAnotherInspectionTypesAssignments()
		{
			Session.Expand("trCaseTypeTree", "TYPE_11");
			// REVW_102_11 has no assignments, so Get Assignments opens the source picker directly
			// instead of the Assignments Exist prompt.
			Session.Menu("trCaseTypeTree", "REVW_102_11", "Get Assignments");
			Assert.Contains("modal GetAssignedInspectors.aspx \"Get Assigned Inspectors\"", Shown());
			Session.Expand("trApplicationTypeTree", "TYPE_10");
			Assert.Contains("node trApplicationTypeTree TYPE_10 INSP_100_10@Y \"INIT - Initial Inspection\" page", Shown());
			// The @Y or @N suffix is part of the picker's node id;
			// GetAssignmentsOkOnANodeMarkedNCopiesNothing shows that OK on an @N node leaves the
			// picker open.
			Session.Select("trApplicationTypeTree", "INSP_100_10@Y");
			Session.Click("mcOK");
			Assert.Equal(new[] { "close GetAssignedInspectors.aspx", "swap uccTypes InspectionAssignmentBlank.ascx" }, Shown());
			Session.Select("trCaseTypeTree", "AGRP_Default_102_11");
			// The first two lines are the swap and the grid header; rows 1 and 2 arrive as keys 4
			// and 5 with their inspectors and areas.
			Assert.Equal(new[] { "4: 4 | Default | E100 | North", "5: 5 | Default | E200 | South" }, Shown().GetRange(2, 2));
			// a copy that fails is reported, though a later one is copied
			Database.Execute("UPDATE CaseAssignment SET AssignmentGroupKey = 9 WHERE AssignmentKey = 1");
			Session.Expand("trCaseTypeTree", "TYPE_10");
			Session.Menu("trCaseTypeTree", "REVW_101_10", "Get Assignments");
			// Seed row 3 already sits under REVW_101_10, so the Assignments Exist prompt appears
			// and mcAdd keeps the existing rows.
			Session.Click("mcAdd");
			Session.Expand("trApplicationTypeTree", "TYPE_10");
			Session.Select("trApplicationTypeTree", "INSP_100_10@Y");
			Shown();
			Session.Click("mcOK");
			// The group name is empty because row 1 now points at a group key that has no group.
			Assert.Equal(new[] { "result Error 100 \"No assignment group \"" }, Shown());
			Session.Close();
			Session.Select("trCaseTypeTree", "AGRP_Default_101_10");
			// The first copy used keys 4 and 5, so row 2's copy becomes key 6.
			Assert.Contains("6: 6 | Default | E200 | South", Shown());
		}

		[Fact]
		public void GetAssignmentsReplaceDeletesTheDestinationsAssignmentsFirst()
		{
			Session.Expand("trCaseTypeTree", "REVW_100_10");
			ViewDefaultGroup();
			Session.Menu("trCaseTypeTree", "AGRP_Default_100_10", "Get Assignments");
			// The destination already holds rows 1 and 2, so the prompt appears; button1 takes the
			// replace path that the test name describes.
			Assert.Contains("modal HasInspectionAssignments.aspx \"Assignments Exist\"", Shown());
			Session.Click("button1");
			Session.Expand("trApplicationTypeTree", "INSP_101_10@N");
			Assert.Contains("node trApplicationTypeTree INSP_101_10@N AGRP_District_101_10@Y \"District\" page", Shown());
			// This source holds only seed row 3, E300 in East.
			Session.Select("trApplicationTypeTree", "AGRP_District_101_10@Y");
			Session.Click("mcOK");
			// Rows 1 and 2 are gone, and the copy lands as key 4 under the destination's group
			// Default, not District.
			Assert.Equal(new[] { "grid " + m_GRID + ": Assignment Key | Assignment Group | Inspector | Assignment Area", "4: 4 | Default | E300 | East" }, Shown().GetRange(2, 2));
			Session.Select("trCaseTypeTree", "AGRP_District_100_10");
			Assert.Contains("(no rows)", Shown());
		}

		[Fact]
		public void GetAssignmentsAddSkipsAreasAlreadyAssignedAndCancelAddsNothing()
		{
			Session.Expand("trCaseTypeTree", "REVW_101_10");
			Session.Select("trCaseTypeTree", "AGRP_Default_101_10");
			// This becomes key 4 and holds North in Default of type 101 before any copy.
			Session.Add("gdAssignmentList", "gcInspector=E300", "gcAssignmentArea=North");
			Session.Menu("trCaseTypeTree", "AGRP_Default_101_10", "Get Assignments");
			// Cancelling at the prompt, and cancelling the picker after mcAdd, both create
			// nothing, which the later keys 4 and 5 confirm.
			Session.Click("mcCancel");
			Session.Menu("trCaseTypeTree", "AGRP_Default_101_10", "Get Assignments");
			Session.Click("mcAdd");
			Session.Click("mcCancel");
			Session.Menu("trCaseTypeTree", "AGRP_Default_101_10", "Get Assignments");
			Session.Click("mcAdd");
			Shown();
			// The source holds North and South; North is already taken in the destination, so only
			// South is copied, as key 5.
			Session.Select("trApplicationTypeTree", "AGRP_Default_100_10@Y");
			Session.Click("mcOK");
			Assert.Equal(new[] { "4: 4 | Default | E300 | North", "5: 5 | Default | E200 | South" }, Shown().GetRange(3, 2));
		}

		[Fact]
		public void GetAssignmentsOkOnANodeMarkedNCopiesNothing()
		{
			Session.Expand("trCaseTypeTree", "TYPE_11");
			Session.Menu("trCaseTypeTree", "REVW_102_11", "Get Assignments");
			Session.Select("trApplicationTypeTree", "INSP_102_11@N");
			Session.Click("mcOK");
			Assert.DoesNotContain("close GetAssignedInspectors.aspx", Shown());
		}

		[Fact]
		public void CloseAndValidateCloseTheScreen()
		{
			Shown();
			// mcCreateFeeType and mcCreateFeeGroup each close the screen.
			Session.Click("mcCreateFeeType");
			Assert.Equal(new[] { "close AssignmentSetupTree.aspx" }, Shown());
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentSetupApplet");
			Session.Click("mcCreateFeeGroup");
			// Reopening writes the page and root node lines first, so the close line is the third.
			Assert.Equal("close AssignmentSetupTree.aspx", Shown()[2]);
		}
	}
}
