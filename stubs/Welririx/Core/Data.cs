// Stand-in for the Welririx framework's data access (Welririx.Core.Data): SQL with parameters on the
// SQLite file that the host or a test names (Welririx.Core.Utils.Settings.DatabaseFile).
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;
using Welririx.Core.Utils;

namespace Welririx.Core.Data
{
	public static class Database
	{
		// Creates the file from every schema (*.sql) of the base directory when it does not exist.
		public static void Create()
		{
			if (File.Exists(Settings.DatabaseFile))
			{
				return;
			}
			foreach (string sFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.sql"))
			{
				Execute(File.ReadAllText(sFile));
			}
		}

		public static DataTable Query(string sSql, params object[] aArgs)
		{
			using (SqliteConnection conn = Open())
			using (SqliteCommand cmd = NewCommand(conn, sSql, aArgs))
			{
				DataTable table = new DataTable();
				new SqliteDataAdapter(cmd).Fill(table);
				return table;
			}
		}

		public static int Execute(string sSql, params object[] aArgs)
		{
			using (SqliteConnection conn = Open())
			using (SqliteCommand cmd = NewCommand(conn, sSql, aArgs))
			{
				return cmd.ExecuteNonQuery();
			}
		}

		public static long Insert(string sSql, params object[] aArgs)
		{
			using (SqliteConnection conn = Open())
			using (SqliteCommand cmd = NewCommand(conn, sSql + "; SELECT last_insert_rowid();", aArgs))
			{
				return Convert.ToInt64(cmd.ExecuteScalar());
			}
		}

		private static SqliteConnection Open()
		{
			SqliteConnection conn = new SqliteConnection("Data Source=" + Settings.DatabaseFile);
			conn.Open();
			return conn;
		}

		// Arguments are @p0, @p1, ... in the SQL.
		private static SqliteCommand NewCommand(SqliteConnection conn, string sSql, object[] aArgs)
		{
			SqliteCommand cmd = conn.CreateCommand();
			cmd.CommandText = sSql;
			for (int i = 0; i < aArgs.Length; i++)
			{
				cmd.Parameters.AddWithValue("@p" + i, aArgs[i] ?? DBNull.Value);
			}
			return cmd;
		}
	}
}
