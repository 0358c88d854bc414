/*
 * Keeps one Border per BorderType for a style, creating its map only when needed, and reports
 * every edit as a property change named "Side.Property". The indexer's getter adds an empty Border
 * for a missing side. Its setter replaces, adds or drops a side and raises "Side.Border" with the
 * old and new values. Add subscribes to each stored Border's PropertyChanged and Remove
 * unsubscribes, so BorderChanged can re-raise a border's own changes prefixed with its side.
 * Merge, Clone and UpdateFromBorders copy entries as Border clones, and the static helpers map
 * sides to names and split or rewrite "Side.Property" strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class BorderCollection : StyleBase<BorderCollection>
  {
    internal const string BorderProperty = "Border";

    /// <summary>
    /// Null until a side is first stored, and Remove sets it back to null when the last side goes,
    /// so Count, Equals, GetHashCode and the copy methods all check for null first.
    /// </summary>
    Dictionary<BorderType, Border> m_borders;

    internal BorderCollection()
    {
    }

    /// <summary>
    /// Clone uses this to pass the source and readonly flag to StyleBase, then adds the cloned
    /// entries itself.
    /// </summary>
    BorderCollection( BorderCollection baseBorder, bool isReadonly = false )
      : base( baseBorder, isReadonly )
    {
    }

    public Border this[ BorderType borderType ]
    {
      get
      {
        if( m_borders == null )
          m_borders = new Dictionary<BorderType, Border>();

        Border border;
        // Reading a missing side is not side-effect free: it stores a new default Border through
        // Add, which raises Count and subscribes to that Border.
        if( this.TryGetValue( borderType, out border ) )
          return border;
        else
          return this.Add( borderType, new Border() );
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly BorderCollection!" );

        if( m_borders == null )
          m_borders = new Dictionary<BorderType, Border>();

        Border border;
        if( this.TryGetValue( borderType, out border ) )
        {
          // An equal value keeps the existing Border instance and raises no event.
          if( !border.Equals( value ) )
          {
            this.Remove( borderType );
            // A null value or one with LineStyle.None removes the side instead of storing it. For
            // example, setting Left to a None border when Left was Thin raises "Left.Border" with
            // the Thin border as old value and null as new value.
            Border newBorder = ( value != null && value.Style != LineStyle.None ) ? this.Add( borderType, value ) : null;
            OnPropertyChanged( borderType.ToString() + "." + BorderCollection.BorderProperty, border, newBorder );
          }
        }
        else
        {
          // The event fires even when nothing is stored, in which case both old and new values are
          // null.
          Border newBorder = ( value != null && value.Style != LineStyle.None ) ? this.Add( borderType, value ) : null;
          OnPropertyChanged( borderType.ToString() + "." + BorderCollection.BorderProperty, null, newBorder );
        }
      }
    }

    internal int Count
    {
      get
      {
        return m_borders == null ? 0 : m_borders.Count;
      }
    }

    /// <summary>
    /// Equality is by content and ignores order: both maps must hold the same number of sides, and
    /// each side's Border must Equal the other's Border for that side.
    /// </summary>
    public override bool Equals( object obj )
    {
      var other = obj as BorderCollection;
      if( other == null )
        return false;

      if( m_borders == null && other.m_borders == null )
        return true;

      if( m_borders == null && other.m_borders != null ||
        m_borders != null && other.m_borders == null )
        return false;

      if( m_borders.Count != other.m_borders.Count )
        return false;

      foreach( var borderEntry in m_borders )
      {
        Border otherBorder;
        if( other.TryGetValue( borderEntry.Key, out otherBorder ) )
        {
          if( !borderEntry.Value.Equals( otherBorder ) )
            return false;
        }
        else
          return false;
      }

      return true;
    }

    /// <summary>
    /// XOR of the Border hashes, which is order-independent to match Equals. The side keys are not
    /// hashed, so the same Border stored on Left or on Top gives the same value.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = 0;

      if( m_borders != null )
      {
        foreach( var borderEntry in m_borders )
        {
          hashCode = hashCode ^ borderEntry.Value.GetHashCode();
        }
      }

      return hashCode;
    }

    /// <summary>
    /// Each side gets its own new Border, so a later edit to one side leaves the others alone. Each
    /// assignment goes through the indexer and raises its own event, and LineStyle.None removes all
    /// four sides.
    /// </summary>
    public void SetOutline( LineStyle lineStyle, Color? color = null )
    {
      // Use black color if not specified.
      var mColor = color == null ? Color.Black : color.Value;

      this[ BorderType.Left ] = new Border() { Style = lineStyle, Color = mColor };
      this[ BorderType.Right ] = new Border() { Style = lineStyle, Color = mColor };
      this[ BorderType.Top ] = new Border() { Style = lineStyle, Color = mColor };
      this[ BorderType.Bottom ] = new Border() { Style = lineStyle, Color = mColor };
    }

    /// <summary>
    /// A null theme color falls back to a plain black outline instead of a theme-colored one.
    /// </summary>
    public void SetThemeOutline( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      if( themeColor == null )
      {
        this.SetOutline( lineStyle, null );
        return;
      }

      this[ BorderType.Left ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[ BorderType.Right ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[ BorderType.Top ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[ BorderType.Bottom ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    /// <summary>
    /// Both diagonals are always set together, which matches GetBorderTypeAsString giving them the
    /// single name "diagonal".
    /// </summary>
    public void SetDiagonals( LineStyle lineStyle, Color? color = null )
    {
      var mColor = color == null ? Color.Black : color.Value;

      this[ BorderType.DiagonalDown ] = new Border() { Style = lineStyle, Color = mColor };
      this[ BorderType.DiagonalUp ] = new Border() { Style = lineStyle, Color = mColor };
    }

    public void SetThemeDiagonals( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      if( themeColor == null )
      {
        this.SetDiagonals( lineStyle, null );
        return;
      }

      this[ BorderType.DiagonalDown ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[ BorderType.DiagonalUp ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    public void SetInside( LineStyle lineStyle, Color? color = null )
    {
      var mColor = color == null ? Color.Black : color.Value;

      this[ BorderType.Horizontal ] = new Border() { Style = lineStyle, Color = mColor };
      this[ BorderType.Vertical ] = new Border() { Style = lineStyle, Color = mColor };
    }

    public void SetThemeInside( LineStyle lineStyle, ThemeColor themeColor = null )
    {
      if( themeColor == null )
      {
        this.SetInside( lineStyle, null );
        return;
      }

      this[ BorderType.Horizontal ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
      this[ BorderType.Vertical ] = new Border() { Style = lineStyle, ThemeColor = themeColor };
    }

    /// <summary>
    /// Horizontal, Vertical and any other value fall to default and return null, so callers must
    /// handle a null name.
    /// </summary>
    internal static string GetBorderTypeAsString( BorderType borderType )
    {
      switch( borderType )
      {
        case BorderType.Top:
          return "top";
        case BorderType.Bottom:
          return "bottom";
        case BorderType.Left:
          return "left";
        case BorderType.Right:
          return "right";
        case BorderType.DiagonalUp:
        case BorderType.DiagonalDown:
          return "diagonal";
        default:
          return null;
      }
    }

    /// <summary>
    /// Splits on '.', so "Left.Color" gives (Left, "Color"). "Left", "A.B.C", an unknown side or a
    /// property such as "Left.Fill" all give null.
    /// </summary>
    internal static Tuple<BorderType, string> GetBorderProperty( string propertyName )
    {
      if( propertyName == null )
        return null;

      var nameParts = propertyName.Split( '.' );
      if( nameParts.Count() != 2 )
        return null;

      BorderType borderType;
      if( !Enum.TryParse<BorderType>( nameParts[ 0 ], out borderType ) )
        return null;

      var property = nameParts[ 1 ];
      if( property != "Color" && property != "Style" && property != "BorderThemeColor" && property != BorderCollection.BorderProperty )
        return null;

      return Tuple.Create( borderType, property );
    }

    /// <summary>
    /// Replaces only the side part, so ("Left.Color", Top) gives "Top.Color". Null comes back as
    /// null, and a name without exactly two parts gives null. The property part is not validated.
    /// </summary>
    internal static string ModifyBorderPropertyName( string originalPropertyName, BorderType newBorderType )
    {
      if( originalPropertyName == null )
        return originalPropertyName;

      var nameParts = originalPropertyName.Split( '.' );
      if( nameParts.Count() != 2 )
        return null;

      nameParts[ 0 ] = newBorderType.ToString();
      return string.Join( ".", nameParts );
    }

    /// <summary>
    /// Holds empty Borders for Left, Right, Top, Bottom and DiagonalDown only. DiagonalUp,
    /// Horizontal and Vertical are absent, so they read as missing until the indexer creates them.
    /// </summary>
    internal static BorderCollection GetDefaultBorders()
    {
      var borders = new BorderCollection();
      borders.Add( BorderType.Left, new Border() );
      borders.Add( BorderType.Right, new Border() );
      borders.Add( BorderType.Top, new Border() );
      borders.Add( BorderType.Bottom, new Border() );
      borders.Add( BorderType.DiagonalDown, new Border() );

      return borders;
    }

    internal override void SetProperties( BorderCollection baseBorders, bool isReadonly = false )
    { }

    internal override void SetProperty( string propertyName, object newPropertyValue )
    { }

    /// <summary>
    /// A side missing here receives a writable clone of the incoming Border, and a side present
    /// here has the incoming one merged into its own instance. Add raises no collection-level
    /// event.
    /// </summary>
    internal override void Merge( BorderCollection borders )
    {
      if( borders.m_borders == null )
        return;

      foreach( KeyValuePair<BorderType, Border> borderIndexPair in borders.m_borders )
      {
        Border border;
        if( !this.TryGetValue( borderIndexPair.Key, out border ) )
          this.Add( borderIndexPair.Key, borderIndexPair.Value.Clone( false ) );
        else
          border.Merge( borderIndexPair.Value );
      }
    }

    /// <summary>
    /// Every entry is a Border.Clone result with the same readonly flag as the collection, not the
    /// original instance.
    /// </summary>
    internal BorderCollection Clone( bool isReadonly )
    {
      var borders = new BorderCollection( this, isReadonly );
      if( m_borders != null )
      {
        foreach( KeyValuePair<BorderType, Border> borderIndexPair in m_borders )
        {
          borders.Add( borderIndexPair.Key, borderIndexPair.Value.Clone( isReadonly ) );
        }
      }

      return borders;
    }

    internal bool TryGetValue( BorderType borderType, out Border border )
    {
      if( m_borders == null )
      {
        border = null;
        return false;
      }

      return m_borders.TryGetValue( borderType, out border );
    }

    /// <summary>
    /// Adds writable clones that overwrite matching sides and keeps sides that baseBorders lacks. A
    /// baseBorders with no map changes nothing.
    /// </summary>
    internal void UpdateFromBorders( BorderCollection baseBorders )
    {
      IEnumerable<KeyValuePair<BorderType, Border>> borderEntries = baseBorders.m_borders;
      if( borderEntries != null )
      {
        foreach( KeyValuePair<BorderType, Border> entry in borderEntries )
        {
          this.Add( entry.Key, entry.Value.Clone( false ) );
        }
      }
    }

    /// <summary>
    /// Removing first lets an existing side be replaced without Dictionary.Add throwing on a
    /// duplicate key. The border must be non-null because it is subscribed to before being stored,
    /// and the setter filters out null before calling this method.
    /// </summary>
    internal Border Add( BorderType borderType, Border border )
    {
      if( m_borders == null )
        m_borders = new Dictionary<BorderType, Border>();

      m_borders.Remove( borderType );
      border.PropertyChanged += BorderChanged;
      m_borders.Add( borderType, border );
      return border;
    }

    /// <summary>
    /// Unsubscribes before removing, so a detached Border's later changes no longer reach this
    /// collection. A side that is not present is ignored.
    /// </summary>
    internal void Remove( BorderType borderType )
    {
      Border border;
      if( this.TryGetValue( borderType, out border ) )
      {
        border.PropertyChanged -= BorderChanged;
        m_borders.Remove( borderType );

        if( this.Count == 0 )
          m_borders = null;
      }
    }

    internal void RemoveAll()
    {
      if( m_borders != null )
      {
        // Iterates a ToList snapshot because Remove changes the dictionary during the loop and can
        // set it to null.
        foreach( var borderEntry in m_borders.ToList() )
        {
          this.Remove( borderEntry.Key );
        }
      }
    }

    /// <summary>
    /// Re-raises a Border's change with its side as a prefix, so a Color change on the Left border
    /// is reported as "Left.Color".
    /// </summary>
    void BorderChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      string propertyName = e.PropertyName;

      var border = sender as Border;
      if( border != null && m_borders != null )
      {
        // The side is found by content equality, taking the first entry whose Border Equals the
        // sender. If the sender is not a Border or the map is null, the name is passed on without
        // a prefix.
        var borderTypePair = m_borders.FirstOrDefault( entry => entry.Value.Equals( border ) );
        BorderType borderType = borderTypePair.Key;
        propertyName = borderType.ToString() + "." + propertyName;
      }

      this.OnPropertyChanged( new OldNewValuesPropertyChangedEventArgs( propertyName, e.OldValue, e.NewValue ) );
    }

  }
}
