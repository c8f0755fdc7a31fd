/*
 * Stores each layout as an XML file in the application startup folder. The file name is built by
 * joining user, data source and layout name with a fixed suffix. Subclasses can override the
 * prefix and suffix methods to move or rename the files.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace Velletec.Library.Grid
{
  public class DefaultLayoutProvider : ILayoutProvider
  {
    private string pathPrefix = Application.StartupPath + @"\";
    private string pathSufix = ".sgcsettings";

    public DefaultLayoutProvider()
    {
    }

    protected virtual string GetPathPrefix()
    {
      return pathPrefix;
    }

    protected virtual string GetPathSufix()
    {
      return pathSufix;
    }

    #region ILayoutProvider Members

    public bool Save(string dataSourceID, string userID, string layoutName, string serializedLayout)
    {
      // Parts are joined with no separator. For user "u1", data source "ds" and layout "Main", the
      // file is prefix + "u1dsMain.sgcsettings".
      string path = GetPathPrefix() + userID + dataSourceID + layoutName + GetPathSufix();

      try
      {
        XmlDocument layout = new XmlDocument();
        layout.XmlResolver = null;
        // Invalid XML throws here, so Save returns false and no file is written.
        layout.LoadXml(serializedLayout);
        layout.Save(path);
      }
      catch (System.Exception)
      {
        return false;
      }
      return true;
    }

    public bool Delete(string dataSourceID, string userID, string layoutName)
    {
      string path = GetPathPrefix() + userID + dataSourceID + layoutName + GetPathSufix();
      try
      {
        File.Delete(path);
      }
      catch (System.Exception)
      {
        return false;
      }
      return true;
    }

    public string Load(string dataSourceID, string userID, string layoutName)
    {
      string path = GetPathPrefix() + userID + dataSourceID + layoutName + GetPathSufix();
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      // A missing or unreadable file throws to the caller. Unlike Save and Delete, Load does not
      // catch.
      doc.Load(path);
      return doc.InnerXml;
    }

    public string[] GetItemsList(string dataSourceID, string userID)
    {
      string[] items = Directory.GetFiles(GetPathPrefix(),
                                    userID + dataSourceID + "*" + GetPathSufix());
      string[] sItems = new string[items.Length];
      for (int i = 0; i < sItems.Length; i++)
      {
        // Strips the user and data source prefix by length. For "u1dsMain.sgcsettings", 4
        // characters are removed, leaving "Main".
        sItems[i] = Path.GetFileNameWithoutExtension(items[i])
                    .Remove(0, dataSourceID.Length + userID.Length);
      }
      return sItems;
    }

    #endregion

  }
}
