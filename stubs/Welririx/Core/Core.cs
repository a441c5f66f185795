// Stand-in for the Welririx framework's core (Welririx.Core): results, conversions, the signed-in user and
// monikers. Only the members the Code Enforcement module calls, each doing its plain job.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace Welririx.Core
{
	public enum ResultSeverity
	{
		Success,
		NoData,
		Error,
		MISC_ERROR_NO_REC
	}

	public class Result
	{
		public static readonly Result Success = new Result(0, ResultSeverity.Success, "");
		public static readonly Result NoDataFound = new Result(100, ResultSeverity.NoData, "No data found");

		public Result(long nCode, ResultSeverity eSeverity, string sMessage)
		{
			Code = nCode;
			Severity = eSeverity;
			Message = sMessage;
		}

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Message { get; private set; }
		public bool IsSuccess { get { return Severity < ResultSeverity.Error; } }
		public bool HasFailed { get { return !IsSuccess; } }
		public bool IsNoDataFound { get { return Severity == ResultSeverity.NoData; } }

		// The sum keeps the worse of the two: a failure over a success, else the left one.
		public static Result operator +(Result resLeft, Result resRight)
		{
			return (resRight.HasFailed && resLeft.IsSuccess) ? resRight : resLeft;
		}
	}

	public static class Converter
	{
		public static int CastToInt(object oValue)
		{
			int nValue;
			return int.TryParse(CastToString(oValue), out nValue) ? nValue : 0;
		}

		public static string CastToString(object oValue)
		{
			return oValue == null ? "" : oValue.ToString();
		}
	}

	// The user the sign-in gave, with its access codes.
	public class User
	{
		private readonly ArrayList m_aCodes;

		public User(string sUserName, params int[] aCodes)
		{
			UserName = sUserName;
			m_aCodes = new ArrayList(aCodes);
		}

		public string UserName { get; private set; }

		public bool HasAccess(int nCode)
		{
			return m_aCodes.Contains(nCode);
		}
	}

	// A moniker is a component's full type name.
	public class Moniker
	{
		public string Namespace { get; set; }
		public string ClassName { get; set; }
		public Assembly Assembly { get; set; }
		public string FullName { get { return Namespace + "." + ClassName; } }
	}

	public static class ServerApplication
	{
		private static ArrayList m_aAssemblies;

		public static Result GetMoniker(string sName, bool bCheck, out Moniker moniker)
		{
			int nDot = sName.LastIndexOf('.');
			moniker = new Moniker();
			moniker.Namespace = sName.Substring(0, Math.Max(nDot, 0));
			moniker.ClassName = sName.Substring(nDot + 1);
			return Result.Success;
		}

		public static Result LoadMonikerAssembly(Moniker moniker)
		{
			Type t = FindType(moniker.FullName);
			if (t == null)
			{
				return new Result(1011, ResultSeverity.Error, "No assembly holds " + moniker.FullName);
			}
			moniker.Assembly = t.Assembly;
			return Result.Success;
		}

		public static object NewComponent(string sMoniker, object oParent, User user)
		{
			Type t = FindType(sMoniker);
			return t == null ? null : Activator.CreateInstance(t);
		}

		// Looks the type up in the assemblies of the base directory.
		public static Type FindType(string sFullName)
		{
			if (m_aAssemblies == null)
			{
				ArrayList aAssemblies = new ArrayList();
				foreach (string sFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				{
					try
					{
						aAssemblies.Add(Assembly.LoadFrom(sFile));
					}
					catch (BadImageFormatException)
					{
					}
				}
				m_aAssemblies = aAssemblies;
			}
			foreach (Assembly a in m_aAssemblies)
			{
				Type t = a.GetType(sFullName);
				if (t != null)
				{
					return t;
				}
			}
			return null;
		}
	}
}
