/*
 * Shows a component's public properties as a tree in a modal page so the user can pick one
 * primitive property and get back its dotted path. InitView stores the root component name and an
 * empty assembly table in state, and InitialLoad resolves the root type through its moniker and
 * saves a root node id. Each node id joins a type's full name and a dotted property path.
 * Expanding a node splits its id, resolves the type through Type.GetType or the stored assemblies,
 * and queues child nodes for the properties of that type and its interfaces. The assembly of every
 * added property type is recorded so later expansions can resolve it.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Reflection;
using System.Collections;
namespace Welririx.CDR.CodeEnforcement
{
	public class PropertyTreeApplet : Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_TREE_ID = "idPropertyTree";
		/// <summary>
		/// Separates the type full name from the dotted path in node ids: GetNodeType takes the
		/// text before the first occurrence and GetNodeName takes the text after the last.
		/// </summary>
		private const string m_TypeDecorator = "-_-"; 
		const string m_ROOT_COMPONENT = "RootComponentName";
		const string m_ASSEMBLIES = "Assemblies";
		const string m_ROOT_ID = "RootNodeId";
		
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/PropertyTree.aspx";
			}
		}
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_ROOT_COMPONENT);
			ClearStateValue(m_ASSEMBLIES);
			ClearStateValue(m_ROOT_ID);
		}
		public override Result InitView(object oRootComponentName)
		{
			SaveStateValue(m_ROOT_COMPONENT, oRootComponentName);
			// The table must exist in state before LoadRootNode and GetObjectType read it, because
			// GetObjectType enumerates it without a null check.
			Hashtable oAssemblies = new Hashtable();
			SaveStateValue(m_ASSEMBLIES, oAssemblies);
			return OpenModalWindow(PageUrl, 400, 536, "Object Property Tree");
		}
		protected override Result InitialLoad()
		{
			Result res = base.InitialLoad();
			if (res.IsSuccess)
				res = LoadRootNode();
			return res;
		}
		public Result OnExpandChild()
		{
			Result res = Result.Success;
			// The tree's control value carries ActionNodeId, which is the id of the node the user
			// expanded or clicked.
			TreeSelectionState oTreeState = (TreeSelectionState) GetControlValue(m_TREE_ID);
			if (oTreeState != null)
			{
				string sTypeName =GetNodeType( oTreeState.ActionNodeId);
				Type oTypeToPopulate = null;
				res = GetObjectType(sTypeName, out oTypeToPopulate);
				if (res.IsSuccess)
				{
					res = PopulateTypes(oTypeToPopulate, oTreeState.ActionNodeId, out oTreeState);
				}
			}
			else
			{
				res = this.OpenMessageBox("Tree could not be found");

			}
			return res;
		}
		public Result OnSelect()
		{
			Result res = Result.Success;
			TreeSelectionState oTreeState = (TreeSelectionState) GetControlValue(m_TREE_ID);
			if (oTreeState != null)
			{
				string sTypeName =GetNodeType( oTreeState.ActionNodeId);
				Type oTypeToPopulate = null;
				res = GetObjectType(sTypeName, out oTypeToPopulate);
				// Only value types and strings can be chosen; any other node just shows a message
				// and the view stays open.
				if (res.IsSuccess && TypeIsPrimitive(oTypeToPopulate))
				{
					// The returned binding is the node's dotted path, for example "Owner.Name".
					string sBinding = GetNodeName(oTreeState.ActionNodeId);
					res = CloseModalView(true, sBinding);
				}
				else if (res.IsSuccess)
					OpenMessageBox("Only the primitive type of property is valid selection.");
			}
			return res;
		}

		public Result OnClosePropertyTree()
		{
			return CloseModalView();
		}

		private Result LoadRootNode()
		{
			Result res = Result.Success;
			Welririx.UI.Web.Controls.Tree oTree = (Welririx.UI.Web.Controls.Tree) FindControl(m_TREE_ID);
			oTree.RootNode.IsSortedByText = true;
			string sRootComponent = (string) GetStateValue(m_ROOT_COMPONENT);
			oTree.RootNode.DisplayText =sRootComponent;
			Moniker moniker = null;
			res = ServerApplication.GetMoniker( sRootComponent , false, out moniker);
			if (res.IsSuccess)
			{
				res =ServerApplication.LoadMonikerAssembly(moniker);
				if (res.IsSuccess)
				{
					// The root type is found by joining the moniker's namespace and class name
					// inside the moniker's loaded assembly.
					Type t = moniker.Assembly.GetType(moniker.Namespace + "." + moniker.ClassName);
					// The root id has an empty path, so GetNodeName returns "" for it and
					// first-level children use their bare property name as their path.
					string sRootId = SetNodeId(t, ""); 
					SaveStateValue(m_ROOT_ID, sRootId);
				}
				if (res.IsSuccess)
				{
					Hashtable oAssemblies = (Hashtable)GetStateValue(m_ASSEMBLIES);
					// Entries are keyed by assembly full name, and Contains skips duplicates, so
					// each assembly is stored once for GetObjectType's fallback search.
					if (oAssemblies != null)
						if (!oAssemblies.Contains(moniker.Assembly.FullName))
							oAssemblies.Add(moniker.Assembly.FullName, moniker.Assembly);
					SaveStateValue(m_ASSEMBLIES, oAssemblies);
				}
			}
			return res;
		}
		private Result AddTreeTypeNode(TreeSelectionState tss, string text, Type nodeType)
		{
			string sActionNodeId = tss.ActionNodeId;
			// The client names the root node "Root". It is mapped to the stored id only to compute
			// the path, and the add command below still targets the original "Root" id.
			if (sActionNodeId =="Root")
			{
				sActionNodeId = (string)GetStateValue(m_ROOT_ID);
			}
			string sComponent = text;
			string sParentComponentName =GetNodeName(sActionNodeId);
			// Builds the child path, e.g. parent "Owner" and text "Name" give "Owner.Name" and the
			// id "System.String-_-Owner.Name".
			if (sParentComponentName != "")
				sComponent = sParentComponentName + "." + text;
			TreeNodeWeb partNode = new TreeNodeWeb(SetNodeId(nodeType, sComponent), text); 
			// Primitive leaves get no expander, so only complex types can trigger OnExpandChild.
			partNode.MightHaveChildren = ! TypeIsPrimitive(nodeType);
			partNode.IsSortedByText = true;
			switch(nodeType.FullName)
			{
				case ("System.String"):
					partNode.IconUrl = "typestring";
					break;
				case ("System.Boolean"):
					partNode.IconUrl = "typebool";
					break;
				case ("System.Int32"):
				case ("System.Int16"):
				case ("System.Int64"):
				case ("System.Decimal"):
				case ("System.Double"):
				case ("System.Single"):
					partNode.IconUrl = "typenumber";
					break;
				case ("System.DateTime"):
					partNode.IconUrl = "typedate";
					break;
				default:
					// Types with no listed icon get the collection icon if they implement
					// IComponentCollection, and "page" otherwise.
					if (typeof(Welririx.Core.Business.IComponentCollection).IsAssignableFrom(nodeType))
						partNode.IconUrl = "typecollection";
					else
						partNode.IconUrl = "page";
					break;
			}
			Result res = Page.AddCommand(
				new CmdAddTreeNode(m_TREE_ID, tss.ActionNodeId, partNode)
				);
			return res;
		}
		private Result PopulateTypes(Type oBaseNodeType, string sBaseNodeID, out TreeSelectionState oTreeState)
		{
			// One table is shared across the class and all its interfaces, so a property name seen
			// on the class is not added again from an interface.
			Hashtable oItems = new Hashtable();
			oTreeState = new TreeSelectionState();
			oTreeState.ActionNodeId = sBaseNodeID;
			Result res = PopulateType(oBaseNodeType, oTreeState, oItems);
			if (res.IsSuccess)
			{
				Type[] interfaces = oBaseNodeType.GetInterfaces();
				foreach (Type ife in interfaces)
				{
					res = PopulateType(ife, oTreeState, oItems);
					if (res.HasFailed)
						break;
				}
			}
			return res;
		}
		private Result PopulateType(Type baseNode, TreeSelectionState tss, Hashtable items)
		{
			Result res = Result.Success;
			PropertyInfo[] pis = baseNode.GetProperties();
						
			foreach (PropertyInfo pi in pis)
			{
				// Wrapping the name in pipes matches whole names only, e.g. "Row" is excluded
				// while "RowCount" is kept.
				if ("|TableName|SystemLicense|SystemFlags|MonikerName|ModuleName|AssemblyName|ClassName|ComponentName|IsLoaded|IsDirty|AutoLoad|Children|PrimaryTableName|Row|IsCheckedOut|PrimaryKey|ProcessCollectionsRecursively|Undefined|Password|Item|Data|".IndexOf("|" + pi.Name + "|") == -1)
				{
					if (!items.Contains(pi.Name))
					{
						items.Add(pi.Name, pi);
						// An Address property's node type comes from a moniker lookup, not its
						// declared type; if the lookup yields no moniker, no node is added for it.
						if (pi.Name == "Address")
						{
							Moniker moniker = null;
							res = ServerApplication.GetMoniker("Welririx.Property.Address", false, out moniker);
							if (res.IsSuccess && moniker != null)
							{
								res = ServerApplication.LoadMonikerAssembly(moniker); 
								if (res.IsSuccess)
								{
									Type addrType = moniker.Assembly.GetType(moniker.Namespace + "." + moniker.ClassName); 
									res = AddTreeTypeNode(tss, pi.Name, addrType);
									Hashtable oAssemblies = (Hashtable)GetStateValue(m_ASSEMBLIES);
									if (oAssemblies != null)
										if (!oAssemblies.Contains(addrType.Assembly.FullName))
											oAssemblies.Add(addrType.Assembly.FullName, addrType.Assembly);
									SaveStateValue(m_ASSEMBLIES, oAssemblies);
								}
							}
						}
						else
						{
							res = AddTreeTypeNode(tss, pi.Name, pi.PropertyType);	
							Hashtable oAssemblies = (Hashtable)GetStateValue(m_ASSEMBLIES);
							if (oAssemblies != null)
								if (!oAssemblies.Contains(pi.PropertyType.Assembly.FullName))
									oAssemblies.Add(pi.PropertyType.Assembly.FullName, pi.PropertyType.Assembly);
							SaveStateValue(m_ASSEMBLIES, oAssemblies);
						}
						// The first failure stops this loop, and PopulateTypes then skips the
						// remaining interfaces.
						if (res.HasFailed)
							break;
					}
				}
			}
			return res;
		}
		private Result GetObjectType(string type, out Type t)
		{
			// Without an assembly-qualified name, Type.GetType searches only the calling assembly
			// and mscorlib, so the loop below tries each recorded assembly and the first match
			// wins.
			t = Type.GetType(type);
			if (t == null)
			{
				Hashtable oAssemblies = (Hashtable)GetStateValue(m_ASSEMBLIES);
				IDictionaryEnumerator oEnum = oAssemblies.GetEnumerator();
				while (oEnum.MoveNext())
				{
					t = ((Assembly)oEnum.Value).GetType(type);
					if (t != null)
						break;
				}
			}
			Result res;
			if (t != null)
				res = Result.Success;
			else
				res = new Result(1012L,ResultSeverity.Error,"Failed to find type " + type);
			return res;
		}
		private string SetNodeId(Type t, string sName)
		{				
			string sNodeId = t.FullName + m_TypeDecorator + sName;
			return sNodeId;
		}
		private string GetNodeName(string sNodeId)
		{
			string sName = "";
			if (sNodeId == "Root")
			{
				sNodeId = (string)GetStateValue(m_ROOT_ID);
			}
			if (sNodeId != null && sNodeId.Length > 0)
			{
				int i = sNodeId.LastIndexOf(m_TypeDecorator);
				if (i > -1)
					sName = sNodeId.Substring(i + m_TypeDecorator.Length);
			}
			return sName;
		}
		private string GetNodeType(string sNodeId)
		{
			string sType = "";
			if (sNodeId == "Root")
			{
				sNodeId = (string)GetStateValue(m_ROOT_ID);
			}

			if (sNodeId != null && sNodeId.Length > 0)
			{
				int i = sNodeId.IndexOf(m_TypeDecorator);
				// Requiring i > 0 means an id that starts with the separator yields "" instead of
				// an empty type name.
				if ( i > 0)
					sType = sNodeId.Substring(0,i);
					
			}
			return sType;
		}

		private bool TypeIsPrimitive(Type t)
		{
			// Value types include enums, DateTime and other structs, so all of them count as
			// selectable leaves.
			return t.IsValueType || t.FullName == "System.String";
		}
	}
}
