/*
 * Holds ten boolean locks for a picture shape and serializes them as a single picLocks XML
 * element. Each setter changes its field and raises a shared dirty flag only when the value
 * actually differs, and IsDirty and SetIsDirty let the owner read and reset that flag. Write emits
 * only the locks that are true, Read applies only the attributes it finds, and HaveALock reports
 * whether any lock is set. Clone copies all ten flags into a new instance.
 */
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents the PictureLocks of a ShapeProperties.
  /// If these properties are set to true, their corresponding action on the Shape will not be allowed.
  /// </summary>
  public class PictureLocks
  {
    /// <summary>
    /// The constructor is internal, so instances come only from this assembly; every lock starts
    /// false and the object starts clean.
    /// </summary>
    internal PictureLocks()
    { }

    public bool NoAdjustHandles
    {
      get
      {
        return m_noAdjustHandles;
      }
      set
      {
        // The comparison keeps a redundant assignment from marking the object dirty; the other
        // nine setters follow the same pattern.
        if( m_noAdjustHandles != value )
        {
          m_noAdjustHandles = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoChangeArrowheads
    {
      get
      {
        return m_noChangeArrowheads;
      }
      set
      {
        if( m_noChangeArrowheads != value )
        {
          m_noChangeArrowheads = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoChangeAspect
    {
      get
      {
        return m_noChangeAspect;
      }
      set
      {
        if( m_noChangeAspect != value )
        {
          m_noChangeAspect = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoChangeShapeType
    {
      get
      {
        return m_noChangeShapeType;
      }
      set
      {
        if( m_noChangeShapeType != value )
        {
          m_noChangeShapeType = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoCrop
    {
      get
      {
        return m_noCrop;
      }
      set
      {
        if( m_noCrop != value )
        {
          m_noCrop = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoEditPoints
    {
      get
      {
        return m_noEditPoints;
      }
      set
      {
        if( m_noEditPoints != value )
        {
          m_noEditPoints = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoGrp
    {
      get
      {
        return m_noGrp;
      }
      set
      {
        if( m_noGrp != value )
        {
          m_noGrp = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoMove
    {
      get
      {
        return m_noMove;
      }
      set
      {
        if( m_noMove != value )
        {
          m_noMove = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoRot
    {
      get
      {
        return m_noRot;
      }
      set
      {
        if( m_noRot != value )
        {
          m_noRot = value;
          m_isDirty = true;
        }
      }
    }

    public bool NoSelect
    {
      get
      {
        return m_noSelect;
      }
      set
      {
        if( m_noSelect != value )
        {
          m_noSelect = value;
          m_isDirty = true;
        }
      }
    }

    /// <summary>
    /// Returns true as soon as any one of the ten locks is set, and false only when all are off.
    /// </summary>
    internal bool HaveALock()
    {
      return ( this.NoAdjustHandles ||
        this.NoChangeArrowheads ||
        this.NoChangeAspect ||
        this.NoChangeShapeType ||
        this.NoCrop ||
        this.NoEditPoints ||
        this.NoGrp ||
        this.NoMove ||
        this.NoRot ||
        this.NoSelect );
    }

    /// <summary>
    /// Locks that are false are left out rather than written as "0", so an object with no locks set
    /// yields an empty picLocks element in the namespace of Workbook.a.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "picLocks", Workbook.a.NamespaceName );

      if( this.NoAdjustHandles )
        xmlWriter.WriteAttributeString( "noAdjustHandles", "1" );

      if( this.NoChangeArrowheads )
        xmlWriter.WriteAttributeString( "noChangeArrowheads", "1" );

      if( this.NoChangeAspect )
        xmlWriter.WriteAttributeString( "noChangeAspect", "1" );

      if( this.NoChangeShapeType )
        xmlWriter.WriteAttributeString( "noChangeShapeType", "1" );

      if( this.NoCrop )
        xmlWriter.WriteAttributeString( "noCrop", "1" );

      if( this.NoEditPoints )
        xmlWriter.WriteAttributeString( "noEditPoints", "1" );

      if( this.NoGrp )
        xmlWriter.WriteAttributeString( "noGrp", "1" );

      if( this.NoMove )
        xmlWriter.WriteAttributeString( "noMove", "1" );

      if( this.NoRot )
        xmlWriter.WriteAttributeString( "noRot", "1" );

      if( this.NoSelect )
        xmlWriter.WriteAttributeString( "noSelect", "1" );

      xmlWriter.WriteEndElement();
    }


    /// <summary>
    /// Reads attributes of the element the reader is positioned on. A present attribute sets its
    /// lock to true only for the exact text "1"; any other value, such as "true", sets it false. An
    /// absent attribute leaves the current value untouched. Changes go through the setters, so they
    /// mark the object dirty.
    /// </summary>
    internal void Read( System.Xml.XmlReader xmlReader )
    {
      string attributeValue = xmlReader.GetAttribute( "noAdjustHandles" );
      if( attributeValue != null )
        this.NoAdjustHandles = attributeValue == "1";
        
      attributeValue = xmlReader.GetAttribute( "noChangeArrowheads" );
      if( attributeValue != null )
        this.NoChangeArrowheads = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noChangeAspect" );
      if( attributeValue != null )
        this.NoChangeAspect = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noChangeShapeType" );
      if( attributeValue != null )
        this.NoChangeShapeType = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noCrop" );
      if( attributeValue != null )
        this.NoCrop = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noEditPoints" );
      if( attributeValue != null )
        this.NoEditPoints = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noGrp" );
      if( attributeValue != null )
        this.NoGrp = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noMove" );
      if( attributeValue != null )
        this.NoMove = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noRot" );
      if( attributeValue != null )
        this.NoRot = attributeValue == "1";

      attributeValue = xmlReader.GetAttribute( "noSelect" );
      if( attributeValue != null )
        this.NoSelect = attributeValue == "1";
    }

    /// <summary>
    /// The object initializer runs the setters, so the copy's dirty flag is set whenever at least
    /// one lock is true and stays clear when all are false. The source's own dirty flag is not
    /// copied.
    /// </summary>
    internal PictureLocks Clone()
    {
      return new PictureLocks()
      {
        NoAdjustHandles = this.NoAdjustHandles,
        NoChangeArrowheads = this.NoChangeArrowheads,
        NoChangeAspect = this.NoChangeAspect,
        NoChangeShapeType = this.NoChangeShapeType,
        NoCrop = this.NoCrop,
        NoEditPoints = this.NoEditPoints,
        NoGrp = this.NoGrp,
        NoMove = this.NoMove,
        NoRot = this.NoRot,
        NoSelect = this.NoSelect
      };
    }

    /// <summary>
    /// Dirty means some lock changed since construction or since the last SetIsDirty(false).
    /// </summary>
    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool newValue )
    {
      m_isDirty = newValue;
    }

    /// <summary>
    /// Shared by all ten setters; it records that some lock changed, not which one.
    /// </summary>
    bool m_isDirty;
    bool m_noAdjustHandles;
    bool m_noChangeArrowheads;
    bool m_noChangeAspect;
    bool m_noChangeShapeType;
    bool m_noCrop;
    bool m_noEditPoints;
    bool m_noGrp;
    bool m_noMove;
    bool m_noRot;
    bool m_noSelect;
  }
}
