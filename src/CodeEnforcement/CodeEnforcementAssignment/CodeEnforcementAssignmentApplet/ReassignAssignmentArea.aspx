<%@ Page Inherits="Welririx.CDR.CodeEnforcement.ReassignAssignmentArea" %>
<wx:GroupBox id="GroupBox1" Text="New Assignment Area" />
<wx:EditBox id="ebAssignmentArea" Text="Assignment Area" />
<wx:NavigationBar id="NavigationBar1" />
<wx:MenuCommand id="mcSave" Text="Save" Event="OnSaveReassignAssignmentArea" />
