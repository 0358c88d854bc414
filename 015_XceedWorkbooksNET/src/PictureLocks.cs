/*
 * Holds ten on/off locks for a picture and maps them to and from the attributes of a picLocks XML
 * element. Write emits an attribute set to "1" only for each lock that is on, and Read turns each
 * attribute it finds back into a flag, so a false flag round-trips as a missing attribute.
 * HaveALock reports whether any lock is on, and Clone copies all ten.
 */
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class PictureLocks
  {
    public bool NoAdjustHandles { get; set; }
    public bool NoChangeArrowheads { get; set; }
    public bool NoChangeAspect { get; set; }
    public bool NoChangeShapeType { get; set; }
    public bool NoCrop { get; set; }
    public bool NoEditPoints { get; set; }
    public bool NoGrp { get; set; }
    public bool NoMove { get; set; }
    public bool NoRot { get; set; }
    public bool NoSelect { get; set; }

    /// <summary>
    /// Construction is limited to this assembly, and every lock starts off.
    /// </summary>
    internal PictureLocks() { }

    internal bool HaveALock()
    {
      return NoAdjustHandles
          || NoChangeArrowheads
          || NoChangeAspect
          || NoChangeShapeType
          || NoCrop
          || NoEditPoints
          || NoGrp
          || NoMove
          || NoRot
          || NoSelect;
    }

    /// <summary>
    /// The element is written even when no lock is on, which produces an empty picLocks element;
    /// HaveALock tells whether there is anything to write.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "picLocks", Workbook.a.NamespaceName );
      if( NoAdjustHandles )
        xmlWriter.WriteAttributeString( "noAdjustHandles", "1" );
      if( NoChangeArrowheads )
        xmlWriter.WriteAttributeString( "noChangeArrowheads", "1" );
      if( NoChangeAspect )
        xmlWriter.WriteAttributeString( "noChangeAspect", "1" );
      if( NoChangeShapeType )
        xmlWriter.WriteAttributeString( "noChangeShapeType", "1" );
      if( NoCrop )
        xmlWriter.WriteAttributeString( "noCrop", "1" );
      if( NoEditPoints )
        xmlWriter.WriteAttributeString( "noEditPoints", "1" );
      if( NoGrp )
        xmlWriter.WriteAttributeString( "noGrp", "1" );
      if( NoMove )
        xmlWriter.WriteAttributeString( "noMove", "1" );
      if( NoRot )
        xmlWriter.WriteAttributeString( "noRot", "1" );
      if( NoSelect )
        xmlWriter.WriteAttributeString( "noSelect", "1" );

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Reads the attributes of the element the reader is currently on without moving the reader.
    /// Only the exact text "1" turns a lock on: "0", "true" or any other value turns it off. A
    /// missing attribute leaves the current value untouched, so reading into a fresh instance
    /// leaves that lock off.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      string attribute = xmlReader.GetAttribute( "noAdjustHandles" );
      if( attribute != null )
        NoAdjustHandles = attribute == "1";

      attribute = xmlReader.GetAttribute( "noChangeArrowheads" );
      if( attribute != null )
        NoChangeArrowheads = attribute == "1";

      attribute = xmlReader.GetAttribute( "noChangeAspect" );
      if( attribute != null )
        NoChangeAspect = attribute == "1";

      attribute = xmlReader.GetAttribute( "noChangeShapeType" );
      if( attribute != null )
        NoChangeShapeType = attribute == "1";

      attribute = xmlReader.GetAttribute( "noCrop" );
      if( attribute != null )
        NoCrop = attribute == "1";

      attribute = xmlReader.GetAttribute( "noEditPoints" );
      if( attribute != null )
        NoEditPoints = attribute == "1";

      attribute = xmlReader.GetAttribute( "noGrp" );
      if( attribute != null )
        NoGrp = attribute == "1";

      attribute = xmlReader.GetAttribute( "noMove" );
      if( attribute != null )
        NoMove = attribute == "1";

      attribute = xmlReader.GetAttribute( "noRot" );
      if( attribute != null )
        NoRot = attribute == "1";

      attribute = xmlReader.GetAttribute( "noSelect" );
      if( attribute != null )
        NoSelect = attribute == "1";
    }

    /// <summary>
    /// Every flag is a bool, so the copy shares nothing with the source.
    /// </summary>
    internal PictureLocks Clone()
    {
      PictureLocks pictureLocks = new PictureLocks();
      pictureLocks.NoAdjustHandles = NoAdjustHandles;
      pictureLocks.NoChangeArrowheads = NoChangeArrowheads;
      pictureLocks.NoChangeAspect = NoChangeAspect;
      pictureLocks.NoChangeShapeType = NoChangeShapeType;
      pictureLocks.NoCrop = NoCrop;
      pictureLocks.NoEditPoints = NoEditPoints;
      pictureLocks.NoGrp = NoGrp;
      pictureLocks.NoMove = NoMove;
      pictureLocks.NoRot = NoRot;
      pictureLocks.NoSelect = NoSelect;

      return pictureLocks;
    }
  }
}
