using Welririx.Property;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// A code enforcement case: the object model whose properties an assignment group's properties name.
	/// </summary>
	public class Case
	{
		public string CaseNumber { get; set; }
		public ICaseType CaseType { get; set; }
		public Address Address { get; set; }
	}
}
