<%@ Control Inherits="Welririx.CDR.CodeEnforcement.ReassignmentSetup" Title="Reassignment" %>
<wx:GroupBox id="GroupBox1" Text="Search" />
<wx:EditBox id="EditBox1" Text="Inspector" Bind="CaseAssignment.Inspector.EmployeeID" />
<wx:EditBox id="EditBox3" Text="Assignment Group" Bind="CaseAssignment.AssignmentGroup.AssignmentGroup" />
<wx:EditBox id="EditBox4" Text="Assignment Area" Bind="CaseAssignment.AssignmentArea" />
<wx:EditBox id="EditBox5" Text="Case Type" Bind="CaseAssignment.CaseType.CaseType" />
<wx:EditBox id="ebInspType" Text="Inspection Type" Bind="CaseAssignment.InspectionType.Code" LookupEvent="ShowInspectionCaseTypePopup" />
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.CodeEnforcement.CaseAssignmentCollection" Grid="gdSearch" />
<wx:NavigationBar id="nbServReqLookup" />
<wx:MenuCommand id="mcSearch" Text="Search" Event="PerformSearch" />
<wx:MenuCommand id="mcReassignInspector" Text="Reassign Inspector" Event="OnReassignInspector" />
<wx:MenuCommand id="mcReassignArea" Text="Reassign Area" Event="OnReassignAssignmentArea" />
<wx:MenuCommand id="mcRemove" Text="Remove" Event="OnRemoveAssignments" />
<wx:Grid id="gdSearch" KeyColumn="gcAssignmentKey">
	<wx:GridColumn id="gcAssignmentKey" DisplayName="Assignment Key" Bind="CaseAssignment.AssignmentKey" />
	<wx:GridColumn id="gcTypeKey" DisplayName="Type Key" Bind="CaseAssignment.InspectionType.CaseInspTypeKey" />
	<wx:GridColumn id="gcInspType" DisplayName="Inspection Type" Bind="CaseAssignment.InspectionType.Code" />
	<wx:GridColumn id="gcGroup" DisplayName="Assignment Group" Bind="CaseAssignment.AssignmentGroup.AssignmentGroup" />
	<wx:GridColumn id="gcInspector" DisplayName="Inspector" Bind="CaseAssignment.Inspector.EmployeeID" />
	<wx:GridColumn id="gcArea" DisplayName="Assignment Area" Bind="CaseAssignment.AssignmentArea" />
</wx:Grid>
