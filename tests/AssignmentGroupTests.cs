/*
 * Drives the assignment group screen through the test session and compares the lines it prints
 * with the expected ones. xUnit builds a new instance for each test, so the constructor opens the
 * applet before every test. As ListShowsTheGroups shows, the first Shown() returns the opening
 * page and grid lines. The other tests call Shown() once before acting, so their later assertions
 * cover only the lines of their own steps.
 */
using Xunit;

namespace Welririx.CDR.CodeEnforcement.Tests
{
	public class AssignmentGroupTests : SessionTest
	{
		/// <summary>
		/// In the Add and Update tests, a saving post's output starts with this line, so Shown()[n]
		/// is the line of row n.
		/// </summary>
		private const string m_HEADER = "grid gdAssignmentGroup: Key | Assignment Group | Object Model | Properties | Effective Date | Expire Date";

		public AssignmentGroupTests()
		{
			Session.Open("Welririx.CDR.CodeEnforcement.AssignmentGroupApplet");
		}

		[Fact]
		public void ListShowsTheGroups()
		{
			Assert.Equal(new[] { "page AssignmentGroup.aspx \"Assignment Groups\"", m_HEADER,
				"1: 1 | Default | Welririx.CDR.CodeEnforcement.Case |  |  | ", "2: 2 | District |  |  | 2020-01-01 | ",
				"3: 3 | Retired |  |  | 2010-01-01 | 2015-01-01", "4: 4 | Future |  |  | 2099-01-01 | " }, Shown());
		}

		[Fact]
		public void AddSavesANewNameAndRefusesAnExistingOne()
		{
			Shown();
			// WebSession.Add starts the row with an empty key and empty cells and sets only the
			// two named cells, so group 5 lists empty object model and properties.
			Session.Add("gdAssignmentGroup", "gcGroup=Weekend", "gcEffectiveDate=2024-05-01");
			Assert.Equal("5: 5 | Weekend |  |  | 2024-05-01 | ", Shown()[5]);
			Session.Add("gdAssignmentGroup", "gcGroup=District");
			// The "/" makes Rows split the words into two rows, Holiday and Default, sent in one
			// post. That post adds only the second invalid line, the one for Default.
			Session.Add("gdAssignmentGroup", "gcGroup=Holiday", "/", "gcGroup=Default");
			Assert.Equal(new[] { "invalid gdAssignmentGroup!gcGroup \"The assignment group name already exists.\"",
				"invalid gdAssignmentGroup!gcGroup \"The assignment group name already exists.\"" }, Shown());
		}

		[Fact]
		public void UpdateSavesAndRefusesAnExistingNameOrAGroupInUse()
		{
			Shown();
			// WebSession.Update copies every cell of the shown row 3 before setting the two named
			// ones, so both dates stay as they were.
			Session.Update("gdAssignmentGroup", "3", "gcGroup=Old", "gcProperties=Address.City");
			Assert.Equal("3: 3 | Old |  | Address.City | 2010-01-01 | 2015-01-01", Shown()[3]);
			Session.Update("gdAssignmentGroup", "3", "gcGroup=Future");
			Session.Update("gdAssignmentGroup", "1", "gcExpireDate=2030-01-01");
			// With the key put first, the words split into the rows [3, gcGroup=Older] and [1,
			// gcExpireDate=2030-01-01]. This one post gives a single invalid line: the in-use
			// message.
			Session.Update("gdAssignmentGroup", "3", "gcGroup=Older", "/", "1", "gcExpireDate=2030-01-01");
			Assert.Equal(new[] { "invalid gdAssignmentGroup!gcGroup \"The assignment group name already exists.\"",
				"invalid gdAssignmentGroup!gcGroup \"The assignment group has been used in the assignment record.\"",
				"invalid gdAssignmentGroup!gcGroup \"The assignment group has been used in the assignment record.\"" }, Shown());
		}

		[Fact]
		public void DeleteRemovesAnUnusedGroupAndKeepsOneInUse()
		{
			Shown();
			Session.Delete("gdAssignmentGroup", "1");
			Assert.Equal("message \"The assignment group has been used in the assignment record.\"", Shown()[5]);
			// Both keys go in one post, and the same message comes back.
			Session.Delete("gdAssignmentGroup", "4", "1");
			Assert.Equal("message \"The assignment group has been used in the assignment record.\"", Shown()[5]);
			Session.Delete("gdAssignmentGroup", "4");
			Assert.Equal(new[] { m_HEADER, "1: 1 | Default | Welririx.CDR.CodeEnforcement.Case |  |  | ", "2: 2 | District |  |  | 2020-01-01 | ",
				"3: 3 | Retired |  |  | 2010-01-01 | 2015-01-01" }, Shown());
		}

		[Fact]
		public void PropertyLookupPutsAPrimitivePropertysPathIntoTheCell()
		{
			Shown();
			// Lookup splits at '!' and finds the gcProperties column of the grid. It then fires
			// that column's LookupEvent with gdAssignmentGroup!gcProperties as the SourceID.
			Session.Lookup("gdAssignmentGroup!gcProperties");
			Assert.Equal(new[] { "modal PropertyTree.aspx \"Object Property Tree\"", "node idPropertyTree - Root \"Welririx.CDR.CodeEnforcement.Case\" page" }, Shown());
			Session.Expand("idPropertyTree", "Root");
			Assert.Equal(new[] { "node idPropertyTree Root System.String-_-CaseNumber \"CaseNumber\" typestring",
				"node idPropertyTree Root Welririx.CDR.CodeEnforcement.ICaseType-_-CaseType \"CaseType\" page",
				"node idPropertyTree Root Welririx.Property.Address-_-Address \"Address\" page" }, Shown());
			Session.Expand("idPropertyTree", "Welririx.Property.Address-_-Address");
			Assert.Contains("node idPropertyTree Welririx.Property.Address-_-Address System.String-_-Address.City \"City\" typestring", Shown());
			// Choosing a string property closes the tree window, and the value line names the same
			// GRID!COLUMN source that Lookup built.
			Session.Select("idPropertyTree", "System.String-_-Address.City");
			Assert.Equal(new[] { "close PropertyTree.aspx", "value gdAssignmentGroup!gcProperties \"Address.City\"" }, Shown());
		}

		[Fact]
		public void PropertyTreeRefusesANonPrimitivePropertyAndCloses()
		{
			// There is no Shown() first here, so the Assert.Contains below only needs its line to
			// be somewhere among all the lines so far.
			Session.Lookup("gdAssignmentGroup!gcProperties");
			Session.Expand("idPropertyTree", "Root");
			Session.Expand("idPropertyTree", "Welririx.CDR.CodeEnforcement.ICaseType-_-CaseType");
			Assert.Contains("node idPropertyTree Welririx.CDR.CodeEnforcement.ICaseType-_-CaseType System.Int32-_-CaseType.CaseTypeKey \"CaseTypeKey\" typenumber", Shown());
			Session.Select("idPropertyTree", "Welririx.Property.Address-_-Address");
			Assert.Equal(new[] { "message \"Only the primitive type of property is valid selection.\"" }, Shown());
			// Click finds mcClose as a MenuCommand and fires its Event.
			Session.Click("mcClose");
			Assert.Equal(new[] { "close PropertyTree.aspx" }, Shown());
		}

		[Fact]
		public void CloseClosesTheScreen()
		{
			Shown();
			Session.Click("button1");
			Assert.Equal(new[] { "close AssignmentGroup.aspx" }, Shown());
		}
	}
}
