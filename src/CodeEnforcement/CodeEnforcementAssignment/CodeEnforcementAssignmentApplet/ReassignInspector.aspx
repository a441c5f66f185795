<%@ Page Inherits="Welririx.CDR.CodeEnforcement.ReassignInspector" %>
<wx:GroupBox id="GroupBox1" Text="New Inspector" />
<wx:EditBox id="ebInspector" Text="Inspector" />
<wx:NavigationBar id="NavigationBar1" />
<wx:MenuCommand id="mcSave" Text="Save" Event="OnSaveReassignInspector" />
