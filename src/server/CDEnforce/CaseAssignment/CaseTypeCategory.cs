/*
 * Lists the case type categories under one parent, read from the CaseTypeCategory table and
 * ordered by name. Each row becomes a CaseTypeCategory with only its key and name.
 */
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICaseTypeCategory
	{
		int CaseTypeCategoryKey { get; }
		string CategoryName { get; }
	}

	public interface ICaseTypeCategoryCollection : IEnumerable
	{
		int ParentCategory { get; set; }
		Result Load();
	}

	public class CaseTypeCategory : ICaseTypeCategory
	{
		public int CaseTypeCategoryKey { get; set; }
		public string CategoryName { get; set; }
	}

	/// <summary>
	/// The categories under a parent category.
	/// </summary>
	public class CaseTypeCategoryCollection : ComponentCollection, ICaseTypeCategoryCollection
	{
		public int ParentCategory { get; set; }

		public override Result Load()
		{
			// Columns are read by position, key then name, so the SELECT order must stay as is.
			return Fill(Database.Query("SELECT CaseTypeCategoryKey, CategoryName FROM CaseTypeCategory WHERE ParentCategory = @p0 ORDER BY CategoryName", ParentCategory),
				row => new CaseTypeCategory { CaseTypeCategoryKey = Converter.CastToInt(row[0]), CategoryName = Converter.CastToString(row[1]) });
		}
	}
}
