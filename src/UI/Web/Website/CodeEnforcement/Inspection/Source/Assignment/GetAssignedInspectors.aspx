<%@ Page Inherits="Welririx.CDR.CodeEnforcement.GetAssignedInspectors" %>
<wx:Tree id="trApplicationTypeTree" ExpandEvent="ExpandSelectedNode" SelectEvent="SaveNodeInfo">
	<wx:TreeNodeWeb id="tnAppTypes" NodeId="treeNodeAppTypes" DisplayText="Case Types" IconUrl="folder" />
</wx:Tree>
<wx:NavigationBar id="NavigationBar1" />
<wx:MenuCommand id="mcOK" Text="OK" Event="OnSelectSourceAssignments" />
<wx:MenuCommand id="mcCancel" Text="Cancel" Event="OnClose" />
