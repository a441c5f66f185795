// Stand-in for the Welririx framework's events (Welririx.UI.Web.Events): the callback delegate and the
// commands that an applet adds to its page.
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] args);

	// A command an applet adds to its page; the page runs it in its window.
	public abstract class Command
	{
		public abstract Result Run(Context ctx);
	}

	// Loads a user control into a container of the current window.
	public class CmdSwapView : Command
	{
		public CmdSwapView(string sContainer, string sUrl)
		{
			Container = sContainer;
			Url = sUrl;
		}

		public string Container { get; private set; }
		public string Url { get; private set; }

		public override Result Run(Context ctx)
		{
			return ctx.WebSession.SwapView(ctx, Container, Url);
		}
	}
}
