// Stand-in for the Welririx framework's applet base (Welririx.UI): an applet's state values, its components
// and the signed-in user.
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI
{
	public abstract class Applet
	{
		private readonly Hashtable m_htState = new Hashtable();
		private readonly ComponentList m_CompList = new ComponentList();

		public User CurrentUser { get; set; }

		public ComponentList CompList
		{
			get { return m_CompList; }
		}

		protected void SaveStateValue(string sName, object oValue)
		{
			m_htState[sName] = oValue;
		}

		protected object GetStateValue(string sName)
		{
			return m_htState[sName];
		}

		protected void ClearStateValue(string sName)
		{
			m_htState.Remove(sName);
		}

		protected object NewComponent(string sMoniker, User user)
		{
			return ServerApplication.NewComponent(sMoniker, this, user);
		}
	}
}
