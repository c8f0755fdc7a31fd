/*
 * Contract for storing grid layouts as serialized strings, keyed by data source, user and layout
 * name.
 */
namespace Velletec.Library.Grid
{

	public interface ILayoutProvider
	{

		bool Save(string dataSourceID, string userID, string layoutName, string serializedLayout);

		bool Delete(string dataSourceID, string userID, string layoutName);

		string Load(string dataSourceID, string userID, string layoutName);

		string[] GetItemsList(string dataSourceID, string userID);

	} //interface ILayoutProvider

}
