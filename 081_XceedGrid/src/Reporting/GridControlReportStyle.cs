/*
 * Report style for a grid control that adds two row styles, one for the fixed header rows and one
 * for the fixed footer rows, on top of GridReportStyle. Each row style is kept in the inherited
 * Properties store under a private static key object. The public property creates and stores a
 * default RowReportStyle on its first read, the IsDefined property reports whether an entry
 * exists, and Reset removes the entry. XML serialization skips the public properties and goes
 * through hidden Xml-prefixed twins, which give null for an absent entry and turn a null they
 * receive into a reset. The RowLayout members are obsolete and do nothing, while KeepTogether and
 * PageBreak are re-declared only to forward to the base under different attributes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Xceed.Grid.Reporting.Design;

namespace Xceed.Grid.Reporting
{
  public class GridControlReportStyle : GridReportStyle
  {
    public GridControlReportStyle()
      : base()
    {
    }

    protected GridControlReportStyle( GridControlReportStyle gridControlReportStyle )
      : base( gridControlReportStyle )
    {
    }

    public override object Clone()
    {
      // Goes through the protected copy constructor so the clone has this derived type; what state
      // is carried over is decided by the base copy constructor.
      return new GridControlReportStyle( this );
    }

    #region FixedFooterRowProperty

    /// <summary>
    /// Compared by reference, this private object gives the fixed footer style a key in Properties
    /// that only this class holds.
    /// </summary>
    private static readonly object FixedFooterRowPropertyKey = new object();

    [Xceed.Grid.Reporting.Design.EndUserBrowsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter, Xceed.Grid.Design, Version=3.8.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6" )]
    [Description( "The report style of the rows contained in a GridControl's FixedFooterRows section." )]
    [XmlIgnore]
    [Category( "Appearance" )]
    public RowReportStyle FixedFooterRow
    {
      // Reading the style is enough to define it: the first read stores a new default
      // RowReportStyle, so IsFixedFooterRowDefined is true afterwards and the entry is then
      // written out through XmlFixedFooterRow.
      get
      {
        if( this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey ) )
          return ( RowReportStyle )this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ];

        // Create on demand!
        RowReportStyle newRowStyle = new RowReportStyle();
        this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ] = newRowStyle;

        return newRowStyle;
      }
    }


    [Browsable( false )]
    public bool IsFixedFooterRowDefined
    {
      get
      {
        // Use this instead of FixedFooterRow to test for a style without creating one.
        return this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey );
      }
    }

    public void ResetFixedFooterRow()
    {
      // After removal the next read of FixedFooterRow yields a fresh default style; when nothing
      // is stored this does nothing.
      if( this.Properties.Contains( GridControlReportStyle.FixedFooterRowPropertyKey ) )
      {
        this.Properties.Remove( GridControlReportStyle.FixedFooterRowPropertyKey );
      }
    }


    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [XmlElement( "FixedFooterRow" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public RowReportStyle XmlFixedFooterRow
    {
      get
      {
        // Returning null for an absent entry keeps the getter from creating one, and XmlSerializer
        // writes no FixedFooterRow element for a null value.
        if( this.IsFixedFooterRowDefined == false )
          return null;

        return this.FixedFooterRow;
      }
      set
      {
        if( value == null )
        {
          this.ResetFixedFooterRow();
        }
        else
        {
          // The deserialized instance is stored as is and replaces any existing entry, so later
          // reads of FixedFooterRow return this same object.
          this.Properties[ GridControlReportStyle.FixedFooterRowPropertyKey ] = value;
        }
      }
    }


    #endregion FixedFooterRowProperty

    #region FixedHeaderRowProperty

    /// <summary>
    /// Separate key for the fixed header style, so the header and footer entries coexist in
    /// Properties.
    /// </summary>
    private static readonly object FixedHeaderRowPropertyKey = new object();

    [Xceed.Grid.Reporting.Design.EndUserBrowsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter, Xceed.Grid.Design, Version=3.8.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6" )]
    [Description( "The report style of the rows contained in a GridControl's FixedHeaderRows section." )]
    [XmlIgnore]
    [Category( "Appearance" )]
    public RowReportStyle FixedHeaderRow
    {
      // As with FixedFooterRow, a first read stores a default style and makes
      // IsFixedHeaderRowDefined true.
      get
      {
        if( this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey ) )
          return ( RowReportStyle )this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ];

        // Create on demand!
        RowReportStyle newRowStyle = new RowReportStyle();
        this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ] = newRowStyle;

        return newRowStyle;
      }
    }


    [Browsable( false )]
    public bool IsFixedHeaderRowDefined
    {
      get
      {
        return this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey );
      }
    }

    public void ResetFixedHeaderRow()
    {
      if( this.Properties.Contains( GridControlReportStyle.FixedHeaderRowPropertyKey ) )
      {
        this.Properties.Remove( GridControlReportStyle.FixedHeaderRowPropertyKey );
      }
    }


    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [XmlElement( "FixedHeaderRow" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public RowReportStyle XmlFixedHeaderRow
    {
      get
      {
        // Checking first avoids the create-on-read in FixedHeaderRow, so an unset header style
        // serializes as no element.
        if( this.IsFixedHeaderRowDefined == false )
          return null;

        return this.FixedHeaderRow;
      }
      set
      {
        // A null value clears the entry instead of storing null, which keeps the FixedHeaderRow
        // cast and IsFixedHeaderRowDefined consistent.
        if( value == null )
        {
          this.ResetFixedHeaderRow();
        }
        else
        {
          this.Properties[ GridControlReportStyle.FixedHeaderRowPropertyKey ] = value;
        }
      }
    }


    #endregion FixedHeaderRowProperty

    #region RowLayout Property (Obsolete)
    /// <summary>
    /// Declared with error set to true, so any code that reads or writes RowLayout fails to
    /// compile; the getter always reports PageSpanning and the setter discards its value.
    /// </summary>
    [Obsolete( "The RowLayout property is obsolete and has been replaced by the ReportSettings.ColumnLayout property.",
      true )]
    [XmlIgnore]
    [Category( "Appearance" )]
    [Description( "Indicates how rows which surpass the available page width are printed." )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public RowLayout RowLayout
    {
      get
      {
        return RowLayout.PageSpanning;
      }
      set
      {
      }
    }


    [Obsolete( "The IsRowLayoutDefined property is obsolete and has been replaced by the ReportSettings.IsColumnLayoutDefined property.",
      true )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool IsRowLayoutDefined
    {
      get
      {
        return false;
      }
    }

    [Obsolete( "The ResetRowLayout method is obsolete and has been replaced by the ReportSettings.ResetColumnLayout method.",
      true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public void ResetRowLayout()
    {
      // does not do anything
    }

    [Obsolete( "The ShouldSerializeRowLayout property is obsolete and has been replaced by the ReportSettings.ShouldSerializeColumnLayout property.",
      true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeRowLayout()
    {
      // does not do anything
      return false;
    }


    /// <summary>
    /// Unlike the other RowLayout members, this one is obsolete only as a warning, so code that
    /// subscribes still compiles.
    /// </summary>
    [Obsolete( "The RowLayoutChanged event is obsolete.",
      false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the RowLayout property is changed" )]
    public event EventHandler RowLayoutChanged;

    [Obsolete( "The OnRowLayoutChanged method is obsolete.",
      true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected virtual void OnRowLayoutChanged( EventArgs e )
    {
      // does not do anything.
    }
    #endregion RowLayout Property

    #region KeepTogether Property Changes

    /// <summary>
    /// Hides the base KeepTogether with new only to change its attributes; values pass straight to
    /// the base, and calls made through a GridReportStyle reference reach the base member directly.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new bool KeepTogether
    {
      get
      {
        return base.KeepTogether;
      }
      set
      {
        base.KeepTogether = value;
      }
    }

    #endregion KeepTogether Property

    #region PageBreak Property Changes

    /// <summary>
    /// Same pattern as KeepTogether: the value lives in the base, and only the designer, browsing
    /// and serialization attributes differ here.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new PageBreak PageBreak
    {
      get
      {
        return base.PageBreak;
      }
      set
      {
        base.PageBreak = value;
      }
    }

    #endregion PageBreak Property
  }
}
