/*
 * Drives the reassignment screen: searching assignments by several criteria, the inspection type
 * lookup, changing the inspector or area of checked grid rows, and removing them. The constructor
 * opens the applet and runs a search with no criteria, so each test starts with all three seed
 * rows listed. Its final Shown() call also leaves each test with only its own output.
 */
using Xunit;

namespace Welririx.CDR.CodeEnforcement.Tests
{
	public class ReassignmentTests : SessionTest
	{
		/// <summary>
		/// Written each time the search grid is rendered, whether after a search or after a change
		/// to checked rows.
		/// </summary>
		private const string m_HEADER = "grid gdSearch: Assignment Key | Type Key | Inspection Type | Assignment Group | Inspector | Assignment Area";

		public ReassignmentTests()
		{
			Session.Open("Welririx.CDR.CodeEnforcement.ReassignmentApplet");
			Session.Click("mcSearch");
			Shown();
		}

		[Fact]
		public void SearchKeepsTheAssignmentsMatchingEveryCriterion()
		{
			// Both criteria must hold, so only row 2 is kept.
			Session.Set("EditBox5", "hsg");
			Session.Set("EditBox4", "s");
			Session.Click("mcSearch");
			Assert.Equal(new[] { m_HEADER, "2: 2 | 100 | INIT | Default | E200 | South" }, Shown());
			// Null clears EditBox4; only row 3 matches all four criteria set next, though Dis and
			// E3 are partial values.
			Session.Set("EditBox4", null);
			Session.Set("EditBox3", "Dis");
			Session.Set("ebInspType", "REIN");
			Session.Set("EditBox1", "E3");
			Session.Click("mcSearch");
			Assert.Equal(new[] { m_HEADER, "3: 3 | 101 | REIN | District | E300 | East" }, Shown());
		}

		[Fact]
		public void InspectionTypeLookupPutsTheChosenCodeIntoTheField()
		{
			Session.Lookup("ebInspType");
			// Opening the popup runs a search that finds nothing; searching on site then lists
			// SITE.
			Session.Set("Editbox2", "site");
			Session.Click("Search");
			Assert.Equal(new[] { "modal AssignmentInspectionCaseTypePopup.ascx \"Search\"", "grid gdSearch: Code | Description", "(no rows)",
				"grid gdSearch: Code | Description", "SITE: SITE | Site Visit" }, Shown());
			Session.Check("gdSearch", "SITE");
			Session.Click("Select");
			Assert.Equal(new[] { "close AssignmentInspectionCaseTypePopup.ascx", "value ebInspType \"SITE\"" }, Shown());
		}

		[Fact]
		public void ReassignInspectorUpdatesTheCheckedRows()
		{
			Session.Click("mcReassignInspector");
			// With no rows checked, the screen shows a message and opens no popup.
			Assert.Equal(new[] { "message \"Select a row from the grid.\"" }, Shown());
			Session.Check("gdSearch", "1", "3");
			Session.Click("mcReassignInspector");
			// A save with no inspector entered closes the popup and writes no refreshed grid.
			Session.Click("mcSave");
			Assert.Equal(new[] { "modal ReassignInspector.aspx \"Reassign Inspector\"", "close ReassignInspector.aspx" }, Shown());
			// Rows 1 and 3 stay checked, so this save sets both to E200; GetRange skips the
			// reopened popup line.
			Session.Click("mcReassignInspector");
			Session.Set("ebInspector", "E200");
			Session.Click("mcSave");
			Assert.Equal(new[] { "close ReassignInspector.aspx", m_HEADER, "1: 1 | 100 | INIT | Default | E200 | North",
				"2: 2 | 100 | INIT | Default | E200 | South", "3: 3 | 101 | REIN | District | E200 | East" }, Shown().GetRange(1, 5));
		}

		[Fact]
		public void ReassignAreaRefusesTwoRowsOfAGroupAndAnAreaInUse()
		{
			Session.Check("gdSearch", "1", "2");
			Session.Click("mcReassignArea");
			// Rows 1 and 2 share INIT and Default, so they cannot take one area.
			Assert.Equal(new[] { "message \"Assignment area could not assign to more than one record within the same group\"" }, Shown());
			Session.Check("gdSearch", "1", "3");
			Session.Click("mcReassignArea");
			Session.Set("ebAssignmentArea", "South");
			// Row 2 holds South, so the save is refused and the popup stays open.
			Session.Click("mcSave");
			Assert.Equal(new[] { "modal ReassignAssignmentArea.aspx \"Reassign Assignment Area\"", "message \"The assignment area has been assigned to another record.\"" }, Shown());
			Session.Set("ebAssignmentArea", "Hills");
			Session.Click("mcSave");
			// Hills is free, so rows 1 and 3, which are in different types and groups, both take
			// it.
			Assert.Equal(new[] { "close ReassignAssignmentArea.aspx", m_HEADER, "1: 1 | 100 | INIT | Default | E100 | Hills",
				"2: 2 | 100 | INIT | Default | E200 | South", "3: 3 | 101 | REIN | District | E300 | Hills" }, Shown());
		}

		[Fact]
		public void RemoveDeletesTheCheckedRows()
		{
			Session.Check("gdSearch", "1", "3");
			Session.Click("mcRemove");
			Assert.Equal(new[] { m_HEADER, "2: 2 | 100 | INIT | Default | E200 | South" }, Shown());
			// No checks remain after removal, so a second click reports that no row is selected.
			Session.Click("mcRemove");
			Assert.Equal(new[] { "message \"Select a row from the grid.\"" }, Shown());
		}
	}
}
