/*
 * Keeps the difficulty setting in Configuration.xml in the application's startup folder.
 * LoadConfiguration first writes a default file holding one easy-level entry if none exists, then
 * always deserializes the file. SaveConfiguration overwrites it with the current object.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Xceed.Grid.Samples
{
  public class ConfigurationInfo
  {
    //
    // Member variable declarations
    //
    [XmlAttribute( "difficultyLevel" )]
    public DifficultyLevelEnum DifficultyLevel = DifficultyLevelEnum.DifficultyLevelEasy;

    public ConfigurationInfo()
    {
    }
  }

  public class ConfigurationData
  {
    [XmlArrayItem( "ConfigInfo" )]
    public ConfigurationInfo[] ConfigInfo;

    public ConfigurationData()
    {
    }

    static public ConfigurationData LoadConfiguration()
    {
      // See if file configuration exists
      if( File.Exists( Path.Combine( Application.StartupPath, "Configuration.xml" ) ) == false )
      {
        // The temporary object exists only to write the default file, which is then read back
        // below like any other file.
        ConfigurationData initialConfiguration = new ConfigurationData();
        initialConfiguration.CreateFile();
      }

      using( FileStream dataFile = new FileStream( Path.Combine( Application.StartupPath, "Configuration.xml" ), FileMode.Open, FileAccess.Read ) )
      {
        XmlSerializer xmlSerializer = new XmlSerializer( typeof( ConfigurationData ) );
        return ( ConfigurationData ) xmlSerializer.Deserialize( dataFile );
      }
    }

    public void SaveConfiguration()
    {
      // FileMode.Create replaces any existing file.
      using( FileStream dataFile = new FileStream( Path.Combine( Application.StartupPath, "Configuration.xml" ), FileMode.Create, FileAccess.Write ) )
      {
        XmlSerializer xmlSerializer = new XmlSerializer( typeof( ConfigurationData ) );
        xmlSerializer.Serialize( dataFile, this );
      }
    }

    private void CreateFile()
    {
      // The default configuration holds exactly one entry, set to easy difficulty.
      ConfigInfo = new ConfigurationInfo[ 1 ];

      for( int i = 0; i < ConfigInfo.Length; i++ )
      {
        ConfigInfo[ i ] = new ConfigurationInfo();
      }

      SaveConfiguration();
    }

  }
}
