<%@ Control Inherits="Welririx.CDR.CodeEnforcement.AssignmentSetupGrid" %>
<wx:Grid id="gdAssignmentList" Component="CaseAssignment" KeyColumn="gcAssignmentKey">
	<wx:GridColumn id="gcAssignmentKey" DisplayName="Assignment Key" Bind="CaseAssignment.AssignmentKey" />
	<wx:GridColumn id="gridColumn1" DisplayName="Assignment Group" Bind="CaseAssignment.AssignmentGroup.AssignmentGroup" />
	<wx:GridColumn id="gcInspector" DisplayName="Inspector" Bind="CaseAssignment.Inspector.EmployeeID" LookupEvent="InspectorPopupSearch" />
	<wx:GridColumn id="gcAssignmentArea" DisplayName="Assignment Area" Bind="CaseAssignment.AssignmentArea" />
</wx:Grid>
