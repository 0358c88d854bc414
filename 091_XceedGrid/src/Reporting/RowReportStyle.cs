/*
 * Holds the row-level print settings of a report style: top and bottom border lines, row height
 * and how it expands, top and bottom margins, indentation, page breaks, repeating on each page and
 * visibility under a collapsed group. Each setting lives in the Properties store inherited from
 * the base style, under its own static key object. A setting is defined exactly when its key is
 * present; otherwise its getter returns a fixed or virtual default. Every scalar setting follows
 * one cycle: the setter returns early on an equal stored value, else stores it and raises its
 * Changed event; Reset removes the key and raises the event only if the key was there;
 * ShouldSerialize reports whether the key is present. The two borders have no events and instead
 * each pair with an Xml property that the XML serializer reads and writes in place of the
 * XmlIgnore'd designer property.
 */
using System;
using Xceed.Grid.Reporting;
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Grid.Reporting.Design;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Xceed.Grid.Reporting
{
  /// <summary>
  /// Subclasses can change what an unset PageBreak or RepeatOnEachPage reads as by overriding
  /// DefaultPageBreak or DefaultRepeatOnEachPage; every other fallback is fixed in the getters
  /// below.
  /// </summary>
  public class RowReportStyle : VisualGridElementReportStyle
  {
    public RowReportStyle()
    {
    }

    /// <summary>
    /// Only the base constructor runs here, so the stored settings are copied as the base decides,
    /// and handlers attached to this class's events are not carried over by this constructor.
    /// </summary>
    protected RowReportStyle( RowReportStyle rowReportStyle )
      : base( rowReportStyle )
    {
    }

    /// <summary>
    /// Always builds a RowReportStyle through the copy constructor, so a subclass that does not
    /// override Clone gets back a plain RowReportStyle rather than its own type.
    /// </summary>
    public override object Clone()
    {
      return new RowReportStyle( this );
    }

    //TopBorder
    private static readonly object TopBorderPropertyKey = new object();

    /// <summary>
    /// XmlIgnore keeps the XML serializer off this property and XmlTopBorder carries it instead;
    /// DesignerSerializationVisibility.Content makes the designer write the line's own settings
    /// rather than replace the object.
    /// </summary>
    [Category( "Appearance" ),
    XmlIgnore]
    [TypeConverter( typeof( Xceed.Grid.Reporting.Design.ReportLineConverter ) )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Line Above" )]
    [Description( "The report style of the row's top border." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ReportLine TopBorder
    {
      get
      {
        // The getter never hands back a missing line: when none is stored it creates an empty
        // ReportLine, stores it and returns it. Later reads return that same instance, so callers
        // can edit the border in place, but even a plain read makes IsTopBorderDefined true.
        if( this.Properties.Contains( RowReportStyle.TopBorderPropertyKey ) )
        {
          return (ReportLine)this.Properties[ RowReportStyle.TopBorderPropertyKey ];
        }

        //There is no ReportLine in the ReportStyle's Properties, so create one.
        ReportLine newReportLine = new ReportLine();
        this.Properties[ RowReportStyle.TopBorderPropertyKey ] = newReportLine;
        return newReportLine;
      }
    }

    /// <summary>
    /// True once a line is stored, including one stored only because TopBorder was read; it does
    /// not tell whether the line has any settings of its own.
    /// </summary>
    [Browsable( false )]
    public bool IsTopBorderDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.TopBorderPropertyKey );
      }
    }

    /// <summary>
    /// Drops the stored line so the next read creates a fresh empty one. No event is raised because
    /// the borders have none, and a ReportLine a caller still holds is no longer the one this style
    /// returns.
    /// </summary>
    public void ResetTopBorder()
    {
      if( this.Properties.Contains( RowReportStyle.TopBorderPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.TopBorderPropertyKey );
      }
    }

    /// <summary>
    /// Found by name through the component model's ShouldSerialize convention even though private.
    /// It checks IsTopBorderDefined first because reading TopBorder would create and store a line.
    /// A stored line counts only if dash style, fore color or thickness is defined on it, so a
    /// border that was merely read gives false.
    /// </summary>
    private bool ShouldSerializeTopBorder()
    {
      if( !this.IsTopBorderDefined )
        return false;

      ReportLine topBorder = this.TopBorder;

      return ( topBorder.IsDashStyleDefined || topBorder.IsForeColorDefined || topBorder.IsThicknessDefined );
    }

    /// <summary>
    /// Stands in for TopBorder as the TopBorder XML element. Returning null when
    /// ShouldSerializeTopBorder is false leaves an empty or unset border out of the XML.
    /// </summary>
    [XmlElement( "TopBorder" )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public ReportLine XmlTopBorder
    {
      get
      {
        if( !this.ShouldSerializeTopBorder() )
          return null;

        return this.TopBorder;
      }
      set
      {
        // Null clears the border instead of being stored, which keeps TopBorder's getter from ever
        // returning null.
        if( value == null )
        {
          this.ResetTopBorder();
          return;
        }

        // Replaces any line stored before; no event is raised.
        this.Properties[ RowReportStyle.TopBorderPropertyKey ] = value;
      }
    }

    //BottomBorder
    private static readonly object BottomBorderPropertyKey = new object();

    /// <summary>
    /// Mirrors TopBorder under its own key: created on first read, left out of the XML unless dash
    /// style, fore color or thickness is defined on it, and cleared without an event.
    /// </summary>
    [Category( "Appearance" ),
    XmlIgnore]
    [TypeConverter( typeof( Xceed.Grid.Reporting.Design.ReportLineConverter ) )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Line Below" )]
    [Description( "The report style of the row's bottom border." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public ReportLine BottomBorder
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.BottomBorderPropertyKey ) )
        {
          return (ReportLine)this.Properties[ RowReportStyle.BottomBorderPropertyKey ];
        }

        //There is no ReportLine in the ReportStyle's Properties, so create one.
        ReportLine newReportLine = new ReportLine();
        this.Properties[ RowReportStyle.BottomBorderPropertyKey ] = newReportLine;
        return newReportLine;
      }
    }

    [Browsable( false )]
    public bool IsBottomBorderDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.BottomBorderPropertyKey );
      }
    }

    public void ResetBottomBorder()
    {
      if( this.Properties.Contains( RowReportStyle.BottomBorderPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.BottomBorderPropertyKey );
      }
    }

    /// <summary>
    /// Same order as ShouldSerializeTopBorder: the presence test must come before reading
    /// BottomBorder, or the read would store a line and make the border look defined.
    /// </summary>
    private bool ShouldSerializeBottomBorder()
    {
      if( !this.IsBottomBorderDefined )
        return false;

      ReportLine bottomBorder = this.BottomBorder;

      return ( bottomBorder.IsDashStyleDefined || bottomBorder.IsForeColorDefined || bottomBorder.IsThicknessDefined );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "BottomBorder" )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public ReportLine XmlBottomBorder
    {
      get
      {
        if( !this.ShouldSerializeBottomBorder() )
          return null;

        return this.BottomBorder;
      }
      set
      {
        if( value == null )
        {
          this.ResetBottomBorder();
          return;
        }

        this.Properties[ RowReportStyle.BottomBorderPropertyKey ] = value;
      }
    }

    //RowHeight
    private static readonly object RowHeightPropertyKey = new object();

    /// <summary>
    /// Unset reads as 0, which per the description means the height follows the content.
    /// </summary>
    [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [Category( "Appearance" )]
    [Description( "The height of the row, in hundredths of an inch. A value of 0 indicates that the height will automatically be expanded to its content." )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Row Height" )]
    public int RowHeight
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.RowHeightPropertyKey ) )
          return (int)this.Properties[ RowReportStyle.RowHeightPropertyKey ];

        return 0;
      }
      set
      {
        // The range check comes before the equality test, so a negative value throws before
        // anything is stored or any event is raised.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "RowHeight", value, "RowHeight must be greater than or equal to zero." );

        // The test needs Contains because an unset height reads as 0 too: setting 0 on an unset
        // height still stores 0 and raises RowHeightChanged, after which IsRowHeightDefined is
        // true and the 0 is serialized.
        if( this.Properties.Contains( RowReportStyle.RowHeightPropertyKey ) && (int)this.Properties[ RowReportStyle.RowHeightPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.RowHeightPropertyKey ] = value;
        this.OnRowHeightChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsRowHeightDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.RowHeightPropertyKey );
      }
    }

    public void ResetRowHeight()
    {
      if( this.Properties.Contains( RowReportStyle.RowHeightPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.RowHeightPropertyKey );
        // The event fires only when a stored value was actually removed, even when that value was
        // 0 and the read result does not change.
        this.OnRowHeightChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Compares presence, not value, so an explicitly stored 0 is still written; with
    /// ResetRowHeight it forms the ShouldSerialize/Reset pair that designers look up by name.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeRowHeight()
    {
      return this.IsRowHeightDefined;
    }

    [Description( "Raised when the value of the RowHeight property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler RowHeightChanged;

    /// <summary>
    /// Both the setter and ResetRowHeight route through here, so an override that skips the base
    /// call stops RowHeightChanged from reaching any handler.
    /// </summary>
    protected virtual void OnRowHeightChanged( System.EventArgs e )
    {
      if( this.RowHeightChanged != null )
        this.RowHeightChanged( this, e );
    }

    //RowHeightExpansion
    private static readonly object RowHeightExpansionPropertyKey = new object();

    /// <summary>
    /// Unset reads as NeverExpand. The setter does no range check, so any RowHeightExpansion value,
    /// named or not, is stored and reported.
    /// </summary>
    [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [Category( "Appearance" )]
    [Description( "Indicates how the height of the row expands to its content." )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Row Height Expansion" )]
    public RowHeightExpansion RowHeightExpansion
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.RowHeightExpansionPropertyKey ) )
          return (RowHeightExpansion)this.Properties[ RowReportStyle.RowHeightExpansionPropertyKey ];

        return RowHeightExpansion.NeverExpand;
      }
      set
      {
        // Setting NeverExpand while unset is not treated as equal: it stores the value and raises
        // RowHeightExpansionChanged.
        if( this.Properties.Contains( RowReportStyle.RowHeightExpansionPropertyKey ) && (RowHeightExpansion)this.Properties[ RowReportStyle.RowHeightExpansionPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.RowHeightExpansionPropertyKey ] = value;
        this.OnRowHeightExpansionChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsRowHeightExpansionDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.RowHeightExpansionPropertyKey );
      }
    }

    public void ResetRowHeightExpansion()
    {
      if( this.Properties.Contains( RowReportStyle.RowHeightExpansionPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.RowHeightExpansionPropertyKey );
        this.OnRowHeightExpansionChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeRowHeightExpansion()
    {
      return this.IsRowHeightExpansionDefined;
    }

    [Description( "Raised when the value of the RowHeightExpansion property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler RowHeightExpansionChanged;

    protected virtual void OnRowHeightExpansionChanged( System.EventArgs e )
    {
      if( this.RowHeightExpansionChanged != null )
        this.RowHeightExpansionChanged( this, e );
    }

    //RowHeightExpansionLimit
    private static readonly object RowHeightExpansionLimitPropertyKey = new object();

    /// <summary>
    /// Unset reads as 0, which per the description means no height limit.
    /// </summary>
    [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [Category( "Appearance" )]
    [Description( "The height limit of the row, in hundredths of an inch. A value of 0 indicates there is no height limit." )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Row Height Expansion Limit" )]
    public int RowHeightExpansionLimit
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.RowHeightExpansionLimitPropertyKey ) )
          return (int)this.Properties[ RowReportStyle.RowHeightExpansionLimitPropertyKey ];

        return 0;
      }
      set
      {
        // As with RowHeight, negatives throw before the equality test, and setting 0 while unset
        // stores it and raises the event.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "RowHeightExpansionLimit", value, "RowHeightExpansionLimit must by greater than or equal to 0." );

        if( this.Properties.Contains( RowReportStyle.RowHeightExpansionLimitPropertyKey ) && (int)this.Properties[ RowReportStyle.RowHeightExpansionLimitPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.RowHeightExpansionLimitPropertyKey ] = value;
        this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsRowHeightExpansionLimitDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.RowHeightExpansionLimitPropertyKey );
      }
    }

    public void ResetRowHeightExpansionLimit()
    {
      if( this.Properties.Contains( RowReportStyle.RowHeightExpansionLimitPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.RowHeightExpansionLimitPropertyKey );
        this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeRowHeightExpansionLimit()
    {
      return this.IsRowHeightExpansionLimitDefined;
    }

    [Description( "Raised when the value of the RowHeightExpansionLimit property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler RowHeightExpansionLimitChanged;

    protected virtual void OnRowHeightExpansionLimitChanged( System.EventArgs e )
    {
      if( this.RowHeightExpansionLimitChanged != null )
        this.RowHeightExpansionLimitChanged( this, e );
    }

    //Indented
    private static readonly object IndentedPropertyKey = new object();

    /// <summary>
    /// Unlike VisibleWhenCollapsed and RepeatOnEachPage, an unset Indented reads as true, so
    /// ResetIndented turns indentation back on and raises IndentedChanged.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "Indicates if the row is indented." )]
    [EndUserBrowsable( false )]
    public bool Indented
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.IndentedPropertyKey ) )
          return (bool)this.Properties[ RowReportStyle.IndentedPropertyKey ];

        return true;
      }
      set
      {
        // Setting true on an unset style matches what the getter returns but still stores true and
        // raises IndentedChanged.
        if( this.Properties.Contains( RowReportStyle.IndentedPropertyKey ) && (bool)this.Properties[ RowReportStyle.IndentedPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.IndentedPropertyKey ] = value;
        this.OnIndentedChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsIndentedDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.IndentedPropertyKey );
      }
    }

    public void ResetIndented()
    {
      if( this.Properties.Contains( RowReportStyle.IndentedPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.IndentedPropertyKey );
        this.OnIndentedChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeIndented()
    {
      return this.IsIndentedDefined;
    }

    [Description( "Raised when the value of the Indented property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler IndentedChanged;

    protected virtual void OnIndentedChanged( System.EventArgs e )
    {
      if( this.IndentedChanged != null )
        this.IndentedChanged( this, e );
    }

    //TopMargin
    private static readonly object TopMarginPropertyKey = new object();

    /// <summary>
    /// Unset reads as 0 hundredths of an inch.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The height of the row's top margin, in hundredths of an inch." )]
    [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Margin Above" )]
    public int TopMargin
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.TopMarginPropertyKey ) )
          return (int)this.Properties[ RowReportStyle.TopMarginPropertyKey ];

        return 0;
      }
      set
      {
        // Here the equality test runs before the range check: setting the value already stored
        // returns with no event, and any other value must be zero or more or it throws with the
        // store unchanged. For example, with 10 stored, setting 10 returns early and setting -5
        // throws.
        if( this.Properties.Contains( RowReportStyle.TopMarginPropertyKey ) && (int)this.Properties[ RowReportStyle.TopMarginPropertyKey ] == value )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "TopMargin", value, "TopMargin must be greater than or equal to zero." );

        this.Properties[ RowReportStyle.TopMarginPropertyKey ] = value;
        this.OnTopMarginChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsTopMarginDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.TopMarginPropertyKey );
      }
    }

    public void ResetTopMargin()
    {
      if( this.Properties.Contains( RowReportStyle.TopMarginPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.TopMarginPropertyKey );
        this.OnTopMarginChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeTopMargin()
    {
      return this.IsTopMarginDefined;
    }

    [Description( "Raised when the value of the TopMargin property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler TopMarginChanged;

    protected virtual void OnTopMarginChanged( System.EventArgs e )
    {
      if( this.TopMarginChanged != null )
        this.TopMarginChanged( this, e );
    }

    //BottomMargin
    private static readonly object BottomMarginPropertyKey = new object();

    [Category( "Appearance" )]
    [Description( "The height of the row's bottom margin, in hundredths of an inch." )]
    [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v3.9,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Margin Below" )]
    public int BottomMargin
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.BottomMarginPropertyKey ) )
          return (int)this.Properties[ RowReportStyle.BottomMarginPropertyKey ];

        return 0;
      }
      set
      {
        // Same order as TopMargin: equal stored value first, then the non-negative check, then
        // store and event.
        if( this.Properties.Contains( RowReportStyle.BottomMarginPropertyKey ) && (int)this.Properties[ RowReportStyle.BottomMarginPropertyKey ] == value )
          return;

        if( value < 0 )
          throw new ArgumentOutOfRangeException( "BottomMargin", value, "BottomMargin must be greater than or equal to zero." );

        this.Properties[ RowReportStyle.BottomMarginPropertyKey ] = value;
        this.OnBottomMarginChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsBottomMarginDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.BottomMarginPropertyKey );
      }
    }

    public void ResetBottomMargin()
    {
      if( this.Properties.Contains( RowReportStyle.BottomMarginPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.BottomMarginPropertyKey );
        this.OnBottomMarginChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBottomMargin()
    {
      return this.IsBottomMarginDefined;
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the BottomMargin property is changed" )]
    public event EventHandler BottomMarginChanged;

    protected virtual void OnBottomMarginChanged( System.EventArgs e )
    {
      if( this.BottomMarginChanged != null )
        this.BottomMarginChanged( this, e );
    }

    //PageBreak
    private static readonly object PageBreakPropertyKey = new object();

    /// <summary>
    /// Unset reads as DefaultPageBreak, so the fallback depends on the runtime type of the style.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "Indicates when a page break should be applied." )]
    [EndUserBrowsable( false )]
    public PageBreak PageBreak
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.PageBreakPropertyKey ) )
          return (PageBreak)this.Properties[ RowReportStyle.PageBreakPropertyKey ];

        return this.DefaultPageBreak;
      }
      set
      {
        // The equality test compares with the stored value only; setting the default while unset
        // still stores it and raises PageBreakChanged.
        if( this.Properties.Contains( RowReportStyle.PageBreakPropertyKey ) && (PageBreak)this.Properties[ RowReportStyle.PageBreakPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.PageBreakPropertyKey ] = value;
        this.OnPageBreakChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Base fallback is None. An override changes what an unset PageBreak reads as without storing
    /// anything, so IsPageBreakDefined stays false and nothing is serialized for it.
    /// </summary>
    protected virtual PageBreak DefaultPageBreak
    {
      get
      {
        return Xceed.Grid.Reporting.PageBreak.None;
      }
    }

    [Browsable( false )]
    public bool IsPageBreakDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.PageBreakPropertyKey );
      }
    }

    /// <summary>
    /// After removal PageBreak reads as DefaultPageBreak, the subclass default if overridden, and
    /// the event fires even if the read value does not change.
    /// </summary>
    public void ResetPageBreak()
    {
      if( this.Properties.Contains( RowReportStyle.PageBreakPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.PageBreakPropertyKey );
        this.OnPageBreakChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Presence-based like the others: a stored value equal to DefaultPageBreak is still
    /// serialized.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializePageBreak()
    {
      return this.IsPageBreakDefined;
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the PageBreak property is changed" )]
    public event EventHandler PageBreakChanged;

    protected virtual void OnPageBreakChanged( System.EventArgs e )
    {
      if( this.PageBreakChanged != null )
        this.PageBreakChanged( this, e );
    }

    //RepeatOnEachPage
    private static readonly object RepeatOnEachPagePropertyKey = new object();

    [Category( "Appearance" ),
    Description( "Indicates if the row should be repeated on each page when it is printed in a report." )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Repeat On Each Page" )]
    public bool RepeatOnEachPage
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.RepeatOnEachPagePropertyKey ) )
          return (bool)this.Properties[ RowReportStyle.RepeatOnEachPagePropertyKey ];

        // Falls back to the virtual DefaultRepeatOnEachPage, so ResetRepeatOnEachPage restores the
        // subclass default rather than always false.
        return this.DefaultRepeatOnEachPage;
      }
      set
      {
        if( this.Properties.Contains( RowReportStyle.RepeatOnEachPagePropertyKey ) && (bool)this.Properties[ RowReportStyle.RepeatOnEachPagePropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.RepeatOnEachPagePropertyKey ] = value;
        this.OnRepeatOnEachPageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Base fallback is false; as with DefaultPageBreak, an override affects only unset styles and
    /// is never stored or serialized.
    /// </summary>
    protected virtual bool DefaultRepeatOnEachPage
    {
      get
      {
        return false;
      }
    }

    [Browsable( false )]
    public bool IsRepeatOnEachPageDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.RepeatOnEachPagePropertyKey );
      }
    }

    public void ResetRepeatOnEachPage()
    {
      if( this.Properties.Contains( RowReportStyle.RepeatOnEachPagePropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.RepeatOnEachPagePropertyKey );
        this.OnRepeatOnEachPageChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeRepeatOnEachPage()
    {
      return this.IsRepeatOnEachPageDefined;
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the RepeatOnEachPage property is changed" )]
    public event EventHandler RepeatOnEachPageChanged;

    protected virtual void OnRepeatOnEachPageChanged( System.EventArgs e )
    {
      if( this.RepeatOnEachPageChanged != null )
        this.RepeatOnEachPageChanged( this, e );
    }

    //VisibleWhenCollapsed
    private static readonly object VisibleWhenCollapsedPropertyKey = new object();

    [Category( "Appearance" ),
    Description( "Indicates if the row is visible when its parent group is collapsed." )]
    [Xceed.Grid.Reporting.Design.EndUserDisplayName( "Visible When Collapsed" )]
    public bool VisibleWhenCollapsed
    {
      get
      {
        if( this.Properties.Contains( RowReportStyle.VisibleWhenCollapsedPropertyKey ) )
          return (bool)this.Properties[ RowReportStyle.VisibleWhenCollapsedPropertyKey ];

        // Unset reads as false, and this fallback is fixed here rather than virtual like the
        // RepeatOnEachPage one.
        return false;
      }
      set
      {
        // Setting false on an unset style stores it and raises VisibleWhenCollapsedChanged even
        // though the read value stays false.
        if( this.Properties.Contains( RowReportStyle.VisibleWhenCollapsedPropertyKey ) && (bool)this.Properties[ RowReportStyle.VisibleWhenCollapsedPropertyKey ] == value )
          return;

        this.Properties[ RowReportStyle.VisibleWhenCollapsedPropertyKey ] = value;
        this.OnVisibleWhenCollapsedChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    public bool IsVisibleWhenCollapsedDefined
    {
      get
      {
        return this.Properties.Contains( RowReportStyle.VisibleWhenCollapsedPropertyKey );
      }
    }

    public void ResetVisibleWhenCollapsed()
    {
      if( this.Properties.Contains( RowReportStyle.VisibleWhenCollapsedPropertyKey ) )
      {
        this.Properties.Remove( RowReportStyle.VisibleWhenCollapsedPropertyKey );
        this.OnVisibleWhenCollapsedChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeVisibleWhenCollapsed()
    {
      return this.IsVisibleWhenCollapsedDefined;
    }

    [Description( "Raised when the value of the VisibleWhenCollapsed property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler VisibleWhenCollapsedChanged;

    /// <summary>
    /// Called by both the setter and ResetVisibleWhenCollapsed; an override that skips the base
    /// call stops the event.
    /// </summary>
    protected virtual void OnVisibleWhenCollapsedChanged( System.EventArgs e )
    {
      if( this.VisibleWhenCollapsedChanged != null )
        this.VisibleWhenCollapsedChanged( this, e );
    }
  }
}
