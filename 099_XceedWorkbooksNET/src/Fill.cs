/*
 * Holds a cell fill: a background color, a pattern color and a pattern style. Through the setters,
 * each color is either a direct color or a theme color, never both. Setters reject changes on
 * read-only instances and report every change with its old and new value through
 * OnPropertyChanged. Setting either kind of background also turns a None pattern into Solid.
 * Read-only and writable copies come from Clone and AsReadOnly, SetProperties copies all fields
 * from another fill, and Merge fills in only the unset parts. Two static maps convert patterns to
 * and from their Office Open XML names.
 */
using System;
using System.IO;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class Fill : StyleBase<IReadonlyFill>, IReadonlyFill
  {
    /// <summary>
    /// These names are passed to OnPropertyChanged and matched by SetProperty, so renaming one
    /// string breaks the link between the two.
    /// </summary>
    internal const string BackgroundColorProperty = "BackgroundColor";
    internal const string BackgroundThemeColorProperty = "BackgroundThemeColor";
    internal const string PatternColorProperty = "PatternColor";
    internal const string PatternThemeColorProperty = "PatternThemeColor";
    internal const string PatternStyleProperty = "PatternStyle";

    /// <summary>
    /// Null means unset, which Merge and Equals rely on to tell an absent color from a set one.
    /// </summary>
    private Color? m_backgroundColor;
    private Color? m_patternColor;
    private FillPattern m_patternStyle;
    private ThemeColor m_backgroundThemeColor;
    private ThemeColor m_patternThemeColor;

    public Fill()
    {

    }

    /// <summary>
    /// Used by Clone; the base class receives the fill to copy from and the read-only flag.
    /// </summary>
    private Fill(Fill baseFill, bool isReadonly = false)
      : base(baseFill, isReadonly)
    {

    }

    public Color? BackgroundColor
    {
      get
      {
        return m_backgroundColor;
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Fill!" );

        var oldValue = m_backgroundColor;
        m_backgroundColor = value;
        // Clears the theme color so only one kind of background is set; that change to the theme
        // color raises no notification of its own.
        m_backgroundThemeColor = null;

        OnPropertyChanged( BackgroundColorProperty, oldValue, m_backgroundColor );

        // Goes through the PatternStyle setter, so a second notification, for PatternStyle,
        // follows the color notification.
        if( PatternStyle == FillPattern.None )
          PatternStyle = FillPattern.Solid;
      }
    }

    public ThemeColor BackgroundThemeColor
    {
      get
      {
        return m_backgroundThemeColor;
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Fill!" );

        var oldValue = m_backgroundThemeColor;
        m_backgroundThemeColor = value;
        m_backgroundColor = null;

        OnPropertyChanged( BackgroundThemeColorProperty, oldValue, m_backgroundThemeColor );

        if( PatternStyle == FillPattern.None )
          PatternStyle = FillPattern.Solid;
      }
    }

    public Color? PatternColor
    {
      get
      {
        return m_patternColor;
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Fill!" );

        var oldValue = m_patternColor;
        m_patternColor = value;
        // Unlike the background setters, setting a pattern color leaves PatternStyle unchanged.
        m_patternThemeColor = null;

        OnPropertyChanged( PatternColorProperty, oldValue, m_patternColor );
      }
    }

    public ThemeColor PatternThemeColor
    {
      get
      {
        return m_patternThemeColor;
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Fill!" );

        var oldValue = m_patternThemeColor;
        m_patternThemeColor = value;
        m_patternColor = null;

        OnPropertyChanged( PatternThemeColorProperty, oldValue, m_patternThemeColor );
      }
    }

    public FillPattern PatternStyle
    {
      get
      {
        return m_patternStyle;
      }

      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Fill!" );

        var oldValue = m_patternStyle;
        m_patternStyle = value;
        // The notification is raised even when the new value equals the old one, as in the other
        // setters.
        OnPropertyChanged( PatternStyleProperty, oldValue, m_patternStyle );
      }
    }

    #region Public Methods

    public override bool Equals( object obj )
    {
      Fill otherFill = obj as Fill;

      if( otherFill == null )
        return false;

      // First require the same set or unset state for each of the four colors, so a fill with only
      // a theme background never equals one with only a direct background.
      if( ( m_backgroundColor == null ) != ( otherFill.m_backgroundColor == null ) )
        return false;
      if( ( m_patternColor == null ) != ( otherFill.m_patternColor == null ) )
        return false;
      if( ( m_backgroundThemeColor == null && otherFill.m_backgroundThemeColor != null ) ||
        ( m_backgroundThemeColor != null && otherFill.m_backgroundThemeColor == null ) )
        return false;
      if( ( m_patternThemeColor == null && otherFill.m_patternThemeColor != null ) ||
        ( m_patternThemeColor != null && otherFill.m_patternThemeColor == null ) )
        return false;

      // With the null states already matched, each null check below only skips the comparison when
      // both sides are unset; direct colors are compared by their ToArgb values and theme colors
      // by Equals.
      if( m_patternStyle.Equals( otherFill.m_patternStyle ) &&
        ( ( m_backgroundColor == null || otherFill.m_backgroundColor == null || m_backgroundColor.Value.ToArgb().Equals( otherFill.m_backgroundColor.Value.ToArgb() ) ) &&
        ( m_patternColor == null || otherFill.m_patternColor == null || m_patternColor.Value.ToArgb().Equals( otherFill.m_patternColor.Value.ToArgb() ) ) &&
        ( m_backgroundThemeColor == null || otherFill.m_backgroundThemeColor == null || m_backgroundThemeColor.Equals( otherFill.m_backgroundThemeColor ) ) &&
        ( m_patternThemeColor == null || otherFill.m_patternThemeColor == null || m_patternThemeColor.Equals( otherFill.m_patternThemeColor ) ) ) )
        return true;

      return false;
    }

    public override int GetHashCode()
    {
      // XORs the hash of the pattern with the hash of each set color, using 0 for unset ones.
      return m_patternStyle.GetHashCode( ) ^
        ( m_backgroundColor != null ? m_backgroundColor.GetHashCode( ) : 0 ) ^
        ( m_patternColor != null ? m_patternColor.GetHashCode( ) : 0 ) ^
        ( m_backgroundThemeColor != null ? m_backgroundThemeColor.GetHashCode( ) : 0 ) ^
        ( m_patternThemeColor != null ? m_patternThemeColor.GetHashCode( ) : 0 );
    }

    #endregion Public Methods

    #region Internal Static Methods

    /// <summary>
    /// Maps each pattern to its Office Open XML pattern type name; any value not listed throws.
    /// </summary>
    internal static string GetFillPatternAsString( FillPattern pattern )
    {
      switch( pattern )
      {
        case FillPattern.None: return "none";
        case FillPattern.Solid: return "solid";
        case FillPattern.Gray75: return "darkGray";
        case FillPattern.Gray50: return "mediumGray";
        case FillPattern.Gray25: return "lightGray";
        case FillPattern.Gray12: return "gray125";
        case FillPattern.Gray6: return "gray0625";
        case FillPattern.HorizontalStripe: return "darkHorizontal";
        case FillPattern.VerticalStripe: return "darkVertical";
        case FillPattern.ReverseDiagonalStripe: return "darkDown";
        case FillPattern.DiagonalStripe: return "darkUp";
        case FillPattern.DiagonalCrosshatch: return "darkGrid";
        case FillPattern.ThickDiagonalCrosshatch: return "darkTrellis";
        case FillPattern.ThinHorizontalStripe: return "lightHorizontal";
        case FillPattern.ThinVerticalStripe: return "lightVertical";
        case FillPattern.ThinReverseDiagonalStripe: return "lightDown";
        case FillPattern.ThinDiagonalStripe: return "lightUp";
        case FillPattern.ThinHorizontalCrosshatch: return "lightGrid";
        case FillPattern.ThinDiagonalCrosshatch: return "lightTrellis";
        default: throw new InvalidDataException( "Unknown fill pattern" );
      }
    }

    /// <summary>
    /// Reverse of GetFillPatternAsString; the match is case-sensitive, so "Solid" throws.
    /// </summary>
    internal static FillPattern GetFillPatternFromString( string pattern )
    {
      switch( pattern )
      {
        case "none": return FillPattern.None;
        case "solid": return FillPattern.Solid;
        case "darkGray": return FillPattern.Gray75;
        case "mediumGray": return FillPattern.Gray50;
        case "lightGray": return FillPattern.Gray25;
        case "gray125": return FillPattern.Gray12;
        case "gray0625": return FillPattern.Gray6;
        case "darkHorizontal": return FillPattern.HorizontalStripe;
        case "darkVertical": return FillPattern.VerticalStripe;
        case "darkDown": return FillPattern.ReverseDiagonalStripe;
        case "darkUp": return FillPattern.DiagonalStripe;
        case "darkGrid": return FillPattern.DiagonalCrosshatch;
        case "darkTrellis": return FillPattern.ThickDiagonalCrosshatch;
        case "lightHorizontal": return FillPattern.ThinHorizontalStripe;
        case "lightVertical": return FillPattern.ThinVerticalStripe;
        case "lightDown": return FillPattern.ThinReverseDiagonalStripe;
        case "lightUp": return FillPattern.ThinDiagonalStripe;
        case "lightGrid": return FillPattern.ThinHorizontalCrosshatch;
        case "lightTrellis": return FillPattern.ThinDiagonalCrosshatch;
        default: throw new InvalidDataException( "Unknown fill pattern" );
      }
    }

    #endregion Internal Static Methods

    #region Internal Methods

    /// <summary>
    /// Copies all five fields directly and bypasses the setters, so there is no read-only check, no
    /// notification and no None-to-Solid change; a null source leaves the fill as it was.
    /// </summary>
    internal override void SetProperties( IReadonlyFill baseFill, bool isReadonly = false )
    {
      if( baseFill == null )
        return;

      m_backgroundColor = baseFill.BackgroundColor;
      m_patternColor = baseFill.PatternColor;
      m_patternStyle = baseFill.PatternStyle;
      m_backgroundThemeColor = baseFill.BackgroundThemeColor;
      m_patternThemeColor = baseFill.PatternThemeColor;
    }

    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
        case BackgroundColorProperty:
          // Passing null works for the theme colors but not for the direct colors, because
          // unboxing null to Color throws.
          BackgroundColor = (Color)newPropertyValue;
          break;

        case PatternColorProperty:
          PatternColor = (Color)newPropertyValue;
          break;

        case PatternStyleProperty:
          PatternStyle = (FillPattern)newPropertyValue;
          break;

        case BackgroundThemeColorProperty:
          BackgroundThemeColor = (ThemeColor)newPropertyValue;
          break;

        case PatternThemeColorProperty:
          PatternThemeColor = (ThemeColor)newPropertyValue;
          break;

        default:
          throw new InvalidDataException( "PropertyName is unknown." );
      }
    }

    /// <summary>
    /// Takes a part from the other fill only when this fill leaves it unset. The background and
    /// pattern colors move as pairs, so a direct color and a theme color never mix, and the style
    /// moves only when it is None. Fields are written directly, so no notifications are raised.
    /// </summary>
    internal override void Merge( IReadonlyFill fill )
    {
      if( BackgroundColor == null && BackgroundThemeColor == null )
      {
        m_backgroundColor = fill.BackgroundColor;
        m_backgroundThemeColor = fill.BackgroundThemeColor;
      }

      if( PatternColor == null && PatternThemeColor == null )
      {
        m_patternColor = fill.PatternColor;
        m_patternThemeColor = fill.PatternThemeColor;
      }

      if( PatternStyle == FillPattern.None )
        m_patternStyle = fill.PatternStyle;
    }

    internal void UpdateFromFill( IReadonlyFill baseFill )
    {
      SetProperties( baseFill );
    }

    #endregion Internal Methods

    #region IReadonlyFill Members

    /// <summary>
    /// Through the interface the clone is always writable, even when it is taken from a read-only
    /// fill.
    /// </summary>
    Fill IReadonlyFill.Clone()
    {
      return this.Clone( false );
    }

    internal Fill Clone( bool isReadonly )
    {
      return new Fill( this, isReadonly );
    }

    /// <summary>
    /// Each call returns a new read-only Fill built from this one.
    /// </summary>
    internal IReadonlyFill AsReadOnly()
    {
      return this.Clone( true );
    }

    #endregion IReadonlyFill Members
  }
}
