// Stand-in for the Resources module's employees (Welririx.Resources): an employee with its inspector switch,
// on its own Employee table (Employee.sql), and the inspector popup that lists the inspectors.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources
{
	public class Employee
	{
		public string EmployeeID { get; set; }
		public string Name { get; set; }
		public bool IsInspector { get; set; }

		public Result LoadByID()
		{
			DataTable table = Database.Query("SELECT EmployeeID, Name, IsInspector FROM Employee WHERE EmployeeID = @p0", EmployeeID);
			if (table.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			Fill(table.Rows[0]);
			return Result.Success;
		}

		internal void Fill(DataRow row)
		{
			EmployeeID = Converter.CastToString(row["EmployeeID"]);
			Name = Converter.CastToString(row["Name"]);
			IsInspector = Convert.ToInt64(row["IsInspector"]) != 0;
		}
	}

	public class EmployeeCollection : System.Collections.ArrayList, IComponentCollection
	{
		public bool InspectorsOnly { get; set; }

		public Result Load()
		{
			Clear();
			DataTable table = Database.Query("SELECT EmployeeID, Name, IsInspector FROM Employee WHERE IsInspector <> 0 OR @p0 = 0 ORDER BY EmployeeID", InspectorsOnly ? 1 : 0);
			foreach (DataRow row in table.Rows)
			{
				Employee emp = new Employee();
				emp.Fill(row);
				Add(emp);
			}
			return Count == 0 ? Result.NoDataFound : Result.Success;
		}

		public IBusinessComponent NewItem()
		{
			return null;
		}
	}

	// Lists the employees (the inspectors only when asked) and returns the chosen one's bound value.
	public class InspectorPopupApplet : ChildVisualApplet
	{
		public Result InitView(bool bInspectorsOnly, bool bSingleSelect, string sMoniker, string sBind)
		{
			EmployeeCollection col = new EmployeeCollection();
			col.InspectorsOnly = bInspectorsOnly;
			CompList.Add(col, "Employee");
			SaveStateValue("Bind", sBind);
			return OpenModalWindow(PagePath + "/InspectorPopup.aspx", 400, 400, "Inspectors");
		}

		protected override Result InitialLoad()
		{
			return ((EmployeeCollection)CompList.GetByID("Employee")).Load();
		}

		public Result OnSelect()
		{
			GridState grid = (GridState)GetControlValue("gdInspectors");
			if (grid.SelectedRows.Count == 0)
			{
				return OpenMessageBox("Select a row from the grid.");
			}
			string sBind = (string)GetStateValue("Bind");
			return CloseModalView(true, grid.SelectedRows[0].Cells.GetByInternalColumnID(sBind.Substring(sBind.LastIndexOf('.') + 1)).Value);
		}

		public Result OnCancel()
		{
			return CloseModalView(false);
		}
	}
}
