using System;
using System.Globalization;
using System.Xml;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A note: rich text bound to one cell, kept in the comments part, and drawn by a legacy (VML)
  /// shape of the given Size, BackgroundColor, TextAlignment and Protection.
  /// </summary>
  public class Note : Annotation
  {
    // The VML box of a new note: 108 x 59.25 points.
    private const double DefaultWidthInPoints = 108d;
    private const double DefaultHeightInPoints = 59.25d;

    private FormattedTextList m_texts;
    private Color? m_backgroundColor;
    private bool m_isAutoFit;

    internal Note( Worksheet worksheet, Cell refCell, Person author )
      : base( worksheet, refCell, author )
    {
      m_texts = new FormattedTextList();
      // Size is kept in EMU, which are 12700 per point: 108 pt is 1371600 EMU and 59.25 pt is
      // 752475 EMU.
      this.Size = new AnnotationSize( HelperFunctions.ConvertToEmu( DefaultWidthInPoints, Units.Point ), HelperFunctions.ConvertToEmu( DefaultHeightInPoints, Units.Point ) );
      this.TextAlignment = new Alignment( HorizontalAlignment.Left, VerticalAlignment.Top );
      this.Protection = new NoteProtection();

      // A null refCell is allowed. Otherwise the cell points back to this note.
      if( refCell != null )
        refCell.ParentAnnotation = this;
    }

    internal Note( Worksheet worksheet, Cell refCell, Person author, FormattedText text )
      : this( worksheet, refCell, author )
    {
      this.AddText( text );
    }

    internal Note( Worksheet worksheet, Cell refCell, Person author, FormattedTextList texts )
      : this( worksheet, refCell, author )
    {
      this.AddTexts( texts );
    }

    public override AnnotationType AnnotationType
    {
      get { return AnnotationType.Note; }
    }

    /// <summary>
    /// The runs of the note; edit them through AddTexts.
    /// </summary>
    public FormattedTextList Texts
    {
      get { return m_texts; }
    }

    public string Text
    {
      get { return m_texts.Text; }
    }

    public Color? BackgroundColor
    {
      get { return m_backgroundColor; }
      set
      {
        // The check comes first, so a blocked change throws before anything is modified. The note
        // is marked dirty only when the value actually changes.
        this.ValidateCanModify();
        if( m_backgroundColor != value )
        {
          m_backgroundColor = value;
          this.SetIsDirty( true );
        }
      }
    }

    public bool IsAutoFit
    {
      get { return m_isAutoFit; }
      set
      {
        this.ValidateCanModify();
        if( m_isAutoFit != value )
        {
          m_isAutoFit = value;
          this.SetIsDirty( true );
        }
      }
    }

    public Alignment TextAlignment
    {
      get;
      private set;
    }

    public NoteProtection Protection
    {
      get;
      private set;
    }

    /// <summary>
    /// Width in points of the note box.
    /// </summary>
    public double Width
    {
      // Converted from EMU on every read; for a new note this gives 108.
      get { return HelperFunctions.ConvertToMeasure( this.Size.GetEmuX(), Units.Point ); }
      set { this.Size.SetEmuX( HelperFunctions.ConvertToEmu( value, Units.Point ) ); }
    }

    /// <summary>
    /// Height in points of the note box.
    /// </summary>
    public double Height
    {
      get { return HelperFunctions.ConvertToMeasure( this.Size.GetEmuY(), Units.Point ); }
      set { this.Size.SetEmuY( HelperFunctions.ConvertToEmu( value, Units.Point ) ); }
    }

    internal AnnotationSize Size
    {
      get;
      private set;
    }

    public void AddTexts( FormattedTextList texts )
    {
      if( texts == null )
        return;

      foreach( var text in texts )
      {
        this.AddText( text );
      }
    }

    public void AddText( FormattedText text )
    {
      if( text == null )
        return;

      this.ValidateCanModify();
      // The note stores a clone, so later edits to the caller's text don't reach the note.
      m_texts.Add( text.Clone() );
      this.SetIsDirty( true );
    }

    protected internal override bool IsDirty()
    {
      // A change to Protection counts as a change to the note.
      return base.IsDirty() || this.Protection.IsDirty();
    }

    protected internal override void SetIsDirty( bool isDirty )
    {
      base.SetIsDirty( isDirty );
      // Clearing the flag also clears Protection's flag; setting it leaves Protection as it is.
      if( !isDirty && this.Protection != null )
        this.Protection.SetIsDirty( false );
    }

    internal override Annotation Clone( Worksheet worksheet )
    {
      // The constructor links the new worksheet's cell at the same address back to the copy.
      var note = new Note( worksheet, worksheet.Cells[ this.CellReference.Address ], this.Author );
      foreach( var text in m_texts )
      {
        // Texts are added directly, bypassing AddText, so the copy runs no modify check and is not
        // marked dirty.
        note.m_texts.Add( text.Clone() );
      }
      note.m_backgroundColor = m_backgroundColor;
      note.m_isAutoFit = m_isAutoFit;
      note.IsShown = this.IsShown;
      // Size, alignment and protection are copied so that edits to one note never reach the other.
      note.Size = this.Size.Clone();
      note.TextAlignment = new Alignment( this.TextAlignment.Horizontal, this.TextAlignment.Vertical );
      note.Protection = this.Protection.Clone();
      return note;
    }

    /// <summary>
    /// Reads the runs of a comment element of the comments part; the reader is on that element.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.LocalName == "r" ) && ( xmlReader.NodeType == XmlNodeType.Element ) )
        {
          var formattedText = new FormattedText( ".", ( Font )null );
          formattedText.Read( xmlReader );
          m_texts.Add( formattedText );
        }
        else if( ( xmlReader.LocalName == "t" ) && ( xmlReader.NodeType == XmlNodeType.Element ) )
        {
          // A bare t element, with no runs, becomes a single run with no font.
          m_texts.Add( new FormattedText( xmlReader.ReadElementContentAsString(), ( Font )null ) );
        }

        // The loop stops with the reader on the closing comment tag.
        if( ( xmlReader.LocalName == "comment" ) && ( xmlReader.NodeType == XmlNodeType.EndElement ) )
          break;
      }
    }

    /// <summary>
    /// Writes the comment element of the comments part; position is the author index.
    /// </summary>
    internal void Write( XmlWriter xmlWriter, string position )
    {
      this.WriteStartElements( xmlWriter, position );
      foreach( var text in m_texts )
      {
        text.WriteFormattedText( xmlWriter, false );
      }
      this.WriteEndElements( xmlWriter );
    }
  }

  /// <summary>
  /// A width and height in EMU.
  /// </summary>
  internal class AnnotationSize
  {
    private long m_emuX;
    private long m_emuY;

    internal AnnotationSize( long emuX, long emuY )
    {
      m_emuX = emuX;
      m_emuY = emuY;
    }

    internal long GetEmuX()
    {
      return m_emuX;
    }

    internal long GetEmuY()
    {
      return m_emuY;
    }

    internal void SetEmuX( long emuX )
    {
      m_emuX = emuX;
    }

    internal void SetEmuY( long emuY )
    {
      m_emuY = emuY;
    }

    internal AnnotationSize Clone()
    {
      return new AnnotationSize( m_emuX, m_emuY );
    }
  }
}
