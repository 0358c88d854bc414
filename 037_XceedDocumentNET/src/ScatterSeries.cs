/*
 * Wraps a chart series XML element that pairs a numeric X cache with a numeric Y cache, and
 * presents the points as value lists and as ScatterDataPoint objects. The fields _numCacheX and
 * _numCacheY are live references into the series XML, so the XValues and YValues setters and Bind
 * rewrite the document tree directly rather than a copy. _scatterPoints is a lazy cache: each
 * value setter clears it, DataPoints rebuilds it from the XML on the next read, and Bind fills it
 * directly through InitializeDataPoint and InsertDataPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  public class ScatterSeries : BaseSeries
  {
    /// <summary>
    /// The numCache element under xVal/numRef. It is created empty by the public constructor and
    /// located in the existing XML by the internal one, where it stays null if that path is absent.
    /// </summary>
    XElement _numCacheX;
    XElement _numCacheY;
    /// <summary>
    /// Null until DataPoints is read or Bind runs, and reset to null by the value setters so that
    /// stale points are rebuilt.
    /// </summary>
    List<ScatterDataPoint> _scatterPoints;
    /// <summary>
    /// The getter returns the raw text of each pt/v element as a string, not a parsed number, and
    /// skips pt elements that have no v child.
    /// </summary>
    public IList XValues
    {
      get
      {
        List<object> values = new List<object>();

        foreach( XElement pt in _numCacheX.Elements( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ) ) )
        {
          XElement numericValue = pt.Element( XName.Get( "v", Document.DrawingNamespace.NamespaceName ) );

          if( numericValue != null )
            values.Add( numericValue.Value );
        }

        return values;
      }
      set
      {
        // The existing formatCode is captured before RemoveAll, because RemoveAll also deletes it
        // along with every other child and attribute, and it is re-added first.
        XElement formatCode = _numCacheX.Element( XName.Get( "formatCode", Document.DrawingNamespace.NamespaceName ) );
        _numCacheX.RemoveAll();

        // A null value leaves the cache completely empty, without even a formatCode or ptCount.
        // For example, setting { 1.5, 2 } writes formatCode, ptCount val=2, then pt idx=0 v=1.5
        // and pt idx=1 v=2.
        if( value != null )
        {
          XElement newFormatCode = formatCode ?? new XElement( XName.Get( "formatCode", Document.DrawingNamespace.NamespaceName ), "General" );
          _numCacheX.Add( newFormatCode );
          _numCacheX.Add( new XElement( XName.Get( "ptCount", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "val" ), value.Count ) ) );

          int idx = 0;

          foreach( object item in value )
          {
            // Each item must be convertible to double, or Convert throws partway through. In that
            // case the points already added stay in the cache.
            double dItem = Convert.ToDouble( item, CultureInfo.InvariantCulture );
            XElement addPoint = new XElement( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "idx" ), idx ), new XElement( XName.Get( "v", Document.DrawingNamespace.NamespaceName ), dItem ) );
            _numCacheX.Add( addPoint );

            idx += 1;
          }
        }

        // Forces DataPoints to re-read the XML, so the point objects reflect the new values on the
        // next access.
        _scatterPoints = null;
      }
    }
    /// <summary>
    /// This mirrors XValues exactly, but works on the yVal cache. The strings returned come from
    /// pt/v text.
    /// </summary>
    public IList YValues
    {
      get
      {
        List<object> values = new List<object>();

        foreach( XElement pt in _numCacheY.Elements( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ) ) )
        {
          XElement v = pt.Element( XName.Get( "v", Document.DrawingNamespace.NamespaceName ) );

          if( v != null )
            values.Add( v.Value );
        }

        return values;
      }
      set
      {
        XElement formatCode = _numCacheY.Element( XName.Get( "formatCode", Document.DrawingNamespace.NamespaceName ) );
        // RemoveAll clears the formatCode as well, which is why it was saved on the line above.
        _numCacheY.RemoveAll();

        if( value != null )
        {
          XElement newFormatCode = formatCode ?? new XElement( XName.Get( "formatCode", Document.DrawingNamespace.NamespaceName ), "General" );
          _numCacheY.Add( newFormatCode );
          _numCacheY.Add( new XElement( XName.Get( "ptCount", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "val" ), value.Count ) ) );

          int idx = 0;

          foreach( object item in value )
          {
            double dItem = Convert.ToDouble( item, CultureInfo.InvariantCulture );
            XElement addPoint = new XElement( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "idx" ), idx ), new XElement( XName.Get( "v", Document.DrawingNamespace.NamespaceName ), dItem ) );
            _numCacheY.Add( addPoint );
            idx += 1;
          }
        }

        _scatterPoints = null;
      }
    }
    /// <summary>
    /// On first access the points are parsed from the series XML. After that the cached list is
    /// returned until a value setter clears it.
    /// </summary>
    public List<ScatterDataPoint> DataPoints
    {
      get
      {
        if( _scatterPoints == null )
        {
          _scatterPoints = new List<ScatterDataPoint>();

          // This reads the full xVal/numRef/numCache path from Xml itself instead of using
          // _numCacheX, so it reflects whatever the series XML currently holds.
          List<XElement> xVals = this.Xml.Element( XName.Get( "xVal", Document.DrawingNamespace.NamespaceName ) )?.Element( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ) )?.Element( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) )?.Elements( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ) )?.ToList();
          List<XElement> yVals = this.Xml.Element( XName.Get( "yVal", Document.DrawingNamespace.NamespaceName ) )?.Element( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ) )?.Element( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) )?.Elements( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ) )?.ToList();

          // Any missing cache, an empty cache, or a mismatch in counts throws an exception instead
          // of returning a partial list.
          if( xVals == null || yVals == null || xVals.Count == 0 || yVals.Count == 0 || xVals.Count != yVals.Count )
            throw new Exception( "Inconsistent or missing data point bindings for scatter chart." );

          // X and Y values are paired by their position in the lists, not by their idx attributes.
          // The idx stored on the point is taken from the X pt only.
          for( int i = 0; i < xVals.Count; i++ )
          {
            XElement pt = xVals[ i ];
            XElement valX = pt.Element( XName.Get( "v", Document.DrawingNamespace.NamespaceName ) );
            XElement valY = yVals[ i ].Element( XName.Get( "v", Document.DrawingNamespace.NamespaceName ) );
            double x;
            bool xParseSuccess = double.TryParse( valX?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out x );
            double y;
            bool yParseSuccess = double.TryParse( valY?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out y );

            // A pair whose X or Y text does not parse as a number is skipped, so the result can be
            // shorter than the caches.
            if( xParseSuccess && yParseSuccess )
            {
              int idx;
              bool idxParseSuccess = int.TryParse( pt.Attribute( XName.Get( "idx" ) )?.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out idx );

              if( idxParseSuccess )
              {
                ScatterDataPoint loadPoint = new ScatterDataPoint( idx, x, y );
                loadPoint.PackagePart = this.PackagePart;
                _scatterPoints.Add( loadPoint );
              }
            }
          }


          //<c:dPt>
          //  <c:idx val="2"/>
          //  <c:marker>
          //    <c:symbol val="circle"/>
          //    <c:spPr>
          //      <a:solidFill>
          //        <a:srgbClr val="FF0000"/>
          //      </a:solidFill>
          //      <a:ln>
          //        <a:noFill/>
          //      </a:ln>
          //    </c:spPr>
          //  </c:marker>
          //</c:dPt>

          List<XElement> loadPoints = this.Xml.Elements( XName.Get( "dPt", Document.DrawingNamespace.NamespaceName ) )?.ToList();

          // Each dPt element is attached to the loaded point whose Idx equals its c:idx val. A dPt
          // whose idx has no matching point, is unparseable, or is missing is ignored.
          if( loadPoints != null )
          {
            foreach( XElement lP in loadPoints )
            {
              XAttribute idx = lP.Element( XName.Get( "idx", Document.DrawingNamespace.NamespaceName ) )?.Attribute( XName.Get( "val" ) );
              if( idx != null )
              {
                int val;
                if( int.TryParse( idx.Value, out val ) )
                {
                  ScatterDataPoint targetPoint = _scatterPoints.FirstOrDefault( bp => bp.Idx == val );
                  if( targetPoint != null )
                  {
                    targetPoint.Xml = lP;
                    // MarkerXml is called again after Xml is replaced, so the point picks up the
                    // marker from the matching dPt.
                    targetPoint.MarkerXml();
                  }
                }
              }
            }
          }
        }

        return _scatterPoints;
      }
    }

    /// <summary>
    /// The base class receives the cached list as it stands, which is null until DataPoints has
    /// been read or Bind has run.
    /// </summary>
    protected override IEnumerable<DataPointBase> LoadedDataPoints
    {
      get
      {
        return _scatterPoints;
      }
    }

    /// <summary>
    /// Builds a new ser element that holds the name as a single string cache point,
    /// invertIfNegative set to 0, and empty xVal and yVal references. The two cache fields are
    /// embedded inside that element.
    /// </summary>
    public ScatterSeries( string name ) : base( name )
    {
      _numCacheX = new XElement( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) );
      _numCacheY = new XElement( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) );

      XElement series =
        new XElement( XName.Get( "ser", Document.DrawingNamespace.NamespaceName ),
          new XElement( XName.Get( "tx", Document.DrawingNamespace.NamespaceName ),
              new XElement( XName.Get( "strRef", Document.DrawingNamespace.NamespaceName ),
                  new XElement( XName.Get( "f", Document.DrawingNamespace.NamespaceName ), "" ),
                  new XElement( XName.Get( "strCache", Document.DrawingNamespace.NamespaceName ),
                      new XElement( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ),
                          new XAttribute( XName.Get( "idx" ), "0" ),
                          new XElement( XName.Get( "v", Document.DrawingNamespace.NamespaceName ), name ) ) ) ) ),
          new XElement( XName.Get( "invertIfNegative", Document.DrawingNamespace.NamespaceName ), "0" ),
          new XElement( XName.Get( "xVal", Document.DrawingNamespace.NamespaceName ),
              new XElement( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ),
                  new XElement( XName.Get( "f", Document.DrawingNamespace.NamespaceName ), "" ),
                  _numCacheX ) ),
          new XElement( XName.Get( "yVal", Document.DrawingNamespace.NamespaceName ),
              new XElement( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ),
                  new XElement( XName.Get( "f", Document.DrawingNamespace.NamespaceName ), "" ),
                  _numCacheY ) ) );

      this.SetXml( series );
    }
    /// <summary>
    /// Wraps existing series XML. The first numCache found under each numRef is adopted, at any
    /// depth.
    /// </summary>
    internal ScatterSeries( XElement xml ) : base( xml )
    {
      SetXml( xml );

      XElement xVal = xml.Element( XName.Get( "xVal", Document.DrawingNamespace.NamespaceName ) );
      // If xVal, its numRef or its numCache is absent, _numCacheX stays null. XValues and Bind
      // would then fail on it.
      if( xVal != null )
      {
        XElement xNumRef = xVal.Descendants( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ) ).FirstOrDefault();

        if( xNumRef != null )
          _numCacheX = xNumRef.Descendants( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) ).FirstOrDefault();
      }

      XElement yVal = xml.Element( XName.Get( "yVal", Document.DrawingNamespace.NamespaceName ) );

      if( yVal != null )
      {
        XElement yNumRef = yVal.Descendants( XName.Get( "numRef", Document.DrawingNamespace.NamespaceName ) ).FirstOrDefault();

        if( yNumRef != null )
          _numCacheY = yNumRef.Descendants( XName.Get( "numCache", Document.DrawingNamespace.NamespaceName ) ).FirstOrDefault();
      }

      MarkerXml();
    }

    /// <summary>
    /// Rewrites both caches from a collection. Each item's runtime type must expose the named
    /// properties with values convertible to double. The point list is built at the same time, so
    /// DataPoints returns these points without re-parsing the XML or applying dPt styles.
    /// </summary>
    public void Bind( ICollection list, string xValuePropertyName, string yValuePropertyName )
    {
      XElement ptCount = new XElement( XName.Get( "ptCount", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "val" ), list.Count ) );
      XElement numFmt = new XElement( XName.Get( "formatCode", Document.DrawingNamespace.NamespaceName ), "General" );

      // Both caches are emptied fully, including any formatCode, before the General format and the
      // shared count are added.
      _numCacheX.RemoveAll();
      _numCacheY.RemoveAll();

      _numCacheX.Add( numFmt );
      _numCacheX.Add( ptCount );

      _numCacheY.Add( numFmt );
      _numCacheY.Add( ptCount );

      // A fresh list has to exist before the loop, because InsertDataPoint ignores points while
      // _scatterPoints is null.
      InitializeDataPoint();

      int idx = 0;
      double x;
      XElement pt;

      foreach( object item in list )
      {
        x = Convert.ToDouble( item.GetType().GetProperty( xValuePropertyName ).GetValue( item, null ) );
        pt = new XElement( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "idx" ), idx ), new XElement( XName.Get( "v", Document.DrawingNamespace.NamespaceName ), x ) );
        _numCacheX.Add( pt );

        double y = Convert.ToDouble( item.GetType().GetProperty( yValuePropertyName ).GetValue( item, null ) );
        pt = new XElement( XName.Get( "pt", Document.DrawingNamespace.NamespaceName ), new XAttribute( XName.Get( "idx" ), idx ), new XElement( XName.Get( "v", Document.DrawingNamespace.NamespaceName ), y ) );
        _numCacheY.Add( pt );

        // Each point shares its index with the X and Y pt elements written just above it, so index
        // 0 pairs the first item's two values.
        InsertDataPoint( new ScatterDataPoint( idx, x, y ) );
        idx += 1;
      }
    }
    protected override void InitializeDataPoint()
    {
      _scatterPoints = new List<ScatterDataPoint>();
    }
    /// <summary>
    /// Nothing is added when the list has not been initialized. A point of a type other than
    /// ScatterDataPoint makes the cast throw.
    /// </summary>
    protected override void InsertDataPoint( DataPointBase dataPoint )
    {
      if( dataPoint != null && _scatterPoints != null )
        _scatterPoints.Add( ( ScatterDataPoint )dataPoint );
    }
  }
}
