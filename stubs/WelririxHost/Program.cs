// Stand-in for the Welririx web server and browser: the program's start. Reads one typed command a line
// (from SCRIPT or standard input) and plays it through a web session; see README.md for the commands.
//   WelririxHost.exe --db FILE [--sql FILE]... [SCRIPT]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Welririx.Core.Data;
using Welririx.Web;

namespace WelririxHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string sDatabase = null;
			string sScript = null;
			List<string> aSqlFiles = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--db" && i + 1 < args.Length)
				{
					sDatabase = args[++i];
				}
				else if (args[i] == "--sql" && i + 1 < args.Length)
				{
					aSqlFiles.Add(args[++i]);
				}
				else
				{
					sScript = args[i];
				}
			}
			if (sDatabase == null)
			{
				Console.Error.WriteLine("usage: WelririxHost.exe --db FILE [--sql FILE]... [SCRIPT]");
				return 2;
			}
			WebSession session = new WebSession(sDatabase, Console.Out);
			foreach (string sFile in aSqlFiles)
			{
				Database.Execute(File.ReadAllText(sFile));
			}
			TextReader input = sScript == null ? Console.In : new StreamReader(sScript);
			for (string sLine = input.ReadLine(); sLine != null; sLine = input.ReadLine())
			{
				List<string> aWords = new List<string>();
				foreach (Match m in Regex.Matches(sLine.Trim(), "\"([^\"]*)\"|(\\S+)"))
				{
					if (m.Value.StartsWith("#"))
					{
						break;
					}
					aWords.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
				}
				if (aWords.Count > 0)
				{
					Console.WriteLine("> " + sLine.Trim());
					Run(session, aWords);
				}
			}
			return 0;
		}

		private static void Run(WebSession session, List<string> aWords)
		{
			string sCommand = aWords[0];
			string[] aRest = aWords.GetRange(1, aWords.Count - 1).ToArray();
			string[] aAfterTwo = aWords.Count > 2 ? aWords.GetRange(2, aWords.Count - 2).ToArray() : new string[0];
			try
			{
				switch (sCommand)
				{
					case "login":
						session.Login(aRest[0], Array.ConvertAll(aAfterTwo, int.Parse));
						break;
					case "open":
						session.Open(aRest[0], aAfterTwo);
						break;
					case "expand":
						session.Expand(aRest[0], aRest[1]);
						break;
					case "select":
						session.Select(aRest[0], aRest[1]);
						break;
					case "menu":
						session.Menu(aRest[0], aRest[1], aRest[2]);
						break;
					case "set":
						session.Set(aRest[0], aRest.Length > 1 ? aRest[1] : null);
						break;
					case "click":
						session.Click(aRest[0]);
						break;
					case "lookup":
						session.Lookup(aRest[0]);
						break;
					case "check":
						session.Check(aRest[0], aAfterTwo);
						break;
					case "add":
						session.Add(aRest[0], aAfterTwo);
						break;
					case "update":
						session.Update(aRest[0], aRest[1], aWords.GetRange(3, aWords.Count - 3).ToArray());
						break;
					case "delete":
						session.Delete(aRest[0], aAfterTwo);
						break;
					case "close":
						session.Close();
						break;
					default:
						Console.WriteLine("error \"Unknown command " + sCommand + "\"");
						break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error \"" + e.Message + "\"");
			}
		}
	}
}
