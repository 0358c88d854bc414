 /*
  * Defines a row report style for summary rows that adds two optional border lines, drawn above
  * and below the summary cells that carry a statistical function. Each line is kept in the
  * inherited Properties bag under its own private static key. Reading the public property creates
  * and stores a default ReportLine on demand. The Is...Defined and Reset... members test and clear
  * that entry, and the Xml... properties expose the same entry to XML serialization, writing it
  * only when some part of the line has been set.
  */
 namespace Xceed.Grid.Reporting
{
  using System;
  using System.ComponentModel;
  using System.Xml.Serialization;
  using Xceed.Grid;
  using Xceed.Grid.Reporting.Design;

  public class SummaryRowReportStyle : RowReportStyle
  {
    // Constructors
    public SummaryRowReportStyle()
      : base()
    {
    }

    /// <summary>
    /// Used by Clone; the parameter is typed as the base style, so copying the style's state is
    /// left to the base constructor.
    /// </summary>
    protected SummaryRowReportStyle( RowReportStyle summaryRowReportStyle )
      : base( summaryRowReportStyle )
    {
    }

    // Methods
    public override object Clone()
    {
      // Going through the protected constructor keeps the copy typed as SummaryRowReportStyle
      // rather than a plain RowReportStyle.
      return new SummaryRowReportStyle( this );
    }

    // StatFieldTopBorder
    [
      XmlIgnore(),
      Category( "Appearance" ),
      EndUserDisplayName("Line Above Summaries"),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
      TypeConverter( typeof( ReportLineConverter ) ),
      Description( "The report style of the top border of the summary cells which have a statistical function defined.")
    ]
    public ReportLine StatFieldTopBorder
    {
      get
      {
        // A stored line is returned as is, so callers edit the very instance held in Properties.
        if( this.Properties.Contains( SummaryRowReportStyle.StatFieldTopBorderPropertyKey ) )
          return (ReportLine)this.Properties[ SummaryRowReportStyle.StatFieldTopBorderPropertyKey ];

        // Reading has a side effect: when no entry exists, a default line is created and stored,
        // so IsStatFieldTopBorderDefined turns true after the first get and edits made through the
        // returned object persist.
        ReportLine statFieldTopBorder = new ReportLine();
        this.Properties[ SummaryRowReportStyle.StatFieldTopBorderPropertyKey ] = statFieldTopBorder;
        return statFieldTopBorder;
      }
    }

    [
      Browsable( false )
    ]
    public bool IsStatFieldTopBorderDefined
    {
      get
      {
        return this.Properties.Contains( SummaryRowReportStyle.StatFieldTopBorderPropertyKey );
      }
    }

    public void ResetStatFieldTopBorder()
    {
      if( this.Properties.Contains( SummaryRowReportStyle.StatFieldTopBorderPropertyKey ) )
        this.Properties.Remove( SummaryRowReportStyle.StatFieldTopBorderPropertyKey );
    }

    private bool ShouldSerializeStatFieldTopBorder()
    {
      if( !this.IsStatFieldTopBorderDefined )
        return false;

      ReportLine statFieldTopBorder = this.StatFieldTopBorder;
      // A line that exists only because the getter created it, with no dash style, color or
      // thickness set, is not worth serializing, so merely reading StatFieldTopBorder still leaves
      // this false.
      return ( statFieldTopBorder.IsDashStyleDefined || statFieldTopBorder.IsForeColorDefined || statFieldTopBorder.IsThicknessDefined );
    }

    [
      Browsable( false ),
      XmlElement( "StatFieldTopBorder" ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      EditorBrowsable( EditorBrowsableState.Never )
    ]
    public ReportLine XmlStatFieldTopBorder
    {
      get
      {
        // A null value makes XmlSerializer omit the element, so untouched borders do not appear in
        // the output.
        if( !this.ShouldSerializeStatFieldTopBorder() )
          return null;

        return this.StatFieldTopBorder;
      }
      set
      {
        // Null clears the entry, the same result as ResetStatFieldTopBorder, so the next get hands
        // out a fresh default line.
        if( value == null )
        {
          this.ResetStatFieldTopBorder();
          return;
        }

        // The given instance is stored directly and replaces any existing line.
        this.Properties[ SummaryRowReportStyle.StatFieldTopBorderPropertyKey ] = value;
      }
    }

    // StatFieldBottomBorder
    [
      XmlIgnore(),
      Category( "Appearance" ),
      EndUserDisplayName( "Line Below Summaries" ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
      TypeConverter( typeof( ReportLineConverter ) ),
      Description( "The report style of the bottom border of the summary cells which have a statistical function defined." )
    ]
    public ReportLine StatFieldBottomBorder
    {
      get
      {
        // Uses the same lazy create-and-store pattern as the top border, but with its own key, so
        // the two lines never share an instance.
        if( this.Properties.Contains( SummaryRowReportStyle.StatFieldBottomBorderPropertyKey ) )
          return (ReportLine)this.Properties[ SummaryRowReportStyle.StatFieldBottomBorderPropertyKey ];

        ReportLine statFieldBottomBorder = new ReportLine();
        this.Properties[ SummaryRowReportStyle.StatFieldBottomBorderPropertyKey ] = statFieldBottomBorder;
        return statFieldBottomBorder;
      }
    }

    [
      Browsable( false )
    ]
    public bool IsStatFieldBottomBorderDefined
    {
      get
      {
        return this.Properties.Contains( SummaryRowReportStyle.StatFieldBottomBorderPropertyKey );
      }
    }

    public void ResetStatFieldBottomBorder()
    {
      if( this.Properties.Contains( SummaryRowReportStyle.StatFieldBottomBorderPropertyKey ) )
        this.Properties.Remove( SummaryRowReportStyle.StatFieldBottomBorderPropertyKey );
    }

    private bool ShouldSerializeStatFieldBottomBorder()
    {
      if( !this.IsStatFieldBottomBorderDefined )
        return false;

      ReportLine statFieldBottomBorder = this.StatFieldBottomBorder;
      return ( statFieldBottomBorder.IsDashStyleDefined || statFieldBottomBorder.IsForeColorDefined || statFieldBottomBorder.IsThicknessDefined );
    }

    [
      Browsable( false ),
      XmlElement( "StatFieldBottomBorder" ),
      DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
      EditorBrowsable( EditorBrowsableState.Never )
    ]
    public ReportLine XmlStatFieldBottomBorder
    {
      get
      {
        // Like the top border, this yields null unless a dash style, color or thickness has been
        // set on the line.
        if( !this.ShouldSerializeStatFieldBottomBorder() )
          return null;

        return this.StatFieldBottomBorder;
      }
      set
      {
        if( value == null )
        {
          this.ResetStatFieldBottomBorder();
          return;
        }

        this.Properties[ SummaryRowReportStyle.StatFieldBottomBorderPropertyKey ] = value;
      }
    }

    // Fields
    private static readonly object StatFieldTopBorderPropertyKey = new object();
    /// <summary>
    /// Each key is a distinct object instance used only as the identity of its entry in Properties.
    /// </summary>
    private static readonly object StatFieldBottomBorderPropertyKey = new object();
  }
}
