// Stand-in for the Welririx framework's business layer (Welririx.Core.Business): the applet's component list
// and the interfaces that the framework's generic grid saving works through.
using System.Collections;

namespace Welririx.Core.Business
{
	// A collection of business components; its items are what a bound grid shows.
	public interface IComponentCollection : IEnumerable
	{
		int Count { get; }
		Result Load();
		IBusinessComponent NewItem();
	}

	// An item that the generic grid saving inserts, updates or deletes.
	public interface IBusinessComponent
	{
		Result Insert();
		Result Update();
		Result Delete();
	}

	public class ComponentList
	{
		private readonly Hashtable m_htComponents = new Hashtable();

		public void Add(object oComponent, string sID)
		{
			m_htComponents[sID] = oComponent;
		}

		public object GetByID(string sID)
		{
			return m_htComponents[sID];
		}
	}
}
