using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace Evdador.Podium.Config
{
	/// <summary>
	/// Orders items by the DateTime stored in a subitem's Tag rather than its displayed text, so
	/// the order does not depend on the short-date format.
	/// </summary>
	class ListViewItemDateTimeComparer : IComparer, IComparer<ListViewItem>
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
		/// This overload compares column 0.
		/// </summary>
		public ListViewItemDateTimeComparer(ListView listView)
		{
			m_column = 0;
			m_listView = listView;
		}
		public ListViewItemDateTimeComparer(int column, ListView listView)
		{
			m_column = column;
			m_listView = listView;
		}
		#endregion
		#region IComparer implementation
		/// <summary>
		/// Implements the comparer for the listview items using date/time order
		/// </summary>
		/// <param name="x">Object to be compared</param>
		/// <param name="y">Object to be compared</param>
		/// <returns>less than 0, 0 or greater than 0 depicting relationship of x to y</returns>
		public int Compare(object x, object y)
		{
			return Compare(x as ListViewItem, y as ListViewItem);
		}
		/// <summary>
		/// Returns a date/time sorting on the listviewitems based on the column
		/// supplied in the constructor
		/// </summary>
		/// <param name="x">first listviewitem to compare</param>
		/// <param name="y">second listviewitem to compare</param>
		/// <returns>less than 0, 0 or greater than 0 depicting relationship between x and y's columns</returns>
		public int  Compare(ListViewItem x, ListViewItem y)
		{
			if (x == null || y == null)
			{
				throw new ArgumentException("ListViewItemDateTimeComparer can only compare ListViewItem classes!");
			}
			ListViewItem.ListViewSubItem xItem = x.SubItems[m_column];
			ListViewItem.ListViewSubItem yItem = y.SubItems[m_column];


			// Both cells must carry a DateTime Tag, as ListPodcast sets for the date column.
			// Otherwise this throws.
			if (!(xItem.Tag is DateTime) || !(yItem.Tag is DateTime))
			{
				throw new ArgumentException("ListViewItemDateTimeComparer can only compare ListViewItem.ListViewSubItem classes of type DateTime!");
			}
			int iResult;
			try
			{
				DateTime xDateTime = (DateTime)xItem.Tag;
				DateTime yDateTime = (DateTime)yItem.Tag;
				// DateTime.Compare compares ticks and ignores Kind.
				iResult = DateTime.Compare(xDateTime, yDateTime);
			}
			catch
			{
				iResult = String.Compare(xItem.Text, yItem.Text);
			}

			if (m_listView.Sorting == SortOrder.Descending)
			{
				// Negating reverses the order. For example, an earlier x gives a negative result,
				// which becomes positive for Descending.
				iResult *= -1;
			}

			return iResult;
		}
		#endregion
	}
}
