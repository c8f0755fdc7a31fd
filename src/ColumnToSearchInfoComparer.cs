/*
 * Orders ColumnToSearchInfo values by ascending Position for IComparer-based sorts. Both arguments
 * are unboxed, so anything other than a ColumnToSearchInfo throws.
 */
namespace Velletec.Library.Grid
{
	using System.Collections;

	internal class ColumnToSearchInfoComparer : IComparer 
	{

		public int Compare(object x, object y) 
		{
			if (((ColumnToSearchInfo) x).Position > ((ColumnToSearchInfo) y).Position)
			{
				return 1; 
			}
			else if (((ColumnToSearchInfo) x).Position == ((ColumnToSearchInfo) y).Position)
			{
				return 0;
			}
			else if (((ColumnToSearchInfo) x).Position < ((ColumnToSearchInfo) y).Position)
			{
				return -1; 
			}

			return 0;
		}
	}
}
