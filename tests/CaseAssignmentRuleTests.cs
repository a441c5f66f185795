/*
 * Calls the assignment business objects directly, without the screens, to check the area-in-use
 * rule and what loads return when nothing matches.
 */
using Welririx.Core;
using Xunit;

namespace Welririx.CDR.CodeEnforcement.Tests
{
	public class CaseAssignmentRuleTests : SessionTest
	{
		[Fact]
		public void AreaCountsOnlyOtherAssignmentsOfTheSameInspectionTypeAndGroup()
		{
			ICaseAssignment assign = new CaseAssignment();
			bool bUsed = false;
			// Arguments are inspection type, the assignment key to leave out, group and area; key
			// 0 leaves none out, so seed row 1 holding North counts, while leaving out key 1 or
			// changing type or group finds nothing.
			assign.CheckAssignmentArea(100, 0, "Default", "North", ref bUsed);
			Assert.True(bUsed);
			assign.CheckAssignmentArea(100, 1, "Default", "North", ref bUsed);
			Assert.False(bUsed);
			assign.CheckAssignmentArea(100, 0, "District", "North", ref bUsed);
			Assert.False(bUsed);
			assign.CheckAssignmentArea(101, 0, "Default", "North", ref bUsed);
			Assert.False(bUsed);
		}

		[Fact]
		public void LoadsThatFindNothingGiveNoDataFoundAndAZeroFilterMeansAny()
		{
			ICaseAssignment assign = new CaseAssignment();
			assign.AssignmentKey = 99;
			ICaseAssignmentGroup group = new CaseAssignmentGroup();
			group.AssignmentGroup = "Nobody";
			ICaseType caseType = new CaseType();
			caseType.CaseTypeKey = 99;
			ICaseAssignmentCollection col = new CaseAssignmentCollection();
			col.InspectionType = 102;
			Assert.All(new[] { assign.LoadByKey(), group.LoadByID(), caseType.LoadByKey(), col.Load() }, res => Assert.True(res.IsSuccess && res.IsNoDataFound));
			// Only the group filter is set after ClearAll, so group 1 yields seed rows 1 and 2 of
			// any inspection type.
			col.ClearAll();
			col.AssignmentGroup = 1;
			Assert.Equal(Result.Success, col.Load());
			Assert.Equal(2, col.Count);
		}
	}
}
