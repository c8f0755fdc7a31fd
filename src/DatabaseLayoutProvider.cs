/*
 * Stores named grid layouts in a SQL Server table. Each row holds an id, a data source, a user, a
 * layout name and the layout text. Every method shares one connection, one command, one adapter
 * and one data set. Each call clears the command's parameters and replaces its text before use,
 * and closes the connection when done. Save first calls Load, then in the update case calls
 * GetIDOfReccord, and only then sets up its own command. The other public methods are independent
 * of one another.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace Velletec.Library.Grid
{
  public class DatabaseLayoutProvider : ILayoutProvider
  {
    private string _connectionString = "";
    private string _tableName = "";

    private SqlConnection _connection = new SqlConnection();
    private SqlCommand _command = new SqlCommand();
    private SqlDataAdapter _adapter = new SqlDataAdapter();
    private DataSet _dataSet = new DataSet();

    /// <summary>
    /// The order here must match the table's physical column order. INSERT supplies values by
    /// position, and GetItemsList reads the layout name by position 3.
    /// </summary>
    private string[] _columns = { "id", "dataSourceID", "userID", "layoutName", "layout" };
    private int _idIndex = 0;
    private int _dataSourceIndex = 1;
    private int _userIndex = 2;
    private int _layoutNameIndex = 3;
    private int _layoutIndex = 4;

    public DatabaseLayoutProvider(string connectionString, string tableName)
    {
      _connectionString = connectionString;
      _tableName = tableName;

      _connection.ConnectionString = _connectionString;
      _command.Connection = _connection;
    }

    private void AddParameter(string name, string value)
    {
      // A null argument is stored and matched as an empty string, so null and "" behave the same
      // in every query.
      _command.Parameters.AddWithValue(name, (object)value ?? string.Empty);
    }

    public bool TestConnection()
    {
      try
      {
        _connection.Open();
      }
      catch (System.Exception)
      {
        return false;
      }
      finally
      {
        _connection.Close();
      }
      return true;
    }

    public bool TestTable()
    {
      // Returns false without querying when the connection cannot be opened.
      if (!TestConnection()) return false;

      _command.CommandText = "SELECT * FROM " + _tableName;
      _adapter.SelectCommand = _command;
      try
      {
        _dataSet.Tables.Clear();
        _adapter.Fill(_dataSet);
      }
      catch
      {
        return false;
      }
      // The table passes only if every name in _columns exists as a column. The column order is
      // not checked.
      if (_dataSet.Tables.Count != 1) return false;
      for (int i = 0; i < _columns.Length; i++)
      {
        if (!_dataSet.Tables[0].Columns.Contains(_columns[i])) return false;
      }
      return true;
    }

    public bool Save(string dataSourceID, string userID, string layoutName, string serializedLayout)
    {
      int rows = 0;
      // Load reuses the shared command and closes the connection. The command text and parameters
      // are therefore rebuilt in both branches below.
      if (Load(dataSourceID, userID, layoutName) == null)
      {
        // The INSERT has no column list, so the table's columns must be ordered as id, data
        // source, user, layout name, layout. The id comes from NEWID().
        _command.CommandText = string.Format(
          "INSERT {0} VALUES (NEWID(), @dataSourceID, @userID, @layoutName, @layout)",
          _tableName
          );
        _command.Parameters.Clear();
      }
      else
      {
        // A matching row is known to exist here. GetIDOfReccord's ExecuteScalar therefore returns
        // a value instead of null.
        string id = GetIDOfReccord(dataSourceID, userID, layoutName);
        _command.CommandText = string.Format
          (
          "UPDATE {0} SET {1}=@dataSourceID, {2}=@userID, {3}=@layoutName, {4}=@layout WHERE {5}=@id",
            _tableName,
            _columns[_dataSourceIndex],
            _columns[_userIndex],
            _columns[_layoutNameIndex],
            _columns[_layoutIndex],
            _columns[_idIndex]
          );
        _command.Parameters.Clear();
        AddParameter("@id", id);
      }
      AddParameter("@dataSourceID", dataSourceID);
      AddParameter("@userID", userID);
      AddParameter("@layoutName", layoutName);
      AddParameter("@layout", serializedLayout);
      if (_connection.State != ConnectionState.Open) _connection.Open();
      try
      {
        // Any database error leaves rows at 0, so Save reports false instead of throwing.
        rows = _command.ExecuteNonQuery();
      }
      catch (System.Exception)
      {
      }
      _connection.Close();
      // ExecuteNonQuery returns the affected row count, so true means at least one row was
      // inserted or updated.
      if (rows > 0) return true;
      else return false;
    }

    public bool Delete(string dataSourceID, string userID, string layoutName)
    {
      if (_connection.State != ConnectionState.Open) _connection.Open();
      _command.CommandText = string.Format
        (
          "DELETE FROM {0} WHERE {1}=@dataSourceID AND {2}=@userID AND {3}=@layoutName",
          _tableName,
          _columns[_dataSourceIndex],
          _columns[_userIndex],
          _columns[_layoutNameIndex]
        );
      _command.Parameters.Clear();
      AddParameter("@dataSourceID", dataSourceID);
      AddParameter("@userID", userID);
      AddParameter("@layoutName", layoutName);
      int rows = 0;
      try
      {
        rows = _command.ExecuteNonQuery();
      }
      finally
      {
        _connection.Close();
      }
      // Returns false when no row matched. Unlike Save, database errors propagate to the caller
      // after the connection is closed.
      if (rows > 0) return true;
      else return false;
    }

    public string Load(string dataSourceID, string userID, string layoutName)
    {
      object result = null;
      if (_connection.State != ConnectionState.Open) _connection.Open();
      _command.CommandText = string.Format
        (
          "SELECT {0} FROM {1} WHERE {2}=@dataSourceID AND {3}=@userID AND {4}=@layoutName",
          _columns[_layoutIndex],
          _tableName,
          _columns[_dataSourceIndex],
          _columns[_userIndex],
          _columns[_layoutNameIndex]
        );
      _command.Parameters.Clear();
      AddParameter("@dataSourceID", dataSourceID);
      AddParameter("@userID", userID);
      AddParameter("@layoutName", layoutName);
      try
      {
        // ExecuteScalar returns the first column of the first row, or null when no row matches. In
        // that case Load returns null, which Save uses to choose between INSERT and UPDATE.
        result = _command.ExecuteScalar();
      }
      finally
      {
        _connection.Close();
      }
      if (result != null) return result.ToString();
      else return null;
    }

    public string[] GetItemsList(string dataSourceID, string userID)
    {
      ArrayList results = new ArrayList();
      _command.CommandText = string.Format
        (
          "SELECT * FROM {0} WHERE {1}=@dataSourceID AND {2}=@userID",
          _tableName,
          _columns[_dataSourceIndex],
          _columns[_userIndex]
        );
      _command.Parameters.Clear();
      AddParameter("@dataSourceID", dataSourceID);
      AddParameter("@userID", userID);
      _adapter.SelectCommand = _command;
      _dataSet.Tables.Clear();
      // The adapter opens and closes the connection itself during Fill. That is why this method
      // does not open it.
      _adapter.Fill(_dataSet);
      for (int i = 0; i < _dataSet.Tables[0].Rows.Count; i++)
      {
        // Reads by position 3, the layout name, from the SELECT * result. Duplicate names are
        // kept.
        results.Add(_dataSet.Tables[0].Rows[i][_layoutNameIndex].ToString());
      }
      return (string[])results.ToArray(typeof(string));
    }

    protected string GetIDOfReccord(string dataSourceID, string userID, string layoutName)
    {
      _command.CommandText = string.Format
        (
          "SELECT {0} FROM {1} WHERE {2}=@dataSourceID AND {3}=@userID AND {4}=@layoutName",
          _columns[_idIndex],
          _tableName,
          _columns[_dataSourceIndex],
          _columns[_userIndex],
          _columns[_layoutNameIndex]
        );
      _command.Parameters.Clear();
      AddParameter("@dataSourceID", dataSourceID);
      AddParameter("@userID", userID);
      AddParameter("@layoutName", layoutName);
      if (_connection.State != ConnectionState.Open) _connection.Open();
      try
      {
        // Returns the id of the first matching row as text.
        return _command.ExecuteScalar().ToString();
      }
      finally
      {
        _connection.Close();
      }
    }
  }
}
