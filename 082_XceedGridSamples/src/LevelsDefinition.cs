/*
 * Serializable pair of a directory and a file name for one level; XmlSerializer writes both as
 * attributes and uses the parameterless constructor when reading.
 */
using System.Xml.Serialization;

namespace Xceed.Grid.Samples
{
  public class LevelsDefinition
  {
    public LevelsDefinition()
    {
    }

    /// <summary>
    /// Callers join path and name with no separator, so the path should end with one.
    /// </summary>
    public LevelsDefinition( string levelFilePath, string levelFileName )
    {
      this.LevelFilePath = levelFilePath;
      this.LevelFileName = levelFileName;
    }

    [XmlAttribute( "levelFileName" )]
    public string LevelFileName
    {
      get
      {
        return m_levelFileName;
      }
      set
      {
        m_levelFileName = value;
      }
    }

    [XmlAttribute( "levelFilePath" )]
    public string LevelFilePath
    {
      get
      {
        return m_levelFilePath;
      }
      set
      {
        m_levelFilePath = value;
      }
    }

    // Store the file name.
    private string m_levelFileName = string.Empty;
    // Store the file path.
    private string m_levelFilePath = string.Empty;
  } // LevelsDefinition
} // namespace Xceed.Grid.Samples
