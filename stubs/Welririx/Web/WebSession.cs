// Stand-in for the Welririx web server (Welririx.Web): one user's web session. It plays browser and server
// for the host and the tests: a window stack, views loaded with their code-behind, control values posted,
// events run by the views' names, child applets and their callbacks, and one output line for each thing shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Utils;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Web
{
	public class WebSession
	{
		private static ModuleBuilder m_ViewModule;
		private readonly List<Context> m_aWindows = new List<Context>();
		private readonly Queue<Context> m_qPending = new Queue<Context>();
		private readonly Hashtable m_htSession = new Hashtable();
		private readonly TextWriter m_Out;
		private int m_nInstances;

		// Opens the SQLite file, created from the schemas when it does not exist.
		public WebSession(string sDatabaseFile, TextWriter output)
		{
			Settings.DatabaseFile = sDatabaseFile;
			Database.Create();
			m_Out = output;
			CurrentUser = new User("guest");
		}

		public User CurrentUser { get; private set; }

		public Context Top
		{
			get { return m_aWindows.Count == 0 ? null : m_aWindows[m_aWindows.Count - 1]; }
		}

		public static string Quote(string sText)
		{
			return "\"" + sText + "\"";
		}

		public void Print(string sLine)
		{
			m_Out.WriteLine(sLine);
		}

		#region What the user does

		public void Login(string sUser, params int[] aCodes)
		{
			CurrentUser = new User(sUser, aCodes);
		}

		public void Open(string sMoniker, params object[] args)
		{
			Report(StartApplet(sMoniker, args, null, null));
			LoadPending();
		}

		public void Expand(string sTree, string sNode)
		{
			Tree tree = SelectNode(sTree, sNode);
			Fire(Top, tree.ExpandEvent, tree.ID);
		}

		public void Select(string sTree, string sNode)
		{
			Tree tree = SelectNode(sTree, sNode);
			Fire(Top, tree.SelectEvent, tree.ID);
		}

		public void Menu(string sTree, string sNode, string sText)
		{
			Tree tree = SelectNode(sTree, sNode);
			TreeNodeWeb node = (TreeNodeWeb)tree.Nodes[sNode];
			MenuCommand mc = node == null ? null : node.ContextMenu.Find(m => m.Text == sText);
			if (mc == null)
			{
				Print("error " + Quote("No menu " + sText + " on " + sNode));
				return;
			}
			Fire(Top, mc.Event, tree.ID);
		}

		public void Set(string sControl, string sValue)
		{
			Top.ControlValues[Top.Resolve(sControl)] = sValue;
		}

		// A Button or MenuCommand; in a search window also its own Search, Select and Cancel.
		public void Click(string sControl)
		{
			Context ctx = Top;
			if (ctx.SearchCallback != null && (sControl == "Search" || sControl == "Select" || sControl == "Cancel"))
			{
				ClickSearchWindow(ctx, sControl);
				return;
			}
			object oControl = ctx.FindControl(sControl);
			string sEvent = oControl is Welririx.UI.Web.Controls.Button ? ((Welririx.UI.Web.Controls.Button)oControl).Event : oControl is MenuCommand ? ((MenuCommand)oControl).Event : null;
			if (sEvent == null)
			{
				Print("error " + Quote("No button " + sControl));
				return;
			}
			Fire(ctx, sEvent, ctx.Resolve(sControl));
		}

		// The LookupEvent of a field, or of a grid's column (GRID!COLUMN).
		public void Lookup(string sControl)
		{
			Context ctx = Top;
			string[] aParts = sControl.Split('!');
			string sSource = ctx.Resolve(aParts[0]);
			string sEvent = null;
			if (aParts.Length > 1)
			{
				Grid grid = (Grid)ctx.Controls[sSource];
				GridColumn col = grid.Columns.Find(c => c.ID == aParts[1]);
				sSource += "!" + aParts[1];
				sEvent = col.LookupEvent;
			}
			else
			{
				sEvent = ((EditBox)ctx.Controls[sSource]).LookupEvent;
			}
			Fire(ctx, sEvent, sSource);
		}

		public void Check(string sGrid, params string[] aKeys)
		{
			GridState state = GridOf(sGrid);
			state.SelectedRows.Clear();
			state.SelectedRows.AddRange(state.Rows.FindAll(row => Array.IndexOf(aKeys, row.Key) >= 0));
			state.SelectedKey = aKeys.Length > 0 ? aKeys[0] : null;
		}

		// Adds rows in one post: COLUMN=VALUE pairs, the other cells ""; a "/" starts the next row.
		public void Add(string sGrid, params string[] aCells)
		{
			GridState state = GridOf(sGrid);
			foreach (List<string> aRow in Rows(aCells))
			{
				GridState.GridRow row = state.NewRow("");
				SetCells(row, aRow);
				state.AddedRows.Add(row);
			}
			PostGrid(state);
		}

		// Updates rows in one post: KEY COLUMN=VALUE ...; a "/" starts the next row.
		public void Update(string sGrid, string sKey, params string[] aCells)
		{
			GridState state = GridOf(sGrid);
			List<string> aWords = new List<string>(aCells);
			aWords.Insert(0, sKey);
			foreach (List<string> aRow in Rows(aWords.ToArray()))
			{
				GridState.GridRow shown = state.Rows.Find(r => r.Key == aRow[0]);
				GridState.GridRow row = state.NewRow(aRow[0]);
				for (int i = 0; shown != null && i < row.Cells.Count; i++)
				{
					row.Cells[i].Value = shown.Cells[i].Value;
				}
				SetCells(row, aRow.GetRange(1, aRow.Count - 1));
				state.UpdatedRows.Add(row);
			}
			PostGrid(state);
		}

		public void Delete(string sGrid, params string[] aKeys)
		{
			GridState state = GridOf(sGrid);
			state.DeletedKeys.AddRange(aKeys);
			PostGrid(state);
		}

		// The top window's close box: no callback.
		public void Close()
		{
			CloseWindow(Top);
		}

		#endregion What the user does

		#region Applets and windows

		public Result StartApplet(string sMoniker, object[] args, VisualApplet parent, EventDelegate callback)
		{
			VisualApplet applet = ServerApplication.NewComponent(sMoniker, null, CurrentUser) as VisualApplet;
			if (applet == null)
			{
				return new Result(1001, ResultSeverity.Error, "No applet " + sMoniker);
			}
			applet.CurrentUser = CurrentUser;
			applet.WebSession = this;
			applet.InstanceId = "A" + (++m_nInstances);
			applet.ParentApplet = parent;
			applet.ParentCallback = callback;
			return (Result)applet.GetType().InvokeMember("InitView", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, applet, args);
		}

		// The window is loaded once the event that opened it returns.
		public Result OpenWindow(VisualApplet applet, string sUrl, string sTitle, bool bModal, EventDelegate searchCallback)
		{
			Context ctx = new Context();
			ctx.WebSession = this;
			ctx.Applet = applet;
			ctx.InstanceId = applet.InstanceId;
			ctx.Session = m_htSession;
			ctx.ViewName = Path.GetFileName(sUrl);
			ctx.Title = sTitle;
			ctx.IsModal = bModal;
			ctx.SearchCallback = searchCallback;
			m_qPending.Enqueue(ctx);
			return Result.Success;
		}

		public void CloseWindow(Context ctx)
		{
			m_aWindows.Remove(ctx);
			Print("close " + ctx.ViewName);
			Context ctxNext = m_aWindows.FindLast(c => c.Applet == ctx.Applet);
			if (ctxNext == null)
			{
				ctx.Applet.RunCleanUp();
			}
			else
			{
				ctx.Applet.VContext = ctxNext;
			}
		}

		public void CloseApplet(VisualApplet applet)
		{
			for (Context ctx = m_aWindows.FindLast(c => c.Applet == applet); ctx != null; ctx = m_aWindows.FindLast(c => c.Applet == applet))
			{
				CloseWindow(ctx);
			}
		}

		// Calls an applet back in its own top window.
		public Result Callback(VisualApplet applet, EventDelegate callback, object[] args)
		{
			applet.VContext = m_aWindows.FindLast(c => c.Applet == applet) ?? applet.VContext;
			return callback(args);
		}

		// Runs an applet's method by name: no arguments, or the arguments as its params array.
		public Result Invoke(VisualApplet applet, string sMethod, object[] args)
		{
			MethodInfo mi = applet.GetType().GetMethod(sMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			ParameterInfo[] aParams = mi.GetParameters();
			object[] aArgs = aParams.Length == 1 && aParams[0].ParameterType == typeof(object[]) ? new object[] { args } : new object[0];
			try
			{
				return (Result)mi.Invoke(applet, aArgs);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		public Result SwapView(Context ctx, string sContainer, string sUrl)
		{
			string sPrefix = sContainer + "_";
			ArrayList aOld = new ArrayList();
			foreach (string sKey in ctx.Controls.Keys)
			{
				if (sKey.StartsWith(sPrefix))
				{
					aOld.Add(sKey);
				}
			}
			foreach (string sKey in aOld)
			{
				ctx.Controls.Remove(sKey);
				ctx.ControlValues.Remove(sKey);
			}
			LoadView(ctx, Path.GetFileName(sUrl), sPrefix);
			Print("swap " + sContainer + " " + Path.GetFileName(sUrl));
			ShowControls(ctx, sPrefix);
			return Result.Success;
		}

		private void LoadPending()
		{
			while (m_qPending.Count > 0)
			{
				Context ctx = m_qPending.Dequeue();
				LoadView(ctx, ctx.ViewName, "");
				m_aWindows.Add(ctx);
				Print((ctx.IsModal ? "modal " : "page ") + ctx.ViewName + " " + Quote(ctx.Title ?? ctx.Page.HeaderTitle));
				ctx.Applet.VContext = ctx;
				Report(Run(ctx.Applet.RunInitialLoad));
				ShowControls(ctx, "");
			}
		}

		private void ClickSearchWindow(Context ctx, string sButton)
		{
			ctx.Applet.VContext = ctx;
			if (sButton == "Search")
			{
				Report(Run(((SearchApplet)ctx.Applet).PerformSearch));
				return;
			}
			CloseWindow(ctx);
			if (sButton == "Select")
			{
				GridState grid = null;
				foreach (object oValue in ctx.ControlValues.Values)
				{
					grid = grid ?? oValue as GridState;
				}
				Report(Run(() => Callback(ctx.Applet, ctx.SearchCallback, new object[] { grid })));
			}
			LoadPending();
		}

		// A view: the directive's Inherits class created (a class of its own where that one is abstract),
		// each wx: or asp: control created with its attributes, its code-behind field set by id, then OnInit.
		private void LoadView(Context ctx, string sFile, string sPrefix)
		{
			// Views are read with regular expressions. Only the directive's Inherits and Title and
			// each wx: or asp: tag's double-quoted attributes count, set on properties of exactly
			// that name, with id turned into ID. All controls go into one flat table keyed by
			// prefix and ID. ASP.NET instead parses markup into a tree of controls, also takes
			// single-quoted values, and matches attribute names to properties regardless of case.
			string sText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sFile));
			Hashtable htDirective = Attributes(Regex.Match(sText, "<%@(.*?)%>").Groups[1].Value);
			Type tView = ServerApplication.FindType((string)htDirective["Inherits"]);
			if (tView.IsAbstract)
			{
				if (m_ViewModule == null)
				{
					m_ViewModule = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Views"), AssemblyBuilderAccess.Run).DefineDynamicModule("Views");
				}
				tView = m_ViewModule.GetType(tView.Name + "_view") ?? m_ViewModule.DefineType(tView.Name + "_view", TypeAttributes.Public, tView).CreateType();
			}
			object oView = Activator.CreateInstance(tView);
			Grid lastGrid = null;
			Tree lastTree = null;
			foreach (Match m in Regex.Matches(sText, "<(wx|asp):(\\w+)([^>]*)>"))
			{
				Assembly a = m.Groups[1].Value == "wx" ? typeof(Page).Assembly : typeof(System.Web.UI.Control).Assembly;
				Type t = a.GetType((m.Groups[1].Value == "wx" ? "Welririx.UI.Web.Controls." : "System.Web.UI.WebControls.") + m.Groups[2].Value);
				object oControl = Activator.CreateInstance(t);
				Hashtable htAttributes = Attributes(m.Groups[3].Value);
				foreach (DictionaryEntry entry in htAttributes)
				{
					PropertyInfo pi = t.GetProperty((string)entry.Key);
					pi.SetValue(oControl, Convert.ChangeType(entry.Value, pi.PropertyType), null);
				}
				string sKey = sPrefix + ControlID(oControl);
				if (oControl is ControlBase)
				{
					((ControlBase)oControl).Window = ctx;
				}
				ctx.Controls[sKey] = oControl;
				ctx.ControlValues[sKey] = null;
				if (oControl is Grid)
				{
					lastGrid = (Grid)oControl;
					ctx.ControlValues[sKey] = new GridState(lastGrid, sKey);
				}
				else if (oControl is GridColumn)
				{
					lastGrid.Columns.Add((GridColumn)oControl);
				}
				else if (oControl is Tree)
				{
					lastTree = (Tree)oControl;
					ctx.ControlValues[sKey] = new TreeSelectionState();
				}
				else if (oControl is TreeNodeWeb && lastTree != null)
				{
					lastTree.RootNode = (TreeNodeWeb)oControl;
				}
				FieldInfo fi = tView.GetField(ControlID(oControl), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (fi != null && fi.FieldType.IsInstanceOfType(oControl))
				{
					fi.SetValue(oView, oControl);
				}
			}
			// Only OnInit is run on the view. An ASP.NET page also goes through its Load,
			// PreRender and Render stages, none of which this stub calls.
			typeof(System.Web.UI.Control).GetMethod("OnInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oView, new object[] { EventArgs.Empty });
			if (sPrefix.Length == 0)
			{
				ctx.Page = oView as Page ?? new Page();
				ctx.Page.WindowContext = ctx;
				ctx.Page.HeaderTitle = ctx.Page.HeaderTitle ?? (string)htDirective["Title"];
			}
		}

		private static string ControlID(object oControl)
		{
			return oControl is ControlBase ? ((ControlBase)oControl).ID : ((System.Web.UI.Control)oControl).ID;
		}

		private static Hashtable Attributes(string sText)
		{
			Hashtable ht = new Hashtable();
			foreach (Match m in Regex.Matches(sText, "(\\w+)=\"([^\"]*)\""))
			{
				ht[m.Groups[1].Value == "id" ? "ID" : m.Groups[1].Value] = m.Groups[2].Value;
			}
			return ht;
		}

		// The trees' root nodes and the grids of a window or of a swapped user control.
		private void ShowControls(Context ctx, string sPrefix)
		{
			foreach (DictionaryEntry entry in ctx.Controls)
			{
				if (((string)entry.Key).StartsWith(sPrefix))
				{
					if (entry.Value is Tree)
					{
						((Tree)entry.Value).ShowRoot();
					}
					else if (entry.Value is Grid)
					{
						((Grid)entry.Value).Show();
					}
				}
			}
		}

		#endregion Applets and windows

		#region Events

		private Tree SelectNode(string sTree, string sNode)
		{
			string sKey = Top.Resolve(sTree);
			((TreeSelectionState)Top.ControlValues[sKey]).ActionNodeId = sNode;
			return (Tree)Top.Controls[sKey];
		}

		private GridState GridOf(string sGrid)
		{
			GridState state = (GridState)Top.ControlValues[Top.Resolve(sGrid)];
			state.AddedRows.Clear();
			state.UpdatedRows.Clear();
			state.DeletedKeys.Clear();
			return state;
		}

		// The words of a grid post split into rows at each "/".
		private static List<List<string>> Rows(string[] aWords)
		{
			List<List<string>> aRows = new List<List<string>> { new List<string>() };
			foreach (string sWord in aWords)
			{
				if (sWord == "/")
				{
					aRows.Add(new List<string>());
				}
				else
				{
					aRows[aRows.Count - 1].Add(sWord);
				}
			}
			return aRows;
		}

		private static void SetCells(GridState.GridRow row, List<string> aCells)
		{
			foreach (string sCell in aCells)
			{
				int nEquals = sCell.IndexOf('=');
				row.Cells[sCell.Substring(0, nEquals)].Value = sCell.Substring(nEquals + 1);
			}
		}

		private void PostGrid(GridState state)
		{
			Context ctx = Top;
			ctx.SourceID = state.ID;
			Report(Run(() => ctx.Applet.PostGrid(state, state.Grid.Component)));
			LoadPending();
		}

		// Runs an event of the window's applet by its name, the control that fired it being the SourceID.
		private void Fire(Context ctx, string sEvent, string sSourceID)
		{
			ctx.SourceID = sSourceID;
			ctx.Applet.VContext = ctx;
			Report(Run(() => Invoke(ctx.Applet, sEvent, new object[0])));
			LoadPending();
		}

		private Result Run(Func<Result> fnEvent)
		{
			try
			{
				return fnEvent();
			}
			catch (Exception e)
			{
				Print("error " + Quote(e.Message));
				return Result.Success;
			}
		}

		private void Report(Result res)
		{
			if (res != null && res.HasFailed)
			{
				Print("result " + res.Severity + " " + res.Code + " " + Quote(res.Message));
			}
		}

		#endregion Events
	}
}
