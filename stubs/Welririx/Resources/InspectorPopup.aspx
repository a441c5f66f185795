<%-- Stand-in view of the Resources module's inspector popup (see Employee.cs). --%>
<%@ Page Inherits="Welririx.UI.Web.Controls.Page" Title="Inspectors" %>
<wx:Grid id="gdInspectors" Component="Employee" KeyColumn="gcEmployeeID">
	<wx:GridColumn id="gcEmployeeID" DisplayName="Employee ID" Bind="Employee.EmployeeID" />
	<wx:GridColumn id="gcName" DisplayName="Name" Bind="Employee.Name" />
</wx:Grid>
<wx:NavigationBar id="nbInspectors">
	<wx:MenuCommand id="mcSelect" Text="Select" Event="OnSelect" />
	<wx:MenuCommand id="mcCancel" Text="Cancel" Event="OnCancel" />
</wx:NavigationBar>
