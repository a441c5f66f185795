// Stand-in for the Welririx framework's web controls (Welririx.UI.Web.Controls): the window context, the page,
// the controls that the views declare, grid and tree states, and the tree commands. Plain stand-ins: each
// keeps its values and prints what a browser would show through the web session.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Events;
using Welririx.Web;

namespace Welririx.UI.Web.Controls
{
	// One window: its controls and their values, the applet that owns it and the web session it lives in.
	public class Context
	{
		public string InstanceId { get; set; }
		public Hashtable ControlValues { get; } = new Hashtable();
		public Hashtable Session { get; set; }
		public string SourceID { get; set; }
		public Page Page { get; set; }

		public WebSession WebSession { get; set; }
		public VisualApplet Applet { get; set; }
		public string ViewName { get; set; }
		public string Title { get; set; }
		public bool IsModal { get; set; }
		public EventDelegate SearchCallback { get; set; }
		public OrderedDictionary Controls { get; } = new OrderedDictionary();

		// The full id of a control: the id itself, or the id inside a swapped user control.
		public string Resolve(string sID)
		{
			if (sID.Contains("!") || Controls.Contains(sID))
			{
				return sID;
			}
			foreach (string sKey in Controls.Keys)
			{
				if (sKey.EndsWith("_" + sID))
				{
					return sKey;
				}
			}
			return null;
		}

		public object FindControl(string sID)
		{
			string sKey = Resolve(sID);
			return sKey == null ? null : Controls[sKey];
		}
	}

	public class Page : System.Web.UI.Page
	{
		public string HeaderTitle { get; set; }
		public Context WindowContext { get; set; }

		public Result AddCommand(Command cmd)
		{
			return cmd.Run(WindowContext);
		}
	}

	public abstract class ControlBase
	{
		public string ID { get; set; }
		public string Text { get; set; }
		public Context Window { get; set; }
	}

	public class GroupBox : ControlBase
	{
	}

	public class Splitter : ControlBase
	{
	}

	public class NavigationBar : ControlBase
	{
	}

	public class UserControlContainer : ControlBase
	{
	}

	public class Button : ControlBase
	{
		public string Event { get; set; }
	}

	public class MenuCommand : ControlBase
	{
		public MenuCommand()
		{
		}

		public MenuCommand(string sText, string sEvent)
		{
			Text = sText;
			Event = sEvent;
		}

		public string Event { get; set; }
	}

	public class EditBox : ControlBase
	{
		public string Bind { get; set; }
		public string LookupEvent { get; set; }
	}

	public class GridColumn : ControlBase
	{
		public string DisplayName { get; set; }
		public string Bind { get; set; }
		public string LookupEvent { get; set; }

		// The value at a bind path "Class.Property[.Property]" of an item.
		public static object GetBoundValue(object oItem, string sBind)
		{
			string[] aPath = sBind.Split('.');
			for (int i = 1; i < aPath.Length && oItem != null; i++)
			{
				oItem = FindProperty(oItem.GetType(), aPath[i]).GetValue(oItem, null);
			}
			return oItem;
		}

		public static void SetBoundValue(object oItem, string sBind, string sValue)
		{
			int nLast = sBind.LastIndexOf('.');
			object oOwner = GetBoundValue(oItem, sBind.Substring(0, nLast));
			PropertyInfo pi = FindProperty(oOwner.GetType(), sBind.Substring(nLast + 1));
			object oValue = sValue;
			if (pi.PropertyType == typeof(int))
			{
				oValue = Converter.CastToInt(sValue);
			}
			else if (pi.PropertyType == typeof(DateTime))
			{
				oValue = sValue.Length == 0 ? DateTime.MinValue : DateTime.Parse(sValue);
			}
			pi.SetValue(oOwner, oValue, null);
		}

		public static string Format(object oValue)
		{
			if (oValue is DateTime)
			{
				DateTime dt = (DateTime)oValue;
				return dt == DateTime.MinValue ? "" : dt.ToString("yyyy-MM-dd");
			}
			return Converter.CastToString(oValue);
		}

		// A property of the class, or of one of its interfaces where the class implements it explicitly.
		private static PropertyInfo FindProperty(Type t, string sName)
		{
			PropertyInfo pi = t.GetProperty(sName);
			foreach (Type tInterface in t.GetInterfaces())
			{
				pi = pi ?? tInterface.GetProperty(sName);
			}
			return pi;
		}
	}

	// A grid shows the items of its CompList component, or the items a search found.
	public class Grid : ControlBase
	{
		public string Component { get; set; }
		public string KeyColumn { get; set; }
		public List<GridColumn> Columns { get; } = new List<GridColumn>();
		public IEnumerable Items { get; set; }

		public void Show()
		{
			string sID = Window.Resolve(ID);
			GridState state = (GridState)Window.ControlValues[sID];
			IEnumerable items = Component != null ? (IEnumerable)Window.Applet.CompList.GetByID(Component) : Items;
			List<string> aNames = Columns.ConvertAll(col => col.DisplayName);
			Window.WebSession.Print("grid " + sID + ": " + string.Join(" | ", aNames.ToArray()));
			state.Rows.Clear();
			state.SelectedRows.Clear();
			foreach (object oItem in items ?? new ArrayList())
			{
				GridState.GridRow row = state.NewRow((state.Rows.Count + 1).ToString());
				foreach (GridState.GridCell cell in row.Cells)
				{
					cell.Value = GridColumn.Format(GridColumn.GetBoundValue(oItem, cell.Column.Bind));
					if (cell.Column.ID == KeyColumn)
					{
						row.Key = (string)cell.Value;
					}
				}
				state.Rows.Add(row);
				List<string> aValues = new List<string>();
				foreach (GridState.GridCell cell in row.Cells)
				{
					aValues.Add((string)cell.Value);
				}
				Window.WebSession.Print(row.Key + ": " + string.Join(" | ", aValues.ToArray()));
			}
			if (state.Rows.Count == 0)
			{
				Window.WebSession.Print("(no rows)");
			}
		}
	}

	// What the browser posts for a grid: its rows, the selected, added and updated rows and deleted keys.
	public class GridState
	{
		public GridState(Grid grid, string sID)
		{
			Grid = grid;
			ID = sID;
		}

		public Grid Grid { get; private set; }
		public string ID { get; private set; }
		public List<GridColumn> Columns { get { return Grid.Columns; } }
		public List<GridRow> Rows { get; } = new List<GridRow>();
		public List<GridRow> SelectedRows { get; } = new List<GridRow>();
		public List<GridRow> AddedRows { get; } = new List<GridRow>();
		public List<GridRow> UpdatedRows { get; } = new List<GridRow>();
		public ArrayList DeletedKeys { get; } = new ArrayList();
		public string SelectedKey { get; set; }

		public Result Refresh(bool bReload)
		{
			Grid.Show();
			return Result.Success;
		}

		// A row with a cell for every column, each "".
		public GridRow NewRow(string sKey)
		{
			GridRow row = new GridRow();
			row.Key = sKey;
			foreach (GridColumn col in Columns)
			{
				row.Cells.Add(new GridCell(col, ""));
			}
			return row;
		}

		public class GridRow
		{
			public string Key { get; set; }
			public GridCellCollection Cells { get; } = new GridCellCollection();
		}

		public class GridCell
		{
			public GridCell(GridColumn col, object oValue)
			{
				Column = col;
				Value = oValue;
			}

			public GridColumn Column { get; private set; }
			public object Value { get; set; }
		}

		public class GridCellCollection : List<GridCell>
		{
			public GridCell this[string sColumnID]
			{
				get { return Find(cell => cell.Column.ID == sColumnID); }
			}

			// The cell whose column binds to that property (the last part of the Bind).
			public GridCell GetByInternalColumnID(string sProperty)
			{
				return Find(cell => cell.Column.Bind.EndsWith("." + sProperty));
			}
		}
	}

	public class TreeSelectionState
	{
		public string ActionNodeId { get; set; }
	}

	public class TreeNodeWeb : ControlBase
	{
		public TreeNodeWeb()
		{
		}

		public TreeNodeWeb(string sNodeId, string sDisplayText)
		{
			NodeId = sNodeId;
			DisplayText = sDisplayText;
		}

		public string NodeId { get; set; }
		public string DisplayText { get; set; }
		public string IconUrl { get; set; }
		public bool MightHaveChildren { get; set; }
		public bool IsSortedByText { get; set; }
		public List<MenuCommand> ContextMenu { get; } = new List<MenuCommand>();

		public string Describe(string sTree, string sParent)
		{
			string sLine = "node " + sTree + " " + sParent + " " + NodeId + " " + WebSession.Quote(DisplayText) + " " + IconUrl;
			foreach (MenuCommand mc in ContextMenu)
			{
				sLine += " menu " + WebSession.Quote(mc.Text);
			}
			return sLine;
		}
	}

	// A tree whose root node shows when its window loads, before the nodes added under it.
	public class Tree : ControlBase
	{
		private bool m_bShown;

		public string ExpandEvent { get; set; }
		public string SelectEvent { get; set; }
		public TreeNodeWeb RootNode { get; set; } = new TreeNodeWeb();
		public Hashtable Nodes { get; } = new Hashtable();

		public void ShowRoot()
		{
			if (!m_bShown)
			{
				m_bShown = true;
				Nodes[RootNode.NodeId] = RootNode;
				Window.WebSession.Print(RootNode.Describe(ID, "-"));
			}
		}
	}

	// The search of a view: the collection it loads, the grid it fills; the EditBoxes with a Bind are its criteria.
	public class SearchGridLayout : ControlBase
	{
		public string Moniker { get; set; }
		public string Grid { get; set; }

		public Result Search()
		{
			IComponentCollection col = (IComponentCollection)ServerApplication.NewComponent(Moniker, null, Window.Applet.CurrentUser);
			Result res = col.Load();
			ArrayList aFound = new ArrayList();
			foreach (object oItem in col)
			{
				bool bMatch = true;
				foreach (DictionaryEntry entry in Window.Controls)
				{
					EditBox eb = entry.Value as EditBox;
					string sCriterion = Converter.CastToString(Window.ControlValues[entry.Key]);
					if (eb != null && eb.Bind != null && sCriterion.Length > 0)
					{
						string sValue = GridColumn.Format(GridColumn.GetBoundValue(oItem, eb.Bind));
						bMatch &= sValue.StartsWith(sCriterion, StringComparison.OrdinalIgnoreCase);
					}
				}
				if (bMatch)
				{
					aFound.Add(oItem);
				}
			}
			Grid grid = (Grid)Window.FindControl(Grid);
			grid.Items = aFound;
			grid.Show();
			return res.IsNoDataFound ? Result.Success : res;
		}
	}

	public class CmdAddTreeNode : Command
	{
		public CmdAddTreeNode(string sTree, string sParent, TreeNodeWeb node) : this(sTree, sParent, node, false)
		{
		}

		public CmdAddTreeNode(string sTree, string sParent, TreeNodeWeb node, bool bExpand)
		{
			TreeID = sTree;
			ParentID = sParent;
			Node = node;
		}

		public string TreeID { get; private set; }
		public string ParentID { get; private set; }
		public TreeNodeWeb Node { get; private set; }

		public override Result Run(Context ctx)
		{
			Tree tree = (Tree)ctx.FindControl(TreeID);
			tree.ShowRoot();
			tree.Nodes[Node.NodeId] = Node;
			ctx.WebSession.Print(Node.Describe(TreeID, ParentID));
			return Result.Success;
		}
	}

	// A command on one node of a tree, shown as "WORD TREE NODE".
	public abstract class TreeNodeCommand : Command
	{
		private readonly string m_sWord;

		protected TreeNodeCommand(string sWord, string sTree, string sNode)
		{
			m_sWord = sWord;
			TreeID = sTree;
			NodeID = sNode;
		}

		public string TreeID { get; private set; }
		public string NodeID { get; private set; }

		public override Result Run(Context ctx)
		{
			((Tree)ctx.FindControl(TreeID)).ShowRoot();
			ctx.WebSession.Print(m_sWord + " " + TreeID + " " + NodeID);
			return Result.Success;
		}
	}

	public class CmdNoMoreTreeNodes : TreeNodeCommand
	{
		public CmdNoMoreTreeNodes(string sTree, string sNode) : base("nomore", sTree, sNode)
		{
		}
	}

	// Clears a node's children before they are added again.
	public class CmdResetNode : TreeNodeCommand
	{
		public CmdResetNode(string sTree, string sNode) : base("reset", sTree, sNode)
		{
		}
	}
}
