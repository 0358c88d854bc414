/*
 * Keeps a high-score table in an XML file beside the application executable, reading and writing
 * it with XmlSerializer. Loading first seeds a missing file with five blank entries, then always
 * deserializes from disk.
 */
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace Xceed.Grid.Samples
{
  public class HighScoreInfo
  {
    [XmlAttribute("score")]
    public int Score;

    [XmlAttribute("difficultyLevel")]
    public DifficultyLevelEnum DifficultyLevel;

    [XmlAttribute("playerName")]
    public string PlayerName = "";
  }

  public class HighScoreData
  {
    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to build instances while
    /// deserializing.
    /// </summary>
    public HighScoreData()
    {
    }

    [XmlArrayItem("HighScoreEntry")]
    public HighScoreInfo[] HighScoreEntries;

    public static HighScoreData LoadHighScore()
    {
      if( !File.Exists( Path.Combine( Application.StartupPath, "HighScores.xml" ) ) )
      {
        // This seeding instance is only used to write the file; the caller gets the copy read back
        // below.
        HighScoreData highScoreData = new HighScoreData();
        highScoreData.CreateFile();
      }

      using( FileStream stream = new FileStream( Path.Combine( Application.StartupPath, "HighScores.xml" ), FileMode.Open, FileAccess.Read ) )
      {
        XmlSerializer serializer = new XmlSerializer( typeof( HighScoreData ) );
        return ( HighScoreData )serializer.Deserialize( stream );
      }
    }

    public void SaveHighScore()
    {
      // FileMode.Create truncates any existing file, so each save rewrites the whole table.
      using( FileStream stream = new FileStream( Path.Combine( Application.StartupPath, "HighScores.xml" ), FileMode.Create, FileAccess.Write ) )
      {
        XmlSerializer serializer = new XmlSerializer( typeof( HighScoreData ) );
        serializer.Serialize( stream, this );
      }
    }

    private void CreateFile()
    {
      // Each blank entry has score 0, the enum's default level and an empty player name.
      HighScoreEntries = new HighScoreInfo[ 5 ];
      for( int i = 0; i < HighScoreEntries.Length; i++ )
      {
        HighScoreEntries[ i ] = new HighScoreInfo();
      }
      this.SaveHighScore();
    }
  }
}
