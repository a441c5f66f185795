<%@ Page Inherits="Welririx.CDR.CodeEnforcement.HasInspectionAssignments" %>
<wx:GroupBox id="GroupBox1" />
<asp:Label id="Label1" Text="Assignments already exist. Replace them, add to them, or cancel." />
<wx:Button id="button1" Text="Replace" Event="OnHasAssignmentsReplaceClick" />
<wx:NavigationBar id="NavigationBar1" />
<wx:MenuCommand id="mcAdd" Text="Add" Event="OnHasAssignmentsAddClick" />
<wx:MenuCommand id="mcCancel" Text="Cancel" Event="OnHasAssignmentsCancelClick" />
