/*
 * Base class that gives each test a web session over its own temporary SQLite file, seeded with
 * the rows that the tests' expected keys and values come from. xUnit creates a new instance for
 * each test, so the constructor seeds a fresh file each time and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welririx.Core.Data;
using Welririx.Web;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.CodeEnforcement.Tests
{
	/// <summary>
	/// A web session on a SQLite file of its own, filled with a few case types, groups, employees and assignments.
	/// </summary>
	public abstract class SessionTest : IDisposable
	{
		/// <summary>
		/// The session writes its output lines here, and Shown() drains them.
		/// </summary>
		private readonly StringWriter m_Out = new StringWriter();
		/// <summary>
		/// A GUID name keeps each instance's file apart from the others.
		/// </summary>
		private readonly string m_sDatabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
		protected readonly WebSession Session;

		protected SessionTest()
		{
			Session = new WebSession(m_sDatabase, m_Out);
			// These keys fix what tests expect: assignments 1 to 3 and groups 1 to 4, so new rows
			// start at 4 and new groups at 5.
			Database.Execute(
				"INSERT INTO CaseTypeCategory VALUES (2, 'Housing', 1), (3, 'Zoning', 1), (4, 'Signs', 3), (5, 'Empty', 1);" +
				"INSERT INTO CaseType VALUES (10, 'HSG', 'Housing Complaint', 2), (11, 'ZON', 'Zoning Violation', 3), (12, 'SGN', 'Illegal Sign', 4);" +
				"INSERT INTO InspectionType VALUES (100, 10, 'INIT', 'Initial Inspection'), (101, 10, 'REIN', 'Reinspection'), (102, 11, 'SITE', 'Site Visit');" +
				"INSERT INTO CaseAssignmentGroup VALUES (1, 'Default', 'Welririx.CDR.CodeEnforcement.Case', '', NULL, NULL), (2, 'District', '', '', '2020-01-01', NULL)," +
				" (3, 'Retired', '', '', '2010-01-01', '2015-01-01'), (4, 'Future', '', '', '2099-01-01', NULL);" +
				"INSERT INTO Employee VALUES ('E100', 'Ann Adams', 1), ('E200', 'Bob Brown', 1), ('E300', 'Cy Clark', 1), ('E900', 'Dee Desk', 0);" +
				"INSERT INTO CaseAssignment VALUES (1, 10, 100, 1, 'E100', 'North'), (2, 10, 100, 1, 'E200', 'South'), (3, 10, 101, 2, 'E300', 'East');");
		}

		// The lines shown since the last call.
		protected List<string> Shown()
		{
			string sText = m_Out.ToString();
			// Clearing makes the next call return only newer lines; carriage returns are stripped
			// and blank lines dropped, so a call with no new output returns an empty list.
			m_Out.GetStringBuilder().Clear();
			return new List<string>(sText.Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}

		public void Dispose()
		{
			File.Delete(m_sDatabase);
		}
	}
}
