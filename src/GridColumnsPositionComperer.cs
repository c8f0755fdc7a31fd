/*
 * Orders GridEX columns by their Position value, so sorting a list of columns with this comparer
 * puts them in display order.
 */
using System;
using System.Collections;

using Janus.Windows.GridEX;

namespace Velletec.Library.Grid {
    /// <summary>
    /// Internal feature of program. Do not use!
    /// </summary>
    internal class GridColumnsPositionComperer : System.Collections.IComparer {
        public GridColumnsPositionComperer() {
        }
        public int Compare(object x, object y) {
            // A null argument also fails the is test, so it throws the same exception as a
            // non-column argument.
            if(!(x is GridEXColumn) || !(y is GridEXColumn)) {
                throw new ArgumentException("Argument invalid type.");
            }

            GridEXColumn column1 = (GridEXColumn)x;
            GridEXColumn column2 = (GridEXColumn)y;

            // For example, positions 2 and 5 give -1, which places the first column before the
            // second.
            if(column1.Position < column2.Position) {
                return -1;
            } else if(column1.Position > column2.Position) {
                return 1;
            } else {
                return 0;
            }
        }

    }
}
