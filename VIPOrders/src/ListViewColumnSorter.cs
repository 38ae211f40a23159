/*
 * Compares two ListView items by the text of one column. It compares as numbers when both texts
 * parse as decimals once commas are removed, and by current-culture text otherwise, and reverses
 * the result for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace VIPOrders
{
	/// <summary>Sorts ListView items by the text of SortColumn, as numbers where both texts are numbers.</summary>
	public class ListViewColumnSorter : IComparer
	{
		public int SortColumn = 0;
		public SortOrder Order = SortOrder.None;

		public int Compare(object x, object y)
		{
			if (Order == SortOrder.None) return 0;
			string a = text((ListViewItem)x);
			string b = text((ListViewItem)y);
			decimal na, nb;
			// "1,200" sorts after "950" as 1200 against 950, where text order would put it first.
			int result = decimal.TryParse(a.Replace(",", ""), out na) && decimal.TryParse(b.Replace(",", ""), out nb)
				? na.CompareTo(nb) : string.Compare(a, b, StringComparison.CurrentCulture);
			return Order == SortOrder.Descending ? -result : result;
		}

		private string text(ListViewItem item)
		{
			// An item with fewer subitems than SortColumn compares as empty text.
			return SortColumn < item.SubItems.Count ? item.SubItems[SortColumn].Text : "";
		}
	}
}
