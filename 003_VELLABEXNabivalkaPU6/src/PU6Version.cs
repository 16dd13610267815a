/*
 * Reads the database and dictionaries versions through VersionDB when constructed and pairs them
 * with a fixed code version; only DictionariesVersion can be changed afterwards.
 */
using VELLABEX.Nabivalka.PU6.DAL.Client;

namespace VELLABEX.Nabivalka.PU6
{
  public class PU6Version
  {
    public string CodeVersion { get; private set; }
    public string DbVersion { get; private set; }
    public string DictionariesVersion { get; set; }

    public PU6Version()
    {
      var versionDB = new VersionDB();

      DbVersion = versionDB.GetDbVersion();
      DictionariesVersion = versionDB.GetDictionariesVersion();
      CodeVersion = "6.4.1";
    }
  }
}
