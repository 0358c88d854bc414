/*
 * Holds the seven alignment settings of a cell style: horizontal, vertical, text direction, wrap,
 * rotation, indent and shrink-to-fit. Each public setter rejects changes on a readonly instance,
 * validates the value, stores it and then reports the old and new values to OnPropertyChanged.
 * RotationAngle and IndentLevel reset each other, so after either of those setters runs at most
 * one of them is nonzero. SetProperties and Merge write the fields directly and skip all of that,
 * while SetProperty sends a named change back through the setters. Static helpers convert the
 * horizontal and vertical enums to and from their lowercase XML strings, and Equals/GetHashCode
 * compare all seven fields.
 */
using System.IO;

namespace Xceed.Workbooks.NET
{
  public class Alignment : StyleBase<IReadonlyAlignment>,
                           IReadonlyAlignment
  {
    /// <summary>
    /// These names are the keys passed to OnPropertyChanged and matched by SetProperty's switch, so
    /// renaming one changes both the notifications and the dispatch.
    /// </summary>
    internal const string HorizontalProperty = "Horizontal";
    internal const string VerticalProperty = "Vertical";
    internal const string TextDirectionProperty = "TextDirection";
    internal const string IsTextWrappedProperty = "IsTextWrapped";
    internal const string RotationAngleProperty = "RotationAngle";
    internal const string IndentLevelProperty = "IndentLevel";
    internal const string IsShrinkToFitProperty = "IsShrinkToFit";

    private HorizontalAlignment m_horizontal;
    private VerticalAlignment m_vertical;
    private TextDirectionAlignment m_textDirection;
    private int m_rotationAngle;
    private int m_indentLevel;
    private bool m_isTextWrapped;
    private bool m_isShrinkToFit;

    public Alignment()
    {
      // The fields are copied from Style.DefaultAlignment one by one, so a new instance starts
      // with the style defaults rather than the enum zero values.
      this.SetProperties( Style.DefaultAlignment, false );
    }

    public Alignment( HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment )
    {
      // A temporary instance is built first; its own parameterless constructor seeds it from
      // Style.DefaultAlignment. The initializer then overrides six values and SetProperties copies
      // all seven into this instance, so IsTextWrapped keeps the style default. The Horizontal,
      // Vertical and RotationAngle setters run on the temporary, so their notifications are raised
      // there and not on this object.
      this.SetProperties( new Alignment
      {
        Horizontal = horizontalAlignment,
        Vertical = verticalAlignment,
        m_textDirection = TextDirectionAlignment.Context,
        m_isShrinkToFit = false,
        m_indentLevel = 0,
        RotationAngle = 0,
      }, false );
    }

    /// <summary>
    /// Clone uses this constructor to create a copy, passing the source and the readonly flag to
    /// the base class.
    /// </summary>
    private Alignment( Alignment baseAlignment, bool isReadonly = false )
      : base( baseAlignment, isReadonly )
    {
    }

    public HorizontalAlignment Horizontal
    {
      get
      {
        return m_horizontal;
      }
      set
      {
        // Every setter starts with this readonly guard, so no field changes and no notification is
        // raised on a readonly instance.
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        HorizontalAlignment oldValue = m_horizontal;
        m_horizontal = value;
        this.OnPropertyChanged( Alignment.HorizontalProperty, oldValue, m_horizontal );
      }
    }

    public VerticalAlignment Vertical
    {
      get
      {
        return m_vertical;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        VerticalAlignment oldValue = m_vertical;
        m_vertical = value;
        this.OnPropertyChanged( Alignment.VerticalProperty, oldValue, m_vertical );
      }
    }

    public TextDirectionAlignment TextDirection
    {
      get
      {
        return m_textDirection;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        TextDirectionAlignment oldValue = m_textDirection;
        m_textDirection = value;
        this.OnPropertyChanged( Alignment.TextDirectionProperty, oldValue, m_textDirection );
      }
    }

    public int RotationAngle
    {
      get
      {
        return m_rotationAngle;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        // The range is inclusive: 90 is accepted and 91 throws. The check runs before the store,
        // so an invalid value leaves the old angle in place.
        if(( value < -90 ) || ( value > 90 ) )
          throw new System.IO.InvalidDataException( "Value should be between -90 and 90 degrees" );

        int oldValue = m_rotationAngle;
        m_rotationAngle = value;
        this.OnPropertyChanged( Alignment.RotationAngleProperty, oldValue, m_rotationAngle );
        // A nonzero angle clears the indent. The nested IndentLevel setter receives 0, so its own
        // nonzero branch is skipped and it does not touch the rotation again. Example: with indent
        // 4, setting rotation 30 leaves rotation 30 and indent 0, and raises two notifications.
        if( m_rotationAngle != 0 )
        {
          this.IndentLevel = 0;
        }
      }
    }

    public int IndentLevel
    {
      get
      {
        return m_indentLevel;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        // The range is inclusive from 0 to 15; the value is checked before anything is stored.
        if(( value < 0 ) || ( value > 15 ) )
          throw new System.IO.InvalidDataException( "Indent Level Value must be between 0 and 15" );

        int oldValue = m_indentLevel;
        m_indentLevel = value;
        this.OnPropertyChanged( Alignment.IndentLevelProperty, oldValue, m_indentLevel );
        // A nonzero indent sets the rotation to 0 and forces Left unless the alignment is Right or
        // Distributed. Example: Center with indent 2 becomes Left, while Right with indent 2 stays
        // Right. Setting RotationAngle to 0 does not call back into IndentLevel, because that
        // setter's nonzero check fails.
        if( m_indentLevel != 0 )
        {
          this.RotationAngle = 0;
          if(( Horizontal != HorizontalAlignment.Right ) &&
             ( Horizontal != HorizontalAlignment.Distributed ) )
          {
            this.Horizontal = HorizontalAlignment.Left;
          }
        }
      }
    }

    public bool IsTextWrapped
    {
      get
      {
        return m_isTextWrapped;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        bool oldValue = m_isTextWrapped;
        m_isTextWrapped = value;
        this.OnPropertyChanged( Alignment.IsTextWrappedProperty, oldValue, m_isTextWrapped );
      }
    }

    public bool IsShrinkToFit
    {
      get
      {
        return m_isShrinkToFit;
      }
      set
      {
        if( this.IsReadonly() )
          throw new System.IO.InvalidDataException( "You are trying to modify a readonly Alignment!" );

        bool oldValue = m_isShrinkToFit;
        m_isShrinkToFit = value;
        this.OnPropertyChanged( Alignment.IsShrinkToFitProperty, oldValue, m_isShrinkToFit );
      }
    }

    public override bool Equals( object obj )
    {
      // The cast only succeeds for Alignment, so another IReadonlyAlignment implementation holding
      // the same values compares as not equal.
      var alignmentToCompare = obj as Alignment;
      if( alignmentToCompare == null )
        return false;

      return m_horizontal.Equals( alignmentToCompare.m_horizontal ) &&
             m_vertical.Equals( alignmentToCompare.m_vertical ) &&
             m_isTextWrapped.Equals( alignmentToCompare.m_isTextWrapped ) &&
             m_textDirection.Equals( alignmentToCompare.m_textDirection ) &&
             m_rotationAngle.Equals( alignmentToCompare.m_rotationAngle ) &&
             m_indentLevel.Equals( alignmentToCompare.m_indentLevel ) &&
             m_isShrinkToFit.Equals( alignmentToCompare.m_isShrinkToFit );
    }

    public override int GetHashCode()
    {
      // The hash XORs the same seven fields that Equals compares, so equal instances always
      // produce equal hashes.
      return m_horizontal.GetHashCode() ^
             m_vertical.GetHashCode() ^
             m_isTextWrapped.GetHashCode() ^
             m_indentLevel.GetHashCode() ^
             m_isShrinkToFit.GetHashCode() ^
             m_textDirection.GetHashCode() ^
             m_rotationAngle.GetHashCode();
    }

    internal static string GetHorizontalAlignmentFromEnum( HorizontalAlignment value )
    {
      // Each listed value maps to its lowercase name, except CenterAcrossSelection, which is
      // written as "centerContinuous". Any value not listed throws.
      switch( value )
      {
        case HorizontalAlignment.General: return "general";
        case HorizontalAlignment.Left: return "left";
        case HorizontalAlignment.Center: return "center";
        case HorizontalAlignment.Right: return "right";
        case HorizontalAlignment.Fill: return "fill";
        case HorizontalAlignment.CenterAcrossSelection: return "centerContinuous";
        case HorizontalAlignment.Justify: return "justify";
        case HorizontalAlignment.Distributed: return "distributed";
        default:
          throw new System.InvalidOperationException( "Unknown Horizontal Alignment value." );
      }
    }

    internal static HorizontalAlignment GetHorizontalAlignmentFromString( string value )
    {
      // The input is lowercased before matching, so "centerContinuous" and "CENTER" both match.
      // For that reason every case label must be written in lowercase, such as "centercontinuous".
      switch( value.ToLower() )
      {
        case "general": return HorizontalAlignment.General;
        case "left": return HorizontalAlignment.Left;
        case "center": return HorizontalAlignment.Center;
        case "right": return HorizontalAlignment.Right;
        case "fill": return HorizontalAlignment.Fill;
        case "centercontinuous": return HorizontalAlignment.CenterAcrossSelection;
        case "justify": return HorizontalAlignment.Justify;
        case "distributed": return HorizontalAlignment.Distributed;
        default:
          throw new System.InvalidOperationException( "Unknown Horizontal Alignment value." );
      }
    }

    internal static string GetVerticalAlignmentFromEnum( VerticalAlignment value )
    {
      // Vertical alignment has no General value; any value not listed here throws.
      switch( value )
      {
        case VerticalAlignment.Bottom: return "bottom";
        case VerticalAlignment.Center: return "center";
        case VerticalAlignment.Top: return "top";
        case VerticalAlignment.Justify: return "justify";
        case VerticalAlignment.Distributed: return "distributed";
        default:
          throw new System.InvalidOperationException( "Unknown Vertical Alignment value." );
      }
    }

    internal static VerticalAlignment GetVerticalAlignmentFromString( string value )
    {
      switch( value.ToLower() )
      {
        case "bottom": return VerticalAlignment.Bottom;
        case "center": return VerticalAlignment.Center;
        case "top": return VerticalAlignment.Top;
        case "justify": return VerticalAlignment.Justify;
        case "distributed": return VerticalAlignment.Distributed;
        default:
          throw new System.InvalidOperationException( "Unknown Vertical Alignment value." );
      }
    }

    internal override void SetProperties( IReadonlyAlignment baseAlignment, bool isReadonly = false )
    {
      // A null source leaves every field unchanged.
      if( baseAlignment == null )
        return;

      // The fields are assigned directly, so this copy skips the readonly guard, the range checks,
      // the notifications and the rotation/indent coupling.
      m_horizontal = baseAlignment.Horizontal;
      m_isTextWrapped = baseAlignment.IsTextWrapped;
      m_textDirection = baseAlignment.TextDirection;
      m_vertical = baseAlignment.Vertical;
      m_rotationAngle = baseAlignment.RotationAngle;
      m_isShrinkToFit = baseAlignment.IsShrinkToFit;
      m_indentLevel = baseAlignment.IndentLevel;
    }

    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      // Each named change is routed through its public setter, so it gets the same checks,
      // coupling and notifications as a direct assignment. The value must be boxed as the exact
      // type: for example, a boxed long passed for IndentLevel throws InvalidCastException.
      switch( propertyName )
      {
        case Alignment.HorizontalProperty:
          this.Horizontal = (HorizontalAlignment)newPropertyValue;
          break;

        case Alignment.IsTextWrappedProperty:
          this.IsTextWrapped = (bool)newPropertyValue;
          break;

        case Alignment.TextDirectionProperty:
          this.TextDirection = (TextDirectionAlignment)newPropertyValue;
          break;

        case Alignment.VerticalProperty:
          this.Vertical = (VerticalAlignment)newPropertyValue;
          break;

        case Alignment.RotationAngleProperty:
          this.RotationAngle = (int)newPropertyValue;
          break;

        case Alignment.IndentLevelProperty:
          this.IndentLevel = (int)newPropertyValue;
          break;

        case Alignment.IsShrinkToFitProperty:
          this.IsShrinkToFit = (bool)newPropertyValue;
          break;

        default:
          throw new System.IO.InvalidDataException( "PropertyName is unknown." );
      }
    }

    internal override void Merge( IReadonlyAlignment alignment )
    {
      // Only fields that still hold the value this method treats as unset (false, Context,
      // General, Bottom, 0) are taken from the other alignment. Example: this General/Top merged
      // with Center/Bottom gives Center/Top. Because fields are written directly, the
      // indent/rotation reset and the notifications do not run.
      if( this.IsTextWrapped != true )
        m_isTextWrapped = alignment.IsTextWrapped;

      if( this.TextDirection == TextDirectionAlignment.Context )
        m_textDirection = alignment.TextDirection;

      if( this.Horizontal == HorizontalAlignment.General )
        m_horizontal = alignment.Horizontal;

      if( this.Vertical == VerticalAlignment.Bottom )
        m_vertical = alignment.Vertical;

      if( this.RotationAngle == 0 )
        m_rotationAngle = alignment.RotationAngle;

      if( this.IndentLevel == 0 )
        m_indentLevel = alignment.IndentLevel;

      if( this.IsShrinkToFit != true )
        m_isShrinkToFit = alignment.IsShrinkToFit;
    }

    internal Alignment Clone( bool isReadOnly )
    {
      // Returns a copy whose readonly state is chosen by the caller.
      return new Alignment( this, isReadOnly );
    }

    Alignment IReadonlyAlignment.Clone()
    {
      // A copy made through the interface is always writable.
      return this.Clone( false );
    }
  }
}
