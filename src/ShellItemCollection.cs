/*
 * Keeps an ordered list of shell items for a view. It offers index access, insertion, removal and
 * a way to clear every item's selection flag. Its in-place sort puts folders before files and
 * orders each group by caption.
 */
using System;
using System.Collections.Generic;

namespace pelmefen.GardaZo
{
    public class ShellItemCollection
    {
        private List<ShellItem> m_items = new List<ShellItem>();

        public ShellItemCollection()
        {
        }

        public int Count
        {
            get { return m_items.Count; }
        }

        public ShellItem this[int index]
        {
            get { return m_items[index]; }
        }

        public void Add(ShellItem si)
        {
            m_items.Add(si);
        }
        public void Clear()
        {
            m_items.Clear();
        }

        /// <summary>
        /// ShellItem does not override Equals, so Contains and IndexOf match items by reference,
        /// not by path.
        /// </summary>
        public bool Contains(ShellItem si)
        {
            return m_items.Contains(si);
        }

        public int IndexOf(ShellItem si)
        {
            return m_items.IndexOf(si);
        }

        public void Sort(SortBy sortBy)
        {
            // List.Sort is unstable, so items with equal captions may change places from one sort
            // to the next.
            if (m_items.Count > 1)
            {
                m_items.Sort(delegate(ShellItem si1, ShellItem si2) {
                    return CompareShells(si1, si2);
                });
            }
        }

        public void Insert(int index, ShellItem si)
        {
            m_items.Insert(index, si);
        }

        public void RemoveAt(int index)
        {
            m_items.RemoveAt(index);
        }

        public void UnselectAll()
        {
            foreach (ShellItem si in m_items)
                si.Selected = false;
        }

        private static int CompareShells(ShellItem i1, ShellItem i2)
        {
            // A null on either side compares as equal instead of throwing, unlike
            // ShellItem.CompareTo.
            if (i1 == null) return 0;
            if (i2 == null) return 0;

            if (i1.IsFolder && i2.IsFolder)
                return i1.Caption.CompareTo(i2.Caption);

            if (!i1.IsFolder && !i2.IsFolder)
                return i1.Caption.CompareTo(i2.Caption);

            if (i1.IsFolder)
                return -1;

            if (i2.IsFolder)
                return 1;

            return 0;
        }
    }
}
