/*
 * Holds the lock and print flags of a drawing's clientData XML element, both true by default, and
 * tracks whether either has changed. Read takes the values from the fLocksWithSheet and
 * fPrintsWithSheet attributes. Write always emits the element and adds an attribute only for a
 * flag that is false.
 */
using System;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  public class DrawingClientData
  {
    /// <summary>
    /// Both setters see a change from the field default of false, so a newly built object,
    /// including one made by Clone, starts dirty.
    /// </summary>
    internal DrawingClientData()
    {
      this.Locked = true;
      this.PrintsWithSheet = true;
    }

    public bool Locked
    {
      get { return m_locked; }
      set
      {
        if( m_locked != value )
        {
          m_locked = value;
          m_isDirty = true;
        }
      }
    }

    public bool PrintsWithSheet
    {
      get { return m_printsWithSheet; }
      set
      {
        if( m_printsWithSheet != value )
        {
          m_printsWithSheet = value;
          m_isDirty = true;
        }
      }
    }

    /// <summary>
    /// True when at least one flag is false, which is exactly when Write has attributes to emit.
    /// </summary>
    internal bool IsEmpty()
    {
      return ( !this.Locked || !this.PrintsWithSheet );
    }

    internal void Read( XmlReader xmlReader )
    {
      string locked = xmlReader.GetAttribute( "fLocksWithSheet" );

      if( !String.IsNullOrEmpty( locked ) )
      {
        // Only "1" gives true; any other non-empty value gives false, and a missing attribute
        // leaves the current value in place.
        this.Locked = ( locked == "1" ) ? true : false;
      }

      string printsWithSheet = xmlReader.GetAttribute( "fPrintsWithSheet" );

      if( !String.IsNullOrEmpty( printsWithSheet ) )
      {
        this.PrintsWithSheet = ( printsWithSheet == "1" ) ? true : false;
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "clientData", Workbook.xdr.NamespaceName );

      if( this.IsEmpty() )
      {
        if( !this.Locked )
        {
          xmlWriter.WriteAttributeString( "fLocksWithSheet", "0" );
        }

        if( !this.PrintsWithSheet )
        {
          xmlWriter.WriteAttributeString( "fPrintsWithSheet", "0" );
        }
      }

      xmlWriter.WriteEndElement();
    }

    internal DrawingClientData Clone()
    {
      return new DrawingClientData
      {
        Locked = this.Locked,
        PrintsWithSheet = this.PrintsWithSheet
      };
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool newValue )
    {
      m_isDirty = newValue;
    }

    private bool m_isDirty;
    private bool m_locked;
    private bool m_printsWithSheet;
  }
}
