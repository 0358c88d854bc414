using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Root of LevelsDefinition.xml; only the levelsDefinition array is serialized, while the level
  /// counters are ignored by XmlSerializer.
  /// </summary>
  public class LevelsManager
  {
    public LevelsManager()
    {
    }

    #region Properties

    [XmlIgnore()]
    public int CurrentLevel
    {
      get
      {
        return m_currentLevel;
      }
      set
      {
        // Set as a 1-based level number but stored 0-based: setting 3 makes the getter return 2
        // and LoadNextLevel load the third entry.
        m_currentLevel = value - 1;
      }
    }

    [XmlIgnore()]
    public int MaxLevel
    {
      get
      {
        // Entry count, so 10 for a file created on first run.
        return levelsDefinition.Length;
      }
    }

    [XmlIgnore()]
    public int MinLevel
    {
      get
      {
        return 1;
      }
    }

    #endregion

    #region Methods

    // Loads the levels defined in the xml to include in the game.
    public static LevelsManager LoadLevelsDefinition()
    {
      // On first run the definition file and the level files are written to disk before being read
      // back below.
      if( !File.Exists( Path.Combine( Application.StartupPath, "LevelsDefinition.xml" ) ) )
      {
        LevelsManager levelsManager = new LevelsManager();
        levelsManager.CreateLevelsDefinitionFile();
      }

      using( FileStream stream = new FileStream( Path.Combine( Application.StartupPath, "LevelsDefinition.xml" ),
                              FileMode.Open, FileAccess.Read ) )
      {
        XmlSerializer serializer = new XmlSerializer( typeof( LevelsManager ) );
        return (LevelsManager)serializer.Deserialize( stream );
      }
    }

    // Loads the first level.
    public LevelData LoadLevel( string levelPath )
    {
      return LevelData.LoadLevel( levelPath );
    }

    // Loads the next level.
    public LevelData LoadNextLevel()
    {
      // Loads the entry at the current index and then advances it; once the index reaches MaxLevel
      // the array access throws IndexOutOfRangeException, so callers must stop there.
      LevelData levelData = LevelData.LoadLevel( levelsDefinition[m_currentLevel].LevelFilePath +
        levelsDefinition[m_currentLevel].LevelFileName );
      m_currentLevel++;
      return levelData;
    }

    // Saves the levels to include in the game.
    public void SaveLevelsDefinition()
    {
      // FileMode.Create replaces any existing definition file.
      using( FileStream stream = new FileStream( Path.Combine( Application.StartupPath, "LevelsDefinition.xml" ),
               FileMode.Create, FileAccess.Write ) )
      {
        XmlSerializer serializer = new XmlSerializer( typeof( LevelsManager ) );
        serializer.Serialize( stream, this );
      }
    }
  
    // For the first time of the execution of the demo, a Levels folder
    // is created in the executable path with the levels required and
    // the LevelsDefinition file is created as well.
    private void CreateLevelsDefinitionFile()
    {
      // Ten entries, matching the embedded resources Level1.xml to Level10.xml.
      levelsDefinition = new LevelsDefinition[ 10 ];

      string levelFilePath = Path.Combine( Application.StartupPath, "Levels" ) + Path.DirectorySeparatorChar;

      for( int i = 0; i < levelsDefinition.Length; i++ )
      {
        levelsDefinition[ i ] = new LevelsDefinition( levelFilePath,
          "Level" + Convert.ToString( i + 1 ) + ".xml" );
      }
      
      // The definition file is saved first; CreateLevelsFiles then writes each level to the path
      // and name stored in these entries.
      SaveLevelsDefinition();
      CreateLevelsFiles();
    }

    private void CreateLevelsFiles()
    {
      string levelFilePath = Path.Combine( Application.StartupPath, "Levels" ) + Path.DirectorySeparatorChar;

      if( !Directory.Exists( levelFilePath ) )
      {
        Directory.CreateDirectory( levelFilePath );
      }

      for( int i = 0; i < levelsDefinition.Length; i++ )
      {
        // The resource number must match the entry index plus one; a missing resource returns a
        // null stream and StreamReader throws ArgumentNullException.
        string resourceName = @"Xceed.Grid.Samples.Resources.Levels." +
          "Level" + Convert.ToString( i + 1 ) + ".xml";

        StreamReader streamReader = new StreamReader( typeof( Arkanoid ).Assembly.GetManifestResourceStream( resourceName ) );

        string infoLevelLines = streamReader.ReadToEnd();

        // An existing level file of the same name is overwritten.
        StreamWriter streamWriter = new StreamWriter( levelsDefinition[ i ].LevelFilePath +
          levelsDefinition[ i ].LevelFileName );
        streamWriter.Write( infoLevelLines );

        streamReader.Close();
        streamWriter.Close();
      }
    }
    #endregion

    // Stores the paths to include in the game.
    [XmlArrayItem( "levelsFiles" )]
    public LevelsDefinition[] levelsDefinition;
    // Stores the current level being played.
    private int m_currentLevel;
  } // LevelsManager
} // namespace Xceed.Grid.Samples
