/*
 * Key, index and position of one column, sorted by Position.
 */
namespace Velletec.Library.Grid
{

	internal struct ColumnToSearchInfo
	{

		public string Key;
		public int Index;
		public int Position;

	} //struct ColumnToSearchInfo

}
