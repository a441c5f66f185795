<%@ Page Inherits="Welririx.CDR.CodeEnforcement.PropertyTree" %>
<wx:Tree id="idPropertyTree" ExpandEvent="OnExpandChild" SelectEvent="OnSelect">
	<wx:TreeNodeWeb id="tnRoot" NodeId="Root" IconUrl="page" />
</wx:Tree>
<wx:NavigationBar id="NavigationBar1" />
<wx:MenuCommand id="mcClose" Text="Close" Event="OnClosePropertyTree" />
