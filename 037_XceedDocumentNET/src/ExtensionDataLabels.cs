/*
 * Models a ChartEx cx:dataLabels element and its per-point cx:dataLabel overrides as thin wrappers
 * that edit the XML in place. ExtensionDataLabels stores position as its own pos attribute and
 * visibility flags as attributes of a visibility child. Hidden points and per-point overrides are
 * child elements keyed by an idx attribute, and ForPoint and PointLabels hand out
 * ExtensionDataLabel wrappers over them. Children are created on demand through PlaceInOrder, with
 * CxDataLabelsOrder for the collection and CxDataLabelOrder for a single label. Visibility objects
 * are cached per wrapper and reach the XML only through the Visibility setters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  #region ExtensionDataLabels
  /// <summary>
  /// ChartEx &lt;cx:dataLabels&gt; element. Carries its position as the pos attribute
  /// and its visibility flags as attributes of a visibility child.
  /// </summary>
  public class ExtensionDataLabels : DataLabelsBase
  {
    #region Private Members

    /// <summary>
    /// Holds the object Visibility last returned or was given. Once set, the getter returns it
    /// without rereading the XML.
    /// </summary>
    private DataLabelVisibility _visibility;

    #endregion

    #region Public Properties

    /// <summary>dLblPos rewritten as the pos attribute on this element.</summary>
    public override DataLabelPositionType? Position
    {
      // Reads and writes the pos attribute of this element itself. There is no dLblPos child in
      // this form.
      get { return XElementHelpers.GetValueToEnum<DataLabelPositionType?>( Xml, "pos" ); }
      set
      {
        if( !value.HasValue )
        {
          Xml.Attribute( "pos" )?.Remove();
          return;
        }
        XElementHelpers.SetValueFromEnum<DataLabelPositionType?>( Xml, value, "pos" );
      }
    }

    public DataLabelVisibility Visibility
    {
      get
      {
        if( _visibility != null )
          return _visibility;

        var vis = Xml.Element( XName.Get( "visibility", _ns.NamespaceName ) );
        // For a missing visibility child, the new element is not attached to Xml. Flags set on the
        // returned object reach the document only when it is assigned back through the setter.
        if( vis == null )
        {
          _visibility = new DataLabelVisibility( new XElement( XName.Get( "visibility", _ns.NamespaceName ) ) );
          return _visibility;
        }

        // Each absent attribute becomes null, "1" becomes true and any other value false, so a
        // partial element reads back without inventing flags.
        _visibility = new DataLabelVisibility( vis )
        {
          CategoryName = GetBoolAttribute( vis, "categoryName" ),
          ConnectorLines = GetBoolAttribute( vis, "connectorLines" ),
          MeanLine = GetBoolAttribute( vis, "meanLine" ),
          MeanMarker = GetBoolAttribute( vis, "meanMarker" ),
          NonOutliers = GetBoolAttribute( vis, "nonoutliers" ),
          Outliers = GetBoolAttribute( vis, "outliers" ),
          SeriesName = GetBoolAttribute( vis, "seriesName" ),
          Value = GetBoolAttribute( vis, "value" )
        };
        return _visibility;
      }
      set
      {
        // The cache keeps the caller's object, not the copy made below.
        _visibility = value;
        if( value == null )
        {
          Xml.Element( XName.Get( "visibility", _ns.NamespaceName ) )?.Remove();
          return;
        }
        var vis = EnsureChild( "visibility" );
        // The object the getter returns is built on this same element, so its flags are copied
        // before the old attributes are cleared.
        value = new DataLabelVisibility( new XElement( vis.Name ) )
        {
          SeriesName = value.SeriesName, CategoryName = value.CategoryName, Value = value.Value, ConnectorLines = value.ConnectorLines,
          MeanLine = value.MeanLine, MeanMarker = value.MeanMarker, NonOutliers = value.NonOutliers, Outliers = value.Outliers
        };
        // Flags that are null are not rewritten after the clear, so they end up absent rather than
        // "0".
        vis.RemoveAttributes();
        SetBoolAttribute( vis, "seriesName", value.SeriesName );
        SetBoolAttribute( vis, "categoryName", value.CategoryName );
        SetBoolAttribute( vis, "value", value.Value );
        SetBoolAttribute( vis, "connectorLines", value.ConnectorLines );
        SetBoolAttribute( vis, "meanLine", value.MeanLine );
        SetBoolAttribute( vis, "meanMarker", value.MeanMarker );
        SetBoolAttribute( vis, "nonoutliers", value.NonOutliers );
        SetBoolAttribute( vis, "outliers", value.Outliers );
      }
    }

    /// <summary>Number format; null or empty removes it.</summary>
    public string NumberFormat
    {
      get
      {
        return Xml.Element( XName.Get( "numFmt", _ns.NamespaceName ) )?
            .Attribute( "formatCode" )?.Value;
      }
      set
      {
        // An empty string is treated like null and removes the format.
        if( string.IsNullOrEmpty( value ) )
        {
          Xml.Element( XName.Get( "numFmt", _ns.NamespaceName ) )?.Remove();
          return;
        }
        var numFmt = EnsureChild( "numFmt" );
        numFmt.SetAttributeValue( "formatCode", value );
        numFmt.SetAttributeValue( "sourceLinked", "0" );
      }
    }

    /// <summary>Separator; null removes it.</summary>
    public string Separator
    {
      get { return Xml.Element( XName.Get( "separator", _ns.NamespaceName ) )?.Value; }
      set
      {
        if( value == null )
        {
          Xml.Element( XName.Get( "separator", _ns.NamespaceName ) )?.Remove();
          return;
        }
        // An empty string is kept as an empty separator. Only null removes it.
        EnsureChild( "separator" ).Value = value;
      }
    }

    /// <summary>
    /// Text properties; the txPr element is created if absent. Wraps the
    /// element in place rather than copying.
    /// </summary>
    public ExtTextProperties TextProperties
    {
      get
      {
        // Reading has a side effect: a missing txPr is created and inserted, so the returned
        // wrapper always sits on an element inside Xml.
        var txPr = Xml.Element( XName.Get( "txPr", _ns.NamespaceName ) );
        if( txPr == null )
        {
          txPr = new ExtTextProperties().Xml;
          PlaceInOrder( Xml, txPr, CxDataLabelsOrder );
        }
        return new ExtTextProperties( txPr );
      }
      set
      {
        // A null value, or one with no Xml, just removes the current txPr.
        Xml.Element( XName.Get( "txPr", _ns.NamespaceName ) )?.Remove();
        if( value?.Xml != null )
          PlaceInOrder( Xml, value.Xml, CxDataLabelsOrder );
      }
    }

    #endregion

    #region Public Methods

    /// <summary>Hide a specific data point.</summary>
    public void HidePoint( int index )
    {
      // Duplicate guard, so a second HidePoint for the same index leaves a single entry.
      if( Xml.Elements( XName.Get( "dataLabelHidden", _ns.NamespaceName ) )
          .FirstOrDefault( e => ReadIdxAttr( e ) == index ) != null )
        return;

      var hidden = new XElement( XName.Get( "dataLabelHidden", _ns.NamespaceName ),
          new XAttribute( "idx", index.ToString( CultureInfo.InvariantCulture ) ) );
      // append is passed as false here and in ForPoint, unlike the other child insertions.
      PlaceInOrder( Xml, hidden, CxDataLabelsOrder, append: false );
    }

    /// <summary>Remove any hidden entry for this data point.</summary>
    public void ShowPoint( int index )
    {
      // Removes every entry with this index, duplicates included. An unknown index changes
      // nothing.
      Xml.Elements( XName.Get( "dataLabelHidden", _ns.NamespaceName ) )
          .Where( e => ReadIdxAttr( e ) == index )
          .Remove();
    }

    /// <summary>Returns the per-point label, creating one if it does not exist yet.</summary>
    public ExtensionDataLabel ForPoint( int index )
    {
      // Entries are matched by parsed idx, so an entry whose idx is missing or not an integer
      // matches index -1.
      var existing = Xml.Elements( XName.Get( "dataLabel", _ns.NamespaceName ) )
          .FirstOrDefault( e => ReadIdxAttr( e ) == index );
      if( existing != null )
        return new ExtensionDataLabel( existing, _ns );

      var el = new XElement( XName.Get( "dataLabel", _ns.NamespaceName ),
          new XAttribute( "idx", index.ToString( CultureInfo.InvariantCulture ) ) );
      PlaceInOrder( Xml, el, CxDataLabelsOrder, append: false );
      return new ExtensionDataLabel( el, _ns );
    }

    /// <summary>All per-point labels currently defined.</summary>
    public IEnumerable<ExtensionDataLabel> PointLabels
    {
      get
      {
        // ToList takes a snapshot. Labels added later by ForPoint do not appear in an earlier
        // result, though the listed wrappers still edit live elements.
        return Xml.Elements( XName.Get( "dataLabel", _ns.NamespaceName ) )
            .Select( e => new ExtensionDataLabel( e, _ns ) )
            .ToList();
      }
    }

    #endregion

    #region Construction

    /// <summary>
    /// Creates a cx:dataLabels element positioned at inEnd that shows
    /// category names only.
    /// </summary>
    public ExtensionDataLabels() : base( Document.cx.NamespaceName )
    {
      Licenser.VerifyLicense();
      // Default markup: pos "inEnd" and a visibility child with only categoryName "1"; seriesName
      // and value are "0".
      Xml = CreateExtensionDataLabelsXml( Document.cx.NamespaceName );
    }

    /// <summary>
    /// Wraps an existing element without checking or changing it.
    /// </summary>
    internal ExtensionDataLabels( XElement xml, XNamespace ns ) : base( xml, ns )
    {
    }

    #endregion

    #region Private Methods / Helpers

    private XElement EnsureChild( string localName )
    {
      var el = Xml.Element( XName.Get( localName, _ns.NamespaceName ) );
      if( el == null )
      {
        el = new XElement( XName.Get( localName, _ns.NamespaceName ) );
        PlaceInOrder( Xml, el, CxDataLabelsOrder );
      }
      return el;
    }

    /// <summary>
    /// Returns -1 when idx is missing or not an invariant-culture integer.
    /// </summary>
    private int ReadIdxAttr( XElement element )
    {
      if( !int.TryParse( element.Attribute( "idx" )?.Value,
          NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx ) )
        return -1;
      return idx;
    }

    private bool? GetBoolAttribute( XElement element, string name )
    {
      var attr = element.Attribute( name );
      // Three-state read: absent gives null, "1" gives true, anything else gives false.
      return attr == null ? (bool?)null : attr.Value == "1";
    }

    private void SetBoolAttribute( XElement element, string name, bool? value )
    {
      // Null leaves the attribute as it is, which after RemoveAttributes means absent.
      if( value.HasValue )
        element.SetAttributeValue( name, value.Value ? "1" : "0" );
    }

    private static XElement CreateExtensionDataLabelsXml( XNamespace ns )
    {
      // XElement.Parse without options drops the line breaks and indentation in the literal.
      // string.Format binds the given namespace to the cx prefix.
      return XElement.Parse( string.Format(
          "<cx:dataLabels xmlns:cx=\"{0}\" pos=\"inEnd\">\r\n" +
          "          <cx:visibility seriesName=\"0\" categoryName=\"1\" value=\"0\"/>\r\n" +
          "        </cx:dataLabels>", ns ) );
    }

    #endregion
  }
  #endregion

  #region ExtensionDataLabel
  /// <summary>
  /// SpreadsheetDrawing: a single overridden data label on a ChartEx point.
  /// </summary>
  public class ExtensionDataLabel
  {
    #region Private Members

    private readonly XNamespace _ns;
    private DataLabelVisibility _visibility;

    #endregion

    #region Internal Members

    /// <summary>
    /// The wrapped cx:dataLabel element, which is shared with the collection that produced this
    /// wrapper.
    /// </summary>
    internal XElement Xml { get; set; }

    #endregion

    #region Construction

    internal ExtensionDataLabel( XElement xml, XNamespace ns )
    {
      Xml = xml;
      _ns = ns;
    }

    #endregion

    #region Public Members

    /// <summary>Index of the affected data point; also seeds the idx attribute.</summary>
    public int Index
    {
      get
      {
        // A missing or non-integer idx reads as -1.
        if( !int.TryParse( Xml.Attribute( "idx" )?.Value,
            NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx ) )
          return -1;
        return idx;
      }
      set { Xml.SetAttributeValue( "idx", value.ToString( CultureInfo.InvariantCulture ) ); }
    }

    /// <summary>Per-datapoint number format; null removes it.</summary>
    public string NumberFormat
    {
      get
      {
        return Xml.Element( XName.Get( "numFmt", _ns.NamespaceName ) )?
            .Attribute( "formatCode" )?.Value;
      }
      set
      {
        if( string.IsNullOrEmpty( value ) )
        {
          Xml.Element( XName.Get( "numFmt", _ns.NamespaceName ) )?.Remove();
          return;
        }
        var numFmt = EnsureChild( "numFmt" );
        numFmt.SetAttributeValue( "formatCode", value );
        numFmt.SetAttributeValue( "sourceLinked", "0" );
      }
    }

    /// <summary>
    /// Created lazily; setting it writes the series name, category name and
    /// value flags.
    /// </summary>
    public DataLabelVisibility Visibility
    {
      get
      {
        if( _visibility != null )
          return _visibility;

        var vis = Xml.Element( XName.Get( "visibility", _ns.NamespaceName ) );
        // When the child is absent, the wrapper gets a detached element. Changes then appear in
        // the XML only after the object is assigned back.
        _visibility = new DataLabelVisibility( vis ?? new XElement( XName.Get( "visibility", _ns.NamespaceName ) ) );
        return _visibility;
      }
      set
      {
        // The cache holds the caller's object, not the copy.
        _visibility = value;
        if( value == null )
        {
          Xml.Element( XName.Get( "visibility", _ns.NamespaceName ) )?.Remove();
          return;
        }
        var vis = EnsureChild( "visibility" );
        // The object the getter returns is built on this same element, so its flags are copied
        // before the old attributes are cleared.
        value = new DataLabelVisibility( new XElement( vis.Name ) ) { SeriesName = value.SeriesName, CategoryName = value.CategoryName, Value = value.Value };
        // Only the three flags below are written back. Any other attribute on the existing
        // element, such as connectorLines, is dropped by this clear.
        vis.RemoveAttributes();
        if( value.SeriesName.HasValue )
          vis.SetAttributeValue( "seriesName", value.SeriesName.Value ? "1" : "0" );
        if( value.CategoryName.HasValue )
          vis.SetAttributeValue( "categoryName", value.CategoryName.Value ? "1" : "0" );
        if( value.Value.HasValue )
          vis.SetAttributeValue( "value", value.Value.Value ? "1" : "0" );
      }
    }

    #endregion

    #region Private Methods

    private XElement EnsureChild( string localName )
    {
      var el = Xml.Element( XName.Get( localName, _ns.NamespaceName ) );
      if( el == null )
      {
        el = new XElement( XName.Get( localName, _ns.NamespaceName ) );
        // Uses CxDataLabelOrder, the ordering for a single label, not the collection's
        // CxDataLabelsOrder.
        DataLabelsBase.PlaceInOrder( Xml, el, DataLabelsBase.CxDataLabelOrder );
      }
      return el;
    }

    #endregion
  }
  #endregion
}
