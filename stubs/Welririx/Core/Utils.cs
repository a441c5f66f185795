// Stand-in for the Welririx framework's utilities (Welririx.Core.Utils): the settings the host or a test gives.
namespace Welririx.Core.Utils
{
	public static class Settings
	{
		public static string DatabaseFile { get; set; }
	}
}
