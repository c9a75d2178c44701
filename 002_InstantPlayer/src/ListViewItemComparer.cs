using System;
using System.Collections;
using System.Windows.Forms;

namespace InstantPlayer
{
    /// <summary>
    /// Sorts list view items by the text of one column, "asc" or "desc".
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int col;
        private string order;

        public ListViewItemComparer(int column, string order)
        {
            this.col = column;
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            int result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
            return (order == "desc") ? -result : result;
        }
    }
}
