using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
namespace Evdador.Podium.Config
{
	/// <summary>
	/// Orders items by the text of one subitem. The direction comes from the ListView's Sorting on
	/// each call, so one instance serves both directions.
	/// </summary>
	class ListViewItemAlphabeticComparer : IComparer, IComparer<ListViewItem>
	{
		/// <summary>
		/// The parent listview 
		/// </summary>
		private ListView m_listView;
		/// <summary>
		/// The column we want to do our processing on
		/// </summary>
		private int m_column;

		#region Constructors / destructor
		/// <summary>
		/// This overload compares column 0, the item's own text.
		/// </summary>
		public ListViewItemAlphabeticComparer(ListView listView)
		{
			m_column = 0;
			m_listView = listView;
		}
		public ListViewItemAlphabeticComparer(int column, ListView listView)
		{
			m_column = column;
			m_listView = listView;
		}
		#endregion
		#region IComparer implementation
		/// <summary>
		/// Implements the comparer for the listview items using alphabetical order
		/// </summary>
		/// <param name="x">Object to be compared</param>
		/// <param name="y">Object to be compared</param>
		/// <returns>less than 0, 0 or greater than 0 depicting relationship of x to y</returns>
		public int Compare(object x, object y)
		{
			return Compare(x as ListViewItem, y as ListViewItem);
		}
		/// <summary>
		/// Returns an alphabetical sorting on the listviewitems based on the column
		/// supplied in the constructor
		/// </summary>
		/// <param name="x">first listviewitem to compare</param>
		/// <param name="y">second listviewitem to compare</param>
		/// <returns>less than 0, 0 or greater than 0 depicting relationship between x and y's columns</returns>
		public int Compare(ListViewItem x, ListViewItem y)
		{
			// A non-ListViewItem argument arrives here as null, so it also throws.
			if (x == null || y == null)
			{
				throw new ArgumentException("ListViewItemAlphabeticComparer can only compare ListViewItem classes!");
			}
			ListViewItem.ListViewSubItem xItem = x.SubItems[m_column];
			ListViewItem.ListViewSubItem yItem = y.SubItems[m_column];

			// Culture-sensitive and case-sensitive comparison of the cell text.
			int iResult = String.Compare(xItem.Text, yItem.Text);

			if (m_listView.Sorting == SortOrder.Descending)
			{
				// Negating reverses the order. For example, "a" against "b" gives a negative
				// result, which becomes positive.
				iResult *= -1;
			}

			return iResult;
		}
		#endregion
	}
}
