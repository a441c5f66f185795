<%@ Control Inherits="Welririx.CDR.CodeEnforcement.AssignmentInspectionCaseTypePopup" %>
<wx:GroupBox id="GroupBox1" Text="Inspection Types" />
<wx:EditBox id="Editbox1" Text="Code" Bind="InspectionType.Code" />
<wx:EditBox id="Editbox2" Text="Description" Bind="InspectionType.Description" />
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.CodeEnforcement.InspectionTypeCollection" Grid="gdSearch" />
<wx:Grid id="gdSearch" KeyColumn="gridColumn1">
	<wx:GridColumn id="gridColumn1" DisplayName="Code" Bind="InspectionType.Code" />
	<wx:GridColumn id="gcDescription" DisplayName="Description" Bind="InspectionType.Description" />
</wx:Grid>
