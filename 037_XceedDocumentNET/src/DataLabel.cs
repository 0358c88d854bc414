/*
 * Wraps one dLbl XML element and edits it in place, so every getter reads the live element and
 * every setter rewrites it at once. The element is kept in one of two shapes: a delete marker, or
 * a group of formatting and visibility children. idx and extLst survive in both shapes. Setters
 * that add group content go through EnsureGroupChild or SwitchToGroupBranch, which drop the delete
 * marker first. Setting Delete to true strips the group children. New children are handed to
 * DataLabelsBase.PlaceInOrder with DLblOrder rather than appended directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
  /// <summary>
  /// SpreadsheetDrawing: a single overridden data label inside a dLbls list.
  /// </summary>
  public class DataLabel
  {
    /// <summary>
    /// Namespace used for every child lookup and creation. It is not taken from the element itself.
    /// </summary>
    private readonly XNamespace _ns;

    /// <summary>
    /// The wrapped dLbl element. All properties operate on it directly, so changes show up for
    /// anything else holding the same element.
    /// </summary>
    internal XElement Xml { get; set; }

    internal DataLabel( XElement xml, XNamespace ns )
    {
      Xml = xml;
      _ns = ns;
    }

    /// <summary>Index of the affected data point; also seeds the idx element.</summary>
    public int Index
    {
      // Yields -1 when idx is missing or not an integer.
      get { return ReadIndex( Xml ); }
      set
      {
        // idx may sit alongside the delete marker, so this setter does not switch to the group
        // branch.
        var idx = Xml.Element( XName.Get( "idx", _ns.NamespaceName ) );
        if( idx == null )
        {
          idx = new XElement( XName.Get( "idx", _ns.NamespaceName ) );
          DataLabelsBase.PlaceInOrder( Xml, idx, DataLabelsBase.DLblOrder );
        }
        // Invariant culture keeps locale group separators out of the value, so 1234 is written as
        // "1234".
        idx.SetAttributeValue( "val", value.ToString( CultureInfo.InvariantCulture ) );
      }
    }

    /// <summary>Switching this to true strips all group siblings.</summary>
    public bool Delete
    {
      get
      {
        var del = Xml.Element( XName.Get( "delete", _ns.NamespaceName ) );
        // Only the literal "1" counts as deleted. A missing element or any other value, such as
        // "0" or "true", reads as false.
        return del != null && (string)del.Attribute( "val" ) == "1";
      }
      set
      {
        if( value )
        {
          // ToList snapshots the children so removing them does not disturb the enumeration.
          foreach( var child in Xml.Elements().ToList() )
          {
            var local = child.Name.LocalName;
            if( local != "idx" && local != "extLst" )
              child.Remove();
          }
          // Any earlier delete element was just removed with the other children, so creating a
          // fresh one here leaves no duplicate.
          var del = new XElement( XName.Get( "delete", _ns.NamespaceName ),
              new XAttribute( "val", "1" ) );
          DataLabelsBase.PlaceInOrder( Xml, del, DataLabelsBase.DLblOrder );
        }
        else
        {
          var existing = Xml.Element( XName.Get( "delete", _ns.NamespaceName ) );
          // When formatting children exist, the label is already in group form, so an explicit
          // delete element is dropped instead of being written as "0".
          if( HasGroupChild() )
          {
            existing?.Remove();
            return;
          }
          // With no group children, the label keeps a delete element set to "0" rather than being
          // left with only idx.
          if( existing == null )
            existing = DataLabelsBase.PlaceInOrder( Xml,
                new XElement( XName.Get( "delete", _ns.NamespaceName ) ),
                DataLabelsBase.DLblOrder );
          existing.SetAttributeValue( "val", "0" );
        }
      }
    }

    public DataLabelPositionType? Position
    {
      get
      {
        return XElementHelpers.GetValueToEnum<DataLabelPositionType?>(
            Xml.Element( XName.Get( "dLblPos", _ns.NamespaceName ) ), "val" );
      }
      set
      {
        // Clearing removes only dLblPos and leaves any delete marker in place.
        if( !value.HasValue )
        {
          Xml.Element( XName.Get( "dLblPos", _ns.NamespaceName ) )?.Remove();
          return;
        }
        // EnsureGroupChild removes the delete marker before the position is written.
        var dLblPos = EnsureGroupChild( "dLblPos" );
        XElementHelpers.SetValueFromEnum<DataLabelPositionType?>( dLblPos, value, "val" );
      }
    }

    /// <summary>Embedded rich text, replacing any linked data reference.</summary>
    public string CustomText
    {
      get
      {
        var tx = Xml.Element( XName.Get( "tx", _ns.NamespaceName ) );
        if( tx == null )
          return null;
        var aXml = Document.a.NamespaceName;
        // Only the first a:t run is returned, so text split across several runs reads back as its
        // first piece.
        return tx.Descendants( XName.Get( "t", aXml ) ).FirstOrDefault()?.Value;
      }
      set
      {
        // The old tx is removed even when the new value is null, so assigning null clears the
        // custom text.
        Xml.Element( XName.Get( "tx", _ns.NamespaceName ) )?.Remove();
        if( value == null )
          return;
        SwitchToGroupBranch();
        var aXml = Document.a.NamespaceName;
        // Builds a one-paragraph, one-run rich text body. rPr carries a fixed lang of en-US, and
        // the whole string goes into a single a:t element.
        var tx = new XElement( XName.Get( "tx", _ns.NamespaceName ),
            new XElement( XName.Get( "rich", _ns.NamespaceName ),
                new XElement( XName.Get( "bodyPr", aXml ) ),
                new XElement( XName.Get( "lstStyle", aXml ) ),
                new XElement( XName.Get( "p", aXml ),
                    new XElement( XName.Get( "r", aXml ),
                        new XElement( XName.Get( "rPr", aXml ), new XAttribute( "lang", "en-US" ) ),
                        new XElement( XName.Get( "t", aXml ), value ) ) ) ) );
        DataLabelsBase.PlaceInOrder( Xml, tx, DataLabelsBase.DLblOrder );
      }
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
        // Unlike Separator, an empty string also removes the format here.
        if( string.IsNullOrEmpty( value ) )
        {
          Xml.Element( XName.Get( "numFmt", _ns.NamespaceName ) )?.Remove();
          return;
        }
        var numFmt = EnsureGroupChild( "numFmt" );
        numFmt.SetAttributeValue( "formatCode", value );
        // sourceLinked "0" marks the format as set on the label rather than linked to the source
        // data.
        numFmt.SetAttributeValue( "sourceLinked", "0" );
      }
    }

    /// <summary>Per-datapoint separator; null removes it.</summary>
    public string Separator
    {
      get { return Xml.Element( XName.Get( "separator", _ns.NamespaceName ) )?.Value; }
      set
      {
        // Only null removes the separator. An empty string is stored as an empty separator
        // element.
        if( value == null )
        {
          Xml.Element( XName.Get( "separator", _ns.NamespaceName ) )?.Remove();
          return;
        }
        EnsureGroupChild( "separator" ).Value = value;
      }
    }

    /// <summary>
    /// The Show properties share GetBoolValue and SetBoolValue. Writing false still creates the
    /// element with val "0" and removes any delete marker.
    /// </summary>
    public bool ShowValue
    {
      get { return GetBoolValue( "showVal" ); }
      set { SetBoolValue( "showVal", value ); }
    }

    public bool ShowCategoryName
    {
      get { return GetBoolValue( "showCatName" ); }
      set { SetBoolValue( "showCatName", value ); }
    }

    public bool ShowSeriesName
    {
      get { return GetBoolValue( "showSerName" ); }
      set { SetBoolValue( "showSerName", value ); }
    }

    public bool ShowLegendKey
    {
      get { return GetBoolValue( "showLegendKey" ); }
      set { SetBoolValue( "showLegendKey", value ); }
    }

    public bool ShowPercent
    {
      get { return GetBoolValue( "showPercent" ); }
      set { SetBoolValue( "showPercent", value ); }
    }

    public bool ShowBubbleSize
    {
      get { return GetBoolValue( "showBubbleSize" ); }
      set { SetBoolValue( "showBubbleSize", value ); }
    }

    /// <summary>
    /// Manual placement of this single label, edge-anchored.
    /// </summary>
    public void SetManualPosition( double x, double y )
    {
      // A second call replaces any earlier layout child.
      SwitchToGroupBranch();
      Xml.Element( XName.Get( "layout", _ns.NamespaceName ) )?.Remove();
      var inv = CultureInfo.InvariantCulture;
      // Both modes are fixed to edge. SetManualPosition(0.25, 0.1) writes x val "0.25" and y val
      // "0.1" in any locale, because of the invariant culture.
      var layout = new XElement( XName.Get( "layout", _ns.NamespaceName ),
          new XElement( XName.Get( "manualLayout", _ns.NamespaceName ),
              new XElement( XName.Get( "xMode", _ns.NamespaceName ),
                  new XAttribute( "val", "edge" ) ),
              new XElement( XName.Get( "yMode", _ns.NamespaceName ),
                  new XAttribute( "val", "edge" ) ),
              new XElement( XName.Get( "x", _ns.NamespaceName ),
                  new XAttribute( "val", x.ToString( inv ) ) ),
              new XElement( XName.Get( "y", _ns.NamespaceName ),
                  new XAttribute( "val", y.ToString( inv ) ) ) ) );
      DataLabelsBase.PlaceInOrder( Xml, layout, DataLabelsBase.DLblOrder );
    }

    /// <summary>
    /// Takes the namespace from the element it is given rather than from a wrapper, so it works on
    /// raw dLbl elements. Returns -1 when idx or its val attribute is missing or not an integer.
    /// </summary>
    internal static int ReadIndex( XElement dLbl )
    {
      if( !int.TryParse( dLbl.Element( XName.Get( "idx", dLbl.Name.NamespaceName ) )?
              .Attribute( "val" )?.Value,
          NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx ) )
        return -1;
      return idx;
    }

    private bool HasGroupChild()
    {
      foreach( var child in Xml.Elements() )
      {
        var local = child.Name.LocalName;
        // idx, delete and extLst are neutral. Any other child, even an unrecognised one, makes the
        // label count as group form.
        if( local != "idx" && local != "delete" && local != "extLst" )
          return true;
      }
      return false;
    }

    /// <summary>
    /// Removing the delete marker is the whole switch. Callers then add their own children.
    /// </summary>
    private void SwitchToGroupBranch()
    {
      Xml.Element( XName.Get( "delete", _ns.NamespaceName ) )?.Remove();
    }

    /// <summary>
    /// An existing child is reused, so repeated setters update one element instead of adding
    /// duplicates.
    /// </summary>
    private XElement EnsureGroupChild( string localName )
    {
      SwitchToGroupBranch();
      var el = Xml.Element( XName.Get( localName, _ns.NamespaceName ) );
      if( el == null )
      {
        el = new XElement( XName.Get( localName, _ns.NamespaceName ) );
        DataLabelsBase.PlaceInOrder( Xml, el, DataLabelsBase.DLblOrder );
      }
      return el;
    }

    private bool GetBoolValue( string elementName )
    {
      var el = Xml.Element( XName.Get( elementName, _ns.NamespaceName ) );
      // A missing element, or any val other than "1", reads as false.
      return el != null && (string)el.Attribute( "val" ) == "1";
    }

    private void SetBoolValue( string elementName, bool value )
    {
      EnsureGroupChild( elementName ).SetAttributeValue( "val", value ? "1" : "0" );
    }
  }

}
