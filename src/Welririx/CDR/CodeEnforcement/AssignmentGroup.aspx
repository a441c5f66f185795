<%@ Page Inherits="Welririx.CDR.CodeEnforcement.AssignmentGroup" Title="Assignment Groups" %>
<wx:NavigationBar id="NavigationBar1" />
<wx:Button id="button1" Text="Close" Event="OnCloseAssignmentGroup" />
<wx:Button id="button2" Text="Object Model" Event="OnObjectModelPopup" />
<wx:Grid id="gdAssignmentGroup" Component="CaseAssignmentGroupCol" KeyColumn="gcAGKey">
	<wx:GridColumn id="gcAGKey" DisplayName="Key" Bind="CaseAssignmentGroup.AssignmentGroupKey" />
	<wx:GridColumn id="gcGroup" DisplayName="Assignment Group" Bind="CaseAssignmentGroup.AssignmentGroup" />
	<wx:GridColumn id="gcObjectModel" DisplayName="Object Model" Bind="CaseAssignmentGroup.ObjectModel" LookupEvent="OnObjectModelPopup" />
	<wx:GridColumn id="gcProperties" DisplayName="Properties" Bind="CaseAssignmentGroup.Properties" LookupEvent="OnPropertyPopup" />
	<wx:GridColumn id="gcEffectiveDate" DisplayName="Effective Date" Bind="CaseAssignmentGroup.EffectiveDate" />
	<wx:GridColumn id="gcExpireDate" DisplayName="Expire Date" Bind="CaseAssignmentGroup.ExpireDate" />
</wx:Grid>
