<%@ Page Inherits="Welririx.CDR.CodeEnforcement.AssignmentSetupTree" %>
<wx:NavigationBar id="nbCaseWorkflowManager" />
<wx:MenuCommand id="mcCreateFeeGroup" Text="OK" Event="OnValidate" />
<wx:MenuCommand id="mcCreateFeeType" Text="Close" Event="OnClose" />
<wx:Splitter id="Splitter1" />
<wx:GroupBox id="GroupBox1" Text="Case Types" />
<wx:Tree id="trCaseTypeTree" ExpandEvent="ExpandSelectedNode" SelectEvent="DisplayNodeGrid">
	<wx:TreeNodeWeb id="treeNodePermitSetup" NodeId="treeNodeAppTypes" DisplayText="Case Types" IconUrl="folder" />
</wx:Tree>
<wx:GroupBox id="GroupBox2" Text="Assignments" />
<wx:UserControlContainer id="uccTypes" />
