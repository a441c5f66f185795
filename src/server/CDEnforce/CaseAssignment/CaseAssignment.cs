/*
 * Stores inspector assignments in the CaseAssignment table, where each row ties a case type key,
 * an inspection type key and an assignment group key to an inspector's employee ID and an area.
 * CaseAssignment loads one row through the shared Select query and Fill, and writes its own fields
 * back; before writing, it loads its group by name to get the group's key.
 * CaseAssignmentCollection runs the same Select with its three filters and a key of 0, and builds
 * one CaseAssignment per row. The area check, the group-use check and the batch delete and
 * reassign methods work only from their arguments, not from the object's fields.
 */
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICaseAssignment
	{
		int AssignmentKey { get; set; }
		ICaseType CaseType { get; }
		IInspectionType InspectionType { get; }
		ICaseAssignmentGroup AssignmentGroup { get; }
		Employee Inspector { get; set; }
		string AssignmentArea { get; set; }
		Result LoadByKey();
		Result ClearAll();
		Result AddCaseAssignment();
		Result UpdateCaseAssignment();
		Result DeleteCaseAssignment();
		Result CheckAssignmentArea(int nCaseInspTypeKey, int nAssignmentKey, string sAssignmentGroup, string sAssignmentArea, ref bool bUsed);
		Result CheckAssignmentGroupInUsed(int nAssignmentGroupKey, ref bool bUsed);
		Result DeleteAssignmentByKey(ArrayList aKeys);
		Result ReassignInspector(ArrayList aKeys, string sInspector);
		Result ReassignArea(ArrayList aKeys, string sAssignmentArea);
	}

	public interface ICaseAssignmentCollection : IEnumerable
	{
		int CaseType { get; set; }
		int InspectionType { get; set; }
		int AssignmentGroup { get; set; }
		int Count { get; }
		Result Load();
		Result Clear();
		Result ClearAll();
	}

	/// <summary>
	/// An inspector assigned to an area for an inspection type and assignment group. Callers set only the
	/// group's name: adding and updating look its key up.
	/// </summary>
	public class CaseAssignment : ICaseAssignment
	{
		/// <summary>
		/// ClearAll creates the nested CaseType, InspectionType, AssignmentGroup and Inspector
		/// objects, which have no other initializer here; Fill and the writes set members on these
		/// objects, so without them they would hit null references.
		/// </summary>
		public CaseAssignment()
		{
			ClearAll();
		}

		public int AssignmentKey { get; set; }
		public ICaseType CaseType { get; private set; }
		public IInspectionType InspectionType { get; private set; }
		public ICaseAssignmentGroup AssignmentGroup { get; private set; }
		public Employee Inspector { get; set; }
		public string AssignmentArea { get; set; }

		public Result LoadByKey()
		{
			// Select filters only on the key here, but a key of 0 turns that filter off too; then
			// every row matches, and the row with the lowest AssignmentKey is loaded because of
			// the ORDER BY.
			DataTable table = Select(0, 0, 0, AssignmentKey);
			if (table.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			Fill(table.Rows[0]);
			return Result.Success;
		}

		public Result ClearAll()
		{
			AssignmentKey = 0;
			// Fresh objects replace the old ones, so a reference that a caller took earlier keeps
			// its old values.
			CaseType = new CaseType();
			InspectionType = new InspectionType();
			AssignmentGroup = new CaseAssignmentGroup();
			Inspector = new Employee();
			AssignmentArea = "";
			return Result.Success;
		}

		public Result AddCaseAssignment()
		{
			// If the group lookup fails, nothing is inserted, AssignmentKey keeps its value, and
			// the failing result is returned.
			Result res = LoadAssignmentGroup();
			if (res.IsSuccess)
			{
				// The new row's key becomes this object's AssignmentKey, so a later update or
				// delete acts on that row.
				AssignmentKey = (int)Database.Insert("INSERT INTO CaseAssignment (CaseType, CaseInspTypeKey, AssignmentGroupKey, Inspector, AssignmentArea) VALUES (@p0, @p1, @p2, @p3, @p4)",
					CaseType.CaseTypeKey, InspectionType.CaseInspTypeKey, AssignmentGroup.AssignmentGroupKey, Inspector.EmployeeID, AssignmentArea);
			}
			return res;
		}

		public Result UpdateCaseAssignment()
		{
			Result res = LoadAssignmentGroup();
			if (res.IsSuccess)
			{
				// A key that matches no row changes nothing, and the group lookup's success is
				// still returned.
				Database.Execute("UPDATE CaseAssignment SET CaseType = @p0, CaseInspTypeKey = @p1, AssignmentGroupKey = @p2, Inspector = @p3, AssignmentArea = @p4 WHERE AssignmentKey = @p5",
					CaseType.CaseTypeKey, InspectionType.CaseInspTypeKey, AssignmentGroup.AssignmentGroupKey, Inspector.EmployeeID, AssignmentArea, AssignmentKey);
			}
			return res;
		}

		// Looks the group's key up by its name; a name of no group fails the add or update.
		private Result LoadAssignmentGroup()
		{
			Result res = AssignmentGroup.Load();
			if (res.IsNoDataFound)
			{
				// This keeps the lookup's code but raises the severity to Error, so callers skip
				// their SQL; for a group named North the message reads "No assignment group
				// North".
				res = new Result(res.Code, ResultSeverity.Error, "No assignment group " + AssignmentGroup.AssignmentGroup);
			}
			return res;
		}

		public Result DeleteCaseAssignment()
		{
			// A key that matches no row deletes nothing and still gives Success; the object's
			// fields are left as they were.
			Database.Execute("DELETE FROM CaseAssignment WHERE AssignmentKey = @p0", AssignmentKey);
			return Result.Success;
		}

		// Whether another assignment (not nAssignmentKey) of the inspection type and group has the area.
		public Result CheckAssignmentArea(int nCaseInspTypeKey, int nAssignmentKey, string sAssignmentGroup, string sAssignmentArea, ref bool bUsed)
		{
			// The group is matched by name through the join, not by key. When assignment 7 is
			// updated to area A1, its own row is excluded, so its current area is not counted as a
			// clash.
			bUsed = Database.Query("SELECT 1 FROM CaseAssignment a JOIN CaseAssignmentGroup g ON g.AssignmentGroupKey = a.AssignmentGroupKey " +
				"WHERE a.CaseInspTypeKey = @p0 AND a.AssignmentKey <> @p1 AND g.AssignmentGroup = @p2 AND a.AssignmentArea = @p3",
				nCaseInspTypeKey, nAssignmentKey, sAssignmentGroup, sAssignmentArea).Rows.Count > 0;
			return Result.Success;
		}

		public Result CheckAssignmentGroupInUsed(int nAssignmentGroupKey, ref bool bUsed)
		{
			// The check counts any assignment that uses the group, whatever its case type or
			// inspection type.
			bUsed = Database.Query("SELECT 1 FROM CaseAssignment WHERE AssignmentGroupKey = @p0", nAssignmentGroupKey).Rows.Count > 0;
			return Result.Success;
		}

		public Result DeleteAssignmentByKey(ArrayList aKeys)
		{
			// The foreach casts each element to int, so the list must hold boxed ints; one
			// statement runs per key, and an empty list does nothing and gives Success.
			foreach (int nKey in aKeys)
			{
				Database.Execute("DELETE FROM CaseAssignment WHERE AssignmentKey = @p0", nKey);
			}
			return Result.Success;
		}

		public Result ReassignInspector(ArrayList aKeys, string sInspector)
		{
			foreach (int nKey in aKeys)
			{
				// The value is written as given and is not checked against any employee.
				Database.Execute("UPDATE CaseAssignment SET Inspector = @p0 WHERE AssignmentKey = @p1", sInspector, nKey);
			}
			return Result.Success;
		}

		public Result ReassignArea(ArrayList aKeys, string sAssignmentArea)
		{
			foreach (int nKey in aKeys)
			{
				Database.Execute("UPDATE CaseAssignment SET AssignmentArea = @p0 WHERE AssignmentKey = @p1", sAssignmentArea, nKey);
			}
			return Result.Success;
		}

		// The assignments with their case type, inspection type and group; a 0 filter means any.
		internal static DataTable Select(int nCaseType, int nInspectionType, int nAssignmentGroup, int nAssignmentKey)
		{
			// The LEFT JOINs keep an assignment even when its case type, inspection type or group
			// row is missing, with those joined columns empty. A filter of 0 is off, so (5, 0, 0,
			// 0) lists every assignment of case type 5 in key order. ct.CaseType is aliased
			// CaseTypeCode because a.CaseType already names the key column.
			return Database.Query("SELECT a.AssignmentKey, a.CaseType, ct.CaseType AS CaseTypeCode, a.CaseInspTypeKey, it.Code, a.AssignmentGroupKey, g.AssignmentGroup, a.Inspector, a.AssignmentArea " +
				"FROM CaseAssignment a LEFT JOIN CaseType ct ON ct.CaseTypeKey = a.CaseType LEFT JOIN InspectionType it ON it.CaseInspTypeKey = a.CaseInspTypeKey " +
				"LEFT JOIN CaseAssignmentGroup g ON g.AssignmentGroupKey = a.AssignmentGroupKey " +
				"WHERE (@p0 = 0 OR a.CaseType = @p0) AND (@p1 = 0 OR a.CaseInspTypeKey = @p1) AND (@p2 = 0 OR a.AssignmentGroupKey = @p2) AND (@p3 = 0 OR a.AssignmentKey = @p3) " +
				"ORDER BY a.AssignmentKey", nCaseType, nInspectionType, nAssignmentGroup, nAssignmentKey);
		}

		/// <summary>
		/// This needs the column names that Select returns, and the nested objects that ClearAll
		/// creates.
		/// </summary>
		internal void Fill(DataRow row)
		{
			AssignmentKey = Converter.CastToInt(row["AssignmentKey"]);
			CaseType.CaseTypeKey = Converter.CastToInt(row["CaseType"]);
			CaseType.CaseType = Converter.CastToString(row["CaseTypeCode"]);
			InspectionType.CaseInspTypeKey = Converter.CastToInt(row["CaseInspTypeKey"]);
			InspectionType.Code = Converter.CastToString(row["Code"]);
			AssignmentGroup.AssignmentGroupKey = Converter.CastToInt(row["AssignmentGroupKey"]);
			AssignmentGroup.AssignmentGroup = Converter.CastToString(row["AssignmentGroup"]);
			Inspector.EmployeeID = Converter.CastToString(row["Inspector"]);
			AssignmentArea = Converter.CastToString(row["AssignmentArea"]);
		}
	}

	public class CaseAssignmentCollection : ComponentCollection, ICaseAssignmentCollection
	{
		/// <summary>
		/// These are key filters for Load, and 0 leaves a column unfiltered.
		/// </summary>
		public int CaseType { get; set; }
		public int InspectionType { get; set; }
		public int AssignmentGroup { get; set; }

		public override Result Load()
		{
			// Each row gets its own CaseAssignment, so items share no nested objects.
			return Fill(CaseAssignment.Select(CaseType, InspectionType, AssignmentGroup, 0), row =>
			{
				CaseAssignment assign = new CaseAssignment();
				assign.Fill(row);
				return assign;
			});
		}

		public Result ClearAll()
		{
			// Zeroing every filter makes the next Load list all assignments.
			CaseType = 0;
			InspectionType = 0;
			AssignmentGroup = 0;
			return Clear();
		}
	}
}
