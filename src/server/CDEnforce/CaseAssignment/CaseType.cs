/*
 * Reads case types from the CaseType table, either one by key or all those in a category, ordered
 * by name. Both paths copy a row through Fill, which reads columns by position.
 */
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICaseType
	{
		int CaseTypeKey { get; set; }
		string CaseType { get; set; }
		string Description { get; set; }
		Result LoadByKey();
	}

	public interface ICaseTypeCollection : IEnumerable
	{
		int CaseTypeCategory { get; set; }
		Result Load();
	}

	public class CaseType : ICaseType
	{
		public int CaseTypeKey { get; set; }
		/// <summary>
		/// Implemented explicitly because a member cannot share its enclosing class's name; it is
		/// reached through an ICaseType cast.
		/// </summary>
		string ICaseType.CaseType { get; set; }
		public string Description { get; set; }

		public Result LoadByKey()
		{
			DataTable table = Database.Query("SELECT CaseTypeKey, CaseType, Description FROM CaseType WHERE CaseTypeKey = @p0", CaseTypeKey);
			if (table.Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			Fill(table.Rows[0]);
			return Result.Success;
		}

		// A row of CaseTypeKey, CaseType, Description.
		internal void Fill(DataRow row)
		{
			// The query must select key, name and description in that order.
			CaseTypeKey = Converter.CastToInt(row[0]);
			((ICaseType)this).CaseType = Converter.CastToString(row[1]);
			Description = Converter.CastToString(row[2]);
		}
	}

	/// <summary>
	/// The case types of a category (0: of every category).
	/// </summary>
	public class CaseTypeCollection : ComponentCollection, ICaseTypeCollection
	{
		public int CaseTypeCategory { get; set; }

		public override Result Load()
		{
			// With CaseTypeCategory at 0 the first test holds for every row, so all types load;
			// with 5, only rows whose category is 5.
			return Fill(Database.Query("SELECT CaseTypeKey, CaseType, Description FROM CaseType WHERE @p0 = 0 OR CaseTypeCategory = @p0 ORDER BY CaseType", CaseTypeCategory),
				row =>
				{
					CaseType caseType = new CaseType();
					caseType.Fill(row);
					return caseType;
				});
		}
	}
}
