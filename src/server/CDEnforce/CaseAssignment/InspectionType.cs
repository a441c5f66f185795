/*
 * Lists inspection types from the InspectionType table, ordered by code. Each row becomes an
 * InspectionType holding its key, code and description.
 */
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.CDR.CodeEnforcement
{
	public interface IInspectionType
	{
		int CaseInspTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; set; }
	}

	public interface IInspectionTypeCollection : IEnumerable
	{
		int CaseType { get; set; }
		Result Load();
	}

	public class InspectionType : IInspectionType
	{
		public int CaseInspTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
	}

	/// <summary>
	/// The inspection types of a case type (0: of every case type).
	/// </summary>
	public class InspectionTypeCollection : ComponentCollection, IInspectionTypeCollection
	{
		public int CaseType { get; set; }

		public override Result Load()
		{
			// With CaseType at 0 every row matches the first test and all types load; any other
			// value keeps only that case type's rows.
			return Fill(Database.Query("SELECT CaseInspTypeKey, Code, Description FROM InspectionType WHERE @p0 = 0 OR CaseType = @p0 ORDER BY Code", CaseType),
				row => new InspectionType { CaseInspTypeKey = Converter.CastToInt(row[0]), Code = Converter.CastToString(row[1]), Description = Converter.CastToString(row[2]) });
		}
	}
}
