// Stand-in for the Welririx framework's feedback strings (Welririx.Core.Feedback): an applet's local strings
// come from the resources embedded beside it (AppletName.resx).
using System;
using System.Resources;

namespace Welririx.Core.Feedback
{
	public static class LocalStrings
	{
		public static string Load(Type tOwner, string sName)
		{
			return new ResourceManager(tOwner.FullName, tOwner.Assembly).GetString(sName) ?? sName;
		}
	}
}
