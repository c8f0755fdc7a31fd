using System;
using System.Collections;

using Janus.Windows.GridEX;

namespace Velletec.Library.Grid {
    /// <summary>
    /// A collection that stores column objects.
    /// </summary>
    public class InvisibleColumnsCollection : System.Collections.ICollection {

        /// <summary>
        /// Internal collection of invisible columns.
        /// </summary>
        private ArrayList _invisibleColumns = new ArrayList();

        #region ICollection Members

        public bool IsSynchronized {
            get { return false; }
        }

        public int Count {
            get { return _invisibleColumns.Count; }
        }

        public void CopyTo(Array array, int index) {
            _invisibleColumns.CopyTo(array, index);
        }

        public object SyncRoot {
            get { return _invisibleColumns.SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator() {
            return _invisibleColumns.GetEnumerator();
        }

        #endregion

        #region IList Members

        public bool IsReadOnly {
            get { return _invisibleColumns.IsReadOnly; }
        }

        public GridEXColumn this[int index] {
            get { return (GridEXColumn)_invisibleColumns[index]; }
            set { _invisibleColumns[index] = value; }
        }

        /// <summary>
        /// Adds the specified column to the collection. Returns index of added column.
        /// </summary>
        public int Add(GridEXColumn column) {
            // A column is stored at most once. Adding it again returns its current index and
            // leaves its Visible and ShowInFieldChooser settings as they are.
            if(!_invisibleColumns.Contains(column)) {
                // The column is hidden and removed from the field chooser, so the user cannot show
                // it while it is in this collection.
                column.Visible = false;
                column.ShowInFieldChooser = false;
                return _invisibleColumns.Add(column);
            } else {
                return _invisibleColumns.IndexOf(column);
            }
        }

        /// <summary>
        /// Adds the specified columns to the collection.
        /// </summary>
        public void AddRange(GridEXColumn[] columns) {
            for(int i = 0; i < columns.Length; i++) {
                // Same rule as Add for each element. A column repeated within the array is added
                // only once.
                if(!_invisibleColumns.Contains(columns[i])) {
                    columns[i].Visible = false;
                    columns[i].ShowInFieldChooser = false;
                    _invisibleColumns.Add(columns[i]);
                }
            }
        }

        /// <summary>
        /// Removes the column at the specified index from the collection.
        /// </summary>
        public void RemoveAt(int index) {
            ((GridEXColumn)_invisibleColumns[index]).ShowInFieldChooser = true;
            // Only ShowInFieldChooser is restored. Visible stays false, so the column becomes
            // available in the field chooser but is not shown.
            _invisibleColumns.RemoveAt(index);
        }

        /// <summary>
        /// Removes the specified column from the collection.
        /// </summary>
        public void Remove(GridEXColumn column) {
            // The flag is restored even if the column was never in the collection.
            column.ShowInFieldChooser = true;
            _invisibleColumns.Remove(column);
        }

        /// <summary>
        /// Determines if the specified column is in the collection.
        /// </summary>
        public bool Contains(GridEXColumn column) {
            return _invisibleColumns.Contains(column);
        }

        /// <summary>
        /// Removes all columns from the collection.
        /// </summary>
        public void Clear() {
            // Flags are restored before Clear, because afterwards the columns can no longer be
            // reached.
            for (int i = 0; i < _invisibleColumns.Count; i++) {
                ((GridEXColumn)_invisibleColumns[i]).ShowInFieldChooser = true;
            }

            _invisibleColumns.Clear();
        }

        /// <summary>
        /// Returns the index of the specified column.
        /// </summary>
        public int IndexOf(GridEXColumn column) {
            return _invisibleColumns.IndexOf(column);
        }
        
        public bool IsFixedSize {
            get { return _invisibleColumns.IsFixedSize; }
        }

        #endregion
    }
}
