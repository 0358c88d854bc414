/*
 * Describes one block (hits left, picture, type and points) and a level made of rows of blocks,
 * both read and written as XML with XmlSerializer. The attributes set how properties appear in a
 * PropertyGrid and the XML attribute names. Levels load from an embedded empty-level resource or
 * from a file path, and save by overwriting a file.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Xceed.Grid.Samples
{
  public class BlockInfo
  {
    private int           m_nbHit         = 0;
    private BlockPictureEnum  m_blockPicture  = BlockPictureEnum.None;
    private BlockTypeEnum m_blockType       = BlockTypeEnum.NormalBlock;
    private int           m_blockPointValue = 0;

    public BlockInfo()
    {
    }

    public BlockInfo( BlockInfo template )
    {
      // Copies all four fields one by one. The template must not be null.
      m_blockPicture  = template.m_blockPicture;
      m_blockPointValue = template.m_blockPointValue;
      m_blockType     = template.m_blockType;
      m_nbHit         = template.m_nbHit;
    }

    /// <summary>
    /// With DefaultValue, XmlSerializer leaves out the attribute when the value equals the default.
    /// </summary>
    [DefaultValue( 0 )]
    [Category( "Block appearance" )]
    [Description( "Get/Set the number of time the block needs to be hit before it is destroyed" )]
    [XmlAttribute( "nbHit" )]
    public int NbHit
    {
      get
      {
        return m_nbHit;
      }

      set
      {
        // BlockCell.Hit decrements this value, and zero means a normal block is gone.
        m_nbHit = value;
      }
    }

    [DefaultValue( BlockPictureEnum.None )]
    [Category( "Block appearance" )]
    [Description( "Get/Set the picture to show for the block" )]
    [XmlAttribute( "blockPicture" )]
    public BlockPictureEnum BlockPicture
    {
      get
      {
        return m_blockPicture;
      }

      set
      {
        // The member name doubles as the key in BlockCell's image table.
        m_blockPicture = value;
      }
    }

    [DefaultValue( BlockTypeEnum.NormalBlock )]
    [Category( "Block appearance" )]
    [Description( "Get/Set the block type" )]
    [XmlAttribute( "blockType" )]
    public BlockTypeEnum BlockType
    {
      get
      {
        return m_blockType;
      }

      set
      {
        m_blockType = value;
      }
    }

    /// <summary>
    /// Ball multiplies this value by its speed factor before reporting it.
    /// </summary>
    [DefaultValue( 0 )]
    [Category( "Block appearance" )]
    [Description( "Get/Set the number point earned when the block is destroyed" )]
    [XmlAttribute( "blockPointValue" )]
    public int BlockPointValue
    {
      get
      {
        return m_blockPointValue;
      }

      set
      {
        m_blockPointValue = value;
      }
    }
  }

  public class LevelData
  {
    public LevelData()
    {
    }

    static public LevelData LoadEmptyLevel()
    {
      const string manifestResourceLocation = "Xceed.Grid.Samples.Resources.Levels.LevelEmpty.xml";

      // If no resource has this name, the stream is null and deserialization fails.
      System.IO.Stream xmlStream = typeof( LevelData ).Assembly.GetManifestResourceStream( manifestResourceLocation );

      using( xmlStream )
      {
        System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( typeof( LevelData ) );
        return ( LevelData ) xmlSerializer.Deserialize( xmlStream );

      }
    }

    static public LevelData LoadLevel( string levelPath )
    {
      // FileMode.Open throws if the file does not exist.
      using( System.IO.FileStream dataFile = new System.IO.FileStream( levelPath, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
      {
        System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( typeof( LevelData ) );
        return ( LevelData ) xmlSerializer.Deserialize( dataFile );
      }
    }

    public void SaveLevel( string levelPath )
    {
      // FileMode.Create replaces any existing file.
      using( System.IO.FileStream dataFile = new System.IO.FileStream( levelPath, System.IO.FileMode.Create, System.IO.FileAccess.Write ) )
      {
        System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( typeof( LevelData ) );
        xmlSerializer.Serialize( dataFile, this );
      }
    }

    /// <summary>
    /// Each inner array is one row of blocks, written as a "Line" element.
    /// </summary>
    [XmlArrayItem( "Line" )]
    public BlockInfo[][] Lines;
  }
}
