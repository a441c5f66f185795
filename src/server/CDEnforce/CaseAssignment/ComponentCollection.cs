using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// The items of a business component collection, loaded from the rows of a query.
	/// </summary>
	public abstract class ComponentCollection : IComponentCollection
	{
		protected readonly ArrayList m_aItems = new ArrayList();

		public int Count
		{
			get { return m_aItems.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_aItems.GetEnumerator();
		}

		public abstract Result Load();

		public virtual IBusinessComponent NewItem()
		{
			return null;
		}

		public Result Clear()
		{
			m_aItems.Clear();
			return Result.Success;
		}

		// NoDataFound when the query gave no row.
		protected Result Fill(DataTable table, Func<DataRow, object> fnNewItem)
		{
			m_aItems.Clear();
			foreach (DataRow row in table.Rows)
			{
				m_aItems.Add(fnNewItem(row));
			}
			return m_aItems.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}
