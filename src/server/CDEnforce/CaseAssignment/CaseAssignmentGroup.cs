/*
 * Loads, saves and removes rows of the CaseAssignmentGroup table, one group at a time or as a
 * whole list. Single loads and the collection both copy a row into a group through the internal
 * Fill(DataRow), so the columns are read in one place. Dates are written as year-month-day text,
 * with DateTime.MinValue stored as null; empty text is read back as MinValue, so open-ended dates
 * survive a round trip.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICaseAssignmentGroup
	{
		int AssignmentGroupKey { get; set; }
		string AssignmentGroup { get; set; }
		DateTime EffectiveDate { get; }
		DateTime ExpireDate { get; }
		Result Load();
		Result LoadByID();
		Result LoadByKey();
		Result ClearAll();
		Result CheckAssignmentGroupExist(string sAssignmentGroup, ref bool bExist);
	}

	public interface ICaseAssignmentGroupCollection : IEnumerable
	{
		Result Load();
		Result LoadAssignmentGroupCollection();
	}

	/// <summary>
	/// An assignment group; EffectiveDate and ExpireDate of DateTime.MinValue are open-ended.
	/// </summary>
	public class CaseAssignmentGroup : ICaseAssignmentGroup, IBusinessComponent
	{
		/// <summary>
		/// The trailing space lets a WHERE clause be appended directly; Fill(DataRow) reads these
		/// columns by name.
		/// </summary>
		private const string m_SELECT = "SELECT AssignmentGroupKey, AssignmentGroup, ObjectModel, Properties, EffectiveDate, ExpireDate FROM CaseAssignmentGroup ";

		public int AssignmentGroupKey { get; set; }
		public string AssignmentGroup { get; set; }
		public string ObjectModel { get; set; }
		public string Properties { get; set; }
		public DateTime EffectiveDate { get; set; }
		public DateTime ExpireDate { get; set; }

		// Loads the group by its name.
		public Result Load()
		{
			// The name in AssignmentGroup must be set first; if several rows share that name, only
			// the first is copied.
			return Fill(Database.Query(m_SELECT + "WHERE AssignmentGroup = @p0", AssignmentGroup));
		}

		public Result LoadByID()
		{
			// Looks the group up by name, not by key, exactly as Load does.
			return Load();
		}

		public Result LoadByKey()
		{
			// AssignmentGroupKey must be set before calling.
			return Fill(Database.Query(m_SELECT + "WHERE AssignmentGroupKey = @p0", AssignmentGroupKey));
		}

		public Result ClearAll()
		{
			// Only resets the fields; the database is not touched.
			AssignmentGroupKey = 0;
			AssignmentGroup = null;
			ObjectModel = null;
			Properties = null;
			EffectiveDate = DateTime.MinValue;
			ExpireDate = DateTime.MinValue;
			return Result.Success;
		}

		public Result CheckAssignmentGroupExist(string sAssignmentGroup, ref bool bExist)
		{
			// Only sets bExist, to true when at least one row has that name; this group's fields
			// are left as they are.
			bExist = Database.Query("SELECT 1 FROM CaseAssignmentGroup WHERE AssignmentGroup = @p0", sAssignmentGroup).Rows.Count > 0;
			return Result.Success;
		}

		public Result Insert()
		{
			// Null ObjectModel and Properties are stored as empty text. The returned new key is
			// kept so that later Update or Delete calls target this row.
			AssignmentGroupKey = (int)Database.Insert("INSERT INTO CaseAssignmentGroup (AssignmentGroup, ObjectModel, Properties, EffectiveDate, ExpireDate) VALUES (@p0, @p1, @p2, @p3, @p4)",
				AssignmentGroup, ObjectModel ?? "", Properties ?? "", ToText(EffectiveDate), ToText(ExpireDate));
			return Result.Success;
		}

		public Result Update()
		{
			// Overwrites every column of the row whose key is AssignmentGroupKey, so the group
			// must have been loaded or inserted first.
			Database.Execute("UPDATE CaseAssignmentGroup SET AssignmentGroup = @p0, ObjectModel = @p1, Properties = @p2, EffectiveDate = @p3, ExpireDate = @p4 WHERE AssignmentGroupKey = @p5",
				AssignmentGroup, ObjectModel ?? "", Properties ?? "", ToText(EffectiveDate), ToText(ExpireDate), AssignmentGroupKey);
			return Result.Success;
		}

		public Result Delete()
		{
			// The fields keep their values after the row is gone.
			Database.Execute("DELETE FROM CaseAssignmentGroup WHERE AssignmentGroupKey = @p0", AssignmentGroupKey);
			return Result.Success;
		}

		/// <summary>
		/// Shared with CaseAssignmentGroupCollection.Load, which copies each of its rows through
		/// this method.
		/// </summary>
		internal void Fill(DataRow row)
		{
			AssignmentGroupKey = Converter.CastToInt(row["AssignmentGroupKey"]);
			AssignmentGroup = Converter.CastToString(row["AssignmentGroup"]);
			ObjectModel = Converter.CastToString(row["ObjectModel"]);
			Properties = Converter.CastToString(row["Properties"]);
			EffectiveDate = ToDate(row["EffectiveDate"]);
			ExpireDate = ToDate(row["ExpireDate"]);
		}

		private Result Fill(DataTable table)
		{
			// On NoDataFound the group's fields keep their previous values.
			if (table.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			Fill(table.Rows[0]);
			return Result.Success;
		}

		private static object ToText(DateTime dt)
		{
			// DateTime.MinValue becomes null so the column stays empty; any other date drops its
			// time of day.
			return dt == DateTime.MinValue ? null : dt.ToString("yyyy-MM-dd");
		}

		private static DateTime ToDate(object oValue)
		{
			string sValue = Converter.CastToString(oValue);
			// Empty text maps back to MinValue, matching ToText; any other text goes through
			// DateTime.Parse.
			return sValue.Length == 0 ? DateTime.MinValue : DateTime.Parse(sValue);
		}
	}

	public class CaseAssignmentGroupCollection : ComponentCollection, ICaseAssignmentGroupCollection
	{
		public override Result Load()
		{
			// SELECT * is enough because Fill reads its columns by name; rows come in ascending
			// key order.
			return Fill(Database.Query("SELECT * FROM CaseAssignmentGroup ORDER BY AssignmentGroupKey"), row =>
			{
				CaseAssignmentGroup group = new CaseAssignmentGroup();
				group.Fill(row);
				return group;
			});
		}

		public Result LoadAssignmentGroupCollection()
		{
			// Same as Load.
			return Load();
		}

		public override IBusinessComponent NewItem()
		{
			// The new group is empty and is not added to the list.
			return new CaseAssignmentGroup();
		}
	}
}
