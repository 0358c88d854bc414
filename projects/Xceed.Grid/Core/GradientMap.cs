using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Xceed.UI;

namespace Xceed.Grid
{
  /// <summary>
  /// A background gradient: colours at offsets between 0 and 1, painted across (Horizontal) or
  /// top to bottom (Vertical). A map without stops paints nothing.
  /// </summary>
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  public class GradientMap : ICloneable
  {
    /// <summary>
    /// The field initialisers give a Vertical map with an empty stop list, which paints nothing.
    /// </summary>
    public GradientMap()
    {
    }

    public GradientMap( GradientMode gradientMode, GradientStopList gradientStops )
    {
      if( gradientStops == null )
        throw new ArgumentNullException( "gradientStops" );

      // The list is kept by reference, so stops added to it later also change this map.
      m_gradientMode = gradientMode;
      m_gradientStops = gradientStops;
    }

    public GradientMode GradientMode
    {
      get { return m_gradientMode; }
      set { m_gradientMode = value; }
    }

    public GradientStopList GradientStops
    {
      get { return m_gradientStops; }
    }

    public void GetOffsetColorPairs( out double[] offsets, out Color[] colors )
    {
      // Out parameters must be assigned before they can be passed by ref.
      offsets = null;
      colors = null;
      m_gradientStops.GetOffsetColorPairs( ref offsets, ref colors );
    }

    /// <summary>
    /// Each stop goes into a fresh list, so stops added to or removed from the clone leave this map
    /// alone. Re-adding in order keeps the same order, equal offsets included.
    /// </summary>
    public object Clone()
    {
      GradientStopList stops = new GradientStopList();

      foreach( GradientStop stop in m_gradientStops )
        stops.Add( new GradientStop( stop.Offset, stop.Color ) );

      return new GradientMap( m_gradientMode, stops );
    }

    public override bool Equals( object obj )
    {
      GradientMap other = obj as GradientMap;

      if( other == null )
        return false;

      if( ( other.m_gradientMode != m_gradientMode ) || ( other.m_gradientStops.Count != m_gradientStops.Count ) )
        return false;

      for( int i = 0; i < m_gradientStops.Count; i++ )
      {
        if( !m_gradientStops[ i ].Equals( other.m_gradientStops[ i ] ) )
          return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // Only the mode and the stop count are hashed, so maps that Equals calls equal always hash
      // alike.
      return m_gradientMode.GetHashCode() ^ m_gradientStops.Count;
    }

    private GradientMode m_gradientMode = GradientMode.Vertical;
    private GradientStopList m_gradientStops = new GradientStopList();
  }

  /// <summary>
  /// A colour at an offset (0 to 1) of a gradient.
  /// </summary>
  public class GradientStop
  {
    public GradientStop( double offset, Color color )
    {
      // Both ends are allowed: 0 and 1 are valid offsets.
      if( ( offset < 0d ) || ( offset > 1d ) )
        throw new ArgumentOutOfRangeException( "offset", offset, "The offset must be between 0 and 1." );

      m_offset = offset;
      m_color = color;
    }

    public double Offset
    {
      get { return m_offset; }
    }

    public Color Color
    {
      get { return m_color; }
    }

    public override bool Equals( object obj )
    {
      GradientStop other = obj as GradientStop;
      return ( other != null ) && ( other.m_offset == m_offset ) && ( other.m_color == m_color );
    }

    public override int GetHashCode()
    {
      return m_offset.GetHashCode() ^ m_color.GetHashCode();
    }

    private double m_offset;
    private Color m_color;
  }

  /// <summary>
  /// The stops of a gradient map, kept sorted by offset.
  /// </summary>
  public class GradientStopList : CollectionBase
  {
    public GradientStop this[ int index ]
    {
      get { return ( GradientStop )this.List[ index ]; }
    }

    public int Add( GradientStop gradientStop )
    {
      if( gradientStop == null )
        throw new ArgumentNullException( "gradientStop" );

      int index = 0;

      // The new stop goes after every stop with an offset less than or equal to its own. Stops
      // with equal offsets keep the order they were added in. Example: with 0, 0.5 and 1, adding
      // 0.5 inserts at index 2 and returns 2.
      while( ( index < this.Count ) && ( this[ index ].Offset <= gradientStop.Offset ) )
        index++;

      this.List.Insert( index, gradientStop );
      return index;
    }

    public void Remove( GradientStop gradientStop )
    {
      // List.Remove matches by Equals, so it removes the first stop with the same offset and
      // colour, even if it is another instance.
      this.List.Remove( gradientStop );
    }

    public bool Contains( GradientStop gradientStop )
    {
      return this.List.Contains( gradientStop );
    }

    /// <summary>
    /// The offsets and colours in order; an empty list gives empty arrays.
    /// </summary>
    public void GetOffsetColorPairs( ref double[] offsets, ref Color[] colors )
    {
      int count = this.Count;
      // Whatever arrays the caller passed are replaced, never filled in place.
      offsets = new double[ count ];
      colors = new Color[ count ];

      for( int i = 0; i < count; i++ )
      {
        offsets[ i ] = this[ i ].Offset;
        colors[ i ] = this[ i ].Color;
      }
    }
  }
}
