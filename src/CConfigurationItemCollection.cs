/*
 * Named configuration item that holds other items keyed by name in a Hashtable, so collections can
 * nest inside one another. Items arrive either all at once through the public constructor or one
 * by one through AddItem, which the parser uses. Both paths refuse null items and duplicate names,
 * and both lock the table's SyncRoot while writing. Reading goes through Count, enumeration,
 * CopyTo, the name indexer and the two Contains overloads.
 */
using System;
using System.Collections;

namespace ZenbeFen.WinForms.Configuration
{
    public class CConfigurationItemCollection : CConfigurationItem, ICollection
    {
        #region Instance fields

        /// <summary>
        /// Keys are item names, compared case-sensitively by the default comparer, and values are
        /// the items. Enumeration follows hash order, not insertion order.
        /// </summary>
        private Hashtable _htItems;

        #endregion

        #region Public constructors

        public CConfigurationItemCollection(string strName, CConfigurationItem[] pItems)
            : this(strName)
        {
            if (pItems == null)
            {
                throw new ArgumentNullException("pItems");
            }

            // Both roots stay locked while copying. A null or duplicate at index i throws after
            // the items before i were added, but the constructor then fails, so the half-filled
            // object is never handed out.
            lock (pItems.SyncRoot)
            {
                lock (_htItems.SyncRoot)
                {
                    for (int i = 0; i < pItems.Length; i++)
                    {
                        if (pItems[i] == null)
                        {
                            throw new ArgumentException(
                                string.Format("The argument with index {0} is null.", i), "pItems");
                        }
                        if (_htItems.ContainsKey(pItems[i].Name))
                        {
                            throw new ArgumentException(string.Format(
                                "The argument with index {0} has a duplicate name in the collection.", i), "pItems");
                        }
                        _htItems.Add(pItems[i].Name, pItems[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Starts empty for the parser, which then fills it through AddItem.
        /// </summary>
        internal CConfigurationItemCollection(string strName)
            : base(strName)
        {
            _htItems = new Hashtable();
        }

        #endregion

        #region Internal methods

        internal void AddItem(CConfigurationItem pItem)
        {
            if (pItem == null)
            {
                throw new ArgumentNullException("pItem");
            }
            if (pItem == this)
            {
                throw new InvalidOperationException("The collection can not be added to itself.");
            }

            lock (_htItems.SyncRoot)
            {
                if (_htItems.ContainsKey(pItem.Name))
                {
                    throw new ArgumentException(string.Format(
                        "The collection already contains an item with name: {0}.", pItem.Name), "pItem");
                }
                _htItems.Add(pItem.Name, pItem);
            }
        }

        #endregion

        #region Implement ICollection members

        public bool IsSynchronized
        {
            get
            {
                return _htItems.IsSynchronized;
            }
        }

        public int Count
        {
            get
            {
                return _htItems.Count;
            }
        }

        /// <summary>
        /// Copies the items, not their names, in the table's enumeration order.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            _htItems.Values.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return _htItems.SyncRoot;
            }
        }

        #endregion

        #region Implement IEnumerable members

        public IEnumerator GetEnumerator()
        {
            return _htItems.Values.GetEnumerator();
        }

        #endregion

        #region Public members

        public CConfigurationItem this[string strItemName]
        {
            get
            {
                // An unknown name gives null, because the Hashtable indexer returns null for a
                // missing key.
                return _htItems[strItemName] as CConfigurationItem;
            }
        }

        public bool Contains(CConfigurationItem pItem)
        {
            // Searches by value with a linear scan using Equals, unlike the name overload, which
            // is a hash lookup.
            return _htItems.ContainsValue(pItem);
        }

        public bool Contains(string strItemName)
        {
            return _htItems.ContainsKey(strItemName);
        }

        #endregion
    }
}
