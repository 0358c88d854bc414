/*
 * Keeps the appearance settings of a WinCalculator's formula text box in a sparse key/value table
 * that holds only values set away from their defaults. Each property getter reads the table and
 * falls back to a computed default when no entry exists. Setters store the value, push it onto the
 * parent's FormulaTextBox and, for settings that affect size or placement, call the parent's
 * PerformLayout. Reset methods remove the entry and restore the text box, and the ShouldSerialize
 * methods report whether an entry exists. The table is created on first write and set back to null
 * when its last entry is removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Editors
{
  /// <summary>
  /// Represents the appearance of the <see cref="WinCalculator"/> control's
  /// <see cref="WinCalculator.FormulaTextBox">FormulaTextBox</see> property.
  /// </summary>
  public sealed class FormulaBoxAppearance
  {
    #region Fields
    /// <summary>
    /// Each key is a distinct object instance, so entries are told apart by reference and keys of
    /// different properties can never collide.
    /// </summary>
    private static readonly Object HorizontalAlignmentPropertyKey = new Object();
    private static readonly Object BackColorPropertyKey = new Object();
    private static readonly Object ForeColorPropertyKey = new Object();
    private static readonly Object FontPropertyKey = new Object();
    private static readonly Object WidthPropertyKey = new Object();
    private static readonly Object HeightPropertyKey = new Object();
    private static readonly Object PositionPropertyKey = new Object();
    private static readonly Object VisiblePropertyKey = new Object();

    /// <summary>
    /// Null while no setting is stored; the Properties getter creates it and RemovePropertyValue
    /// returns it to null once it is empty.
    /// </summary>
    private LightHashtable m_properties;
    /// <summary>
    /// Receives every applied setting through its FormulaTextBox and is asked to re-layout after
    /// size, position, alignment, font or visibility changes.
    /// </summary>
    private WinCalculator m_parentWinCalculator;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Pushes the default colors, font and alignment onto the text box, so the parent's
    /// FormulaTextBox must already exist when this runs.
    /// </summary>
    internal FormulaBoxAppearance( WinCalculator parentWinCalculator )
    {
      if( parentWinCalculator == null )
        throw new ArgumentNullException( "parentWinCalculator" );

      m_parentWinCalculator = parentWinCalculator;

      // Initialize the FormulaTextBox.
      this.InitWinTextBox();
    }

    /// <summary>
    /// The template is dereferenced without a null check. InitWinTextBox is not called here, so the
    /// parent's text box is left as it is. When the template holds no entries, the new instance
    /// also starts with a null table.
    /// </summary>
    internal FormulaBoxAppearance( FormulaBoxAppearance template, WinCalculator parentWinCalculator )
    {
      if( parentWinCalculator == null )
        throw new ArgumentNullException( "parentWinCalculator" );

      m_parentWinCalculator = parentWinCalculator;

      // Copy the template into this FormulaBoxAppareance instance.
      if( template.m_properties != null )
        m_properties = new LightHashtable( template.m_properties );
    }
    #endregion Constructors

    #region Public Properties

    [Description( "The horizontal alignment of the formula box's content." )]
    [Category( "Appearance" )]
    public HorizontalAlignment HorizontalAlignment
    {
      get
      {
        // A null lookup means no value was stored, so the default applies.
        object alignment = this.GetPropertyValue( HorizontalAlignmentPropertyKey );
        if( alignment != null )
          return ( HorizontalAlignment )alignment;

        return this.DefaultHorizontalAlignment;
      }
      set
      {
        // Assigning the default removes any stored entry instead of storing it; for example,
        // setting Right after Left clears the entry, so ShouldSerializeHorizontalAlignment returns
        // false.
        if( value == this.DefaultHorizontalAlignment )
        {
          this.ResetHorizontalAlignment();
          return;
        }

        // The boxed stored value is compared with the new one; when nothing is stored,
        // Equals(null) is false, so a first non-default assignment always proceeds.
        if( value.Equals( this.GetPropertyValue( HorizontalAlignmentPropertyKey ) ) )
          return;

        this.Properties[ HorizontalAlignmentPropertyKey ] = value;

        // Set the Alignment of the TextBox.
        this.m_parentWinCalculator.FormulaTextBox.TextBoxArea.TextAlign = value;

        // Apply the new Aligment.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal HorizontalAlignment DefaultHorizontalAlignment
    {
      get
      {
        return HorizontalAlignment.Right;
      }
    }

    public void ResetHorizontalAlignment()
    {
      // Does nothing unless a value was stored, so calling reset repeatedly triggers no extra
      // layouts. Like ResetBackColor and ResetForeColor, it sets TextAlign back on the
      // text box.
      if( this.IsPropertyDefined( HorizontalAlignmentPropertyKey ) )
      {
        this.RemovePropertyValue( HorizontalAlignmentPropertyKey );
        this.m_parentWinCalculator.FormulaTextBox.TextBoxArea.TextAlign = this.DefaultHorizontalAlignment;

        // Apply the new Aligment.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    /// <summary>
    /// True only when a non-default alignment was assigned, because the setter never stores the
    /// default.
    /// </summary>
    internal bool ShouldSerializeHorizontalAlignment()
    {
      return this.IsPropertyDefined( HorizontalAlignmentPropertyKey );
    }



    [Description( "The background color of the formual box." )]
    [Category( "Appearance" )]
    public Color BackColor
    {
      get
      {
        object backColor = this.GetPropertyValue( BackColorPropertyKey );
        if( backColor != null )
          return ( Color )backColor;

        return this.DefaultBackColor;
      }
      set
      {
        // Color equality also compares the color's name, so a color with the same ARGB value as
        // SystemColors.Window but created differently is not treated as the default and gets
        // stored.
        if( value == this.DefaultBackColor )
        {
          this.ResetBackColor();
          return;
        }

        if( value.Equals( this.GetPropertyValue( BackColorPropertyKey ) ) )
          return;

        // Colors only update the text box; unlike alignment and font, no layout pass is requested.
        this.Properties[ BackColorPropertyKey ] = value;

        // Set the BackColor of the TextBox.
        m_parentWinCalculator.FormulaTextBox.BackColor = value;
      }
    }

    internal Color DefaultBackColor
    {
      get
      {
        return SystemColors.Window;
      }
    }

    public void ResetBackColor()
    {
      if( this.IsPropertyDefined( BackColorPropertyKey ) )
      {
        this.RemovePropertyValue( BackColorPropertyKey );
        // The text box's own ResetBackColor is used here, whereas ResetForeColor assigns
        // Color.Empty instead.
        m_parentWinCalculator.FormulaTextBox.ResetBackColor();
      }
    }

    internal bool ShouldSerializeBackColor()
    {
      return this.IsPropertyDefined( BackColorPropertyKey );
    }



    [Description( "The foreground color for the formula box." )]
    [Category( "Appearance" )]
    public Color ForeColor
    {
      get
      {
        object foreColor = this.GetPropertyValue( ForeColorPropertyKey );
        if( foreColor != null )
          return ( Color )foreColor;

        return this.DefaultForeColor;
      }
      set
      {
        if( value == this.DefaultForeColor )
        {
          this.ResetForeColor();
          return;
        }

        if( value.Equals( this.GetPropertyValue( ForeColorPropertyKey ) ) )
          return;

        this.Properties[ ForeColorPropertyKey ] = value;

        // Set the ForeColor of the TextBox.
        this.m_parentWinCalculator.FormulaTextBox.ForeColor = value;
      }
    }

    internal Color DefaultForeColor
    {
      get
      {
        return SystemColors.WindowText;
      }
    }

    public void ResetForeColor()
    {
      if( this.IsPropertyDefined( ForeColorPropertyKey ) )
      {
        this.RemovePropertyValue( ForeColorPropertyKey );
        this.m_parentWinCalculator.FormulaTextBox.ForeColor = Color.Empty;
      }
    }

    internal bool ShouldSerializeForeColor()
    {
      return this.IsPropertyDefined( ForeColorPropertyKey );
    }



    [Description( "The font of the formula box's text." )]
    [Category("Appearance")]
    public Font Font
    {
      get
      {
        object font = this.GetPropertyValue( FontPropertyKey );
        if( font != null )
          return ( Font )font;

        return this.DefaultFont;
      }
      set
      {
        // DefaultFont is null, so assigning null resets the font. Past this check the value is
        // non-null, which keeps the Equals call below from throwing.
        if( value == this.DefaultFont )
        {
          this.ResetFont();
          return;
        }

        if( value.Equals( this.GetPropertyValue( FontPropertyKey ) ) )
          return;

        // Set the Font in the properties for this instance.
        this.Properties[ FontPropertyKey ] = value;

        // Set the Font of the TextBox.
        m_parentWinCalculator.FormulaTextBox.Font = value;

        // Apply the new Font.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    /// <summary>
    /// Null means this class sets no font of its own. GetFittedHeight reads the text box's Font
    /// rather than this value.
    /// </summary>
    internal Font DefaultFont
    {
      get
      {
        return null;
      }
    }

    public void ResetFont()
    {
      if( this.IsPropertyDefined( FontPropertyKey ) )
      {
        this.RemovePropertyValue( FontPropertyKey );
        m_parentWinCalculator.FormulaTextBox.Font = null;

        // Apply the new Font.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool ShouldSerializeFont()
    {
      return this.IsPropertyDefined( FontPropertyKey );
    }



    [Description( "The width, in pixels, of the formula box." )]
    [Category( "Appearance" )]
    public int Width
    {
      get
      {
        object width = this.GetPropertyValue( WidthPropertyKey );
        if( width != null )
          return ( int )width;

        return this.DefaultWidth;
      }
      // There is no default check here. Assigning any width, even the fitted one, stores it, so
      // the width stops following the parent's size until ResetWidth is called.
      set
      {
        if( value.Equals(this.GetPropertyValue( WidthPropertyKey ) ) )
          return;

        this.Properties[ WidthPropertyKey ] = value;

        // Apply the new Width.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    /// <summary>
    /// Computed on every read from the parent's current size; a parent 200 pixels wide with a
    /// BorderThickness of 2 gives 196.
    /// </summary>
    internal int DefaultWidth
    {
      get
      {
        return this.GetFittedWidth();
      }
    }

    public void ResetWidth()
    {
      if( this.IsPropertyDefined( WidthPropertyKey ) )
      {
        this.RemovePropertyValue( WidthPropertyKey );

        // Apply the new Width.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool ShouldSerializeWidth()
    {
      return this.IsPropertyDefined( WidthPropertyKey );
    }



    [Description( "The height, in pixels, of the formuala box." )]
    [Category( "Appearance" )]
    public int Height
    {
      get
      {
        object height = this.GetPropertyValue( HeightPropertyKey );
        if( height != null )
          return ( int )height;

        return this.DefaultHeight;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( HeightPropertyKey ) ) )
          return;

        this.Properties[ HeightPropertyKey ] = value;

        // Apply the new Height.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    /// <summary>
    /// Recomputed from the text box font on each read; a font 13 pixels high gives 19.
    /// </summary>
    internal int DefaultHeight
    {
      get
      {
        return this.GetFittedHeight();
      }
    }

    public void ResetHeight()
    {
      if( this.IsPropertyDefined( HeightPropertyKey ) )
      {
        this.RemovePropertyValue( HeightPropertyKey );

        // Apply the new Height.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool ShouldSerializeHeight()
    {
      return this.IsPropertyDefined( HeightPropertyKey );
    }



    [Description( "The position of the formula box within the WinCalculator." )]
    [Category( "Appearance" )]
    public FormulaBoxPositions Position
    {
      get
      {
        object position = this.GetPropertyValue( PositionPropertyKey );
        if( position != null )
          return ( FormulaBoxPositions )position;

        return this.DefaultPosition;
      }
      set
      {
        // Bottom is never stored; assigning it clears any stored position.
        if( value == this.DefaultPosition )
        {
          this.ResetPosition();
          return;
        }

        if( value.Equals( this.GetPropertyValue( PositionPropertyKey ) ) )
          return;

        this.Properties[ PositionPropertyKey ] = value;

        // Apply the new Position.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal FormulaBoxPositions DefaultPosition
    {
      get
      {
        return FormulaBoxPositions.Bottom;
      }
    }

    public void ResetPosition()
    {
      if( this.IsPropertyDefined( PositionPropertyKey ) )
      {
        this.RemovePropertyValue( PositionPropertyKey );

        // Apply the new Position.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool ShouldSerializePosition()
    {
      return this.IsPropertyDefined( PositionPropertyKey );
    }



    [Description( "Indicates if the formula box is visible." )]
    [Category( "Appearance" )]
    public bool Visible
    {
      get
      {
        object visible = this.GetPropertyValue( VisiblePropertyKey );
        if( visible != null )
          return( bool )visible;

        return this.DefaultVisible;
      }
      set
      {
        // Unlike most other properties, Visible has no default check, so assigning true stores
        // true and ShouldSerializeVisible then returns true.
        if( value.Equals( this.GetPropertyValue( VisiblePropertyKey ) ) )
          return;

        this.Properties[ VisiblePropertyKey ] = value;

        // Apply the new Visible.
        this.m_parentWinCalculator.FormulaTextBox.Visible = value;
        // The text box visibility is set before the layout pass, so the layout sees the new state.
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool DefaultVisible
    {
      get
      {
        return true;
      }
    }

    public void ResetVisible()
    {
      if( this.IsPropertyDefined( VisiblePropertyKey ) )
      {
        this.RemovePropertyValue( VisiblePropertyKey );

        // Apply the new Visible.
        this.m_parentWinCalculator.FormulaTextBox.Visible = this.DefaultVisible;
        this.m_parentWinCalculator.PerformLayout();
      }
    }

    internal bool ShouldSerializeVisible()
    {
      return this.IsPropertyDefined( VisiblePropertyKey );
    }
    #endregion Public Properties

    #region Internal Properties
    /// <summary>
    /// Reading this property allocates the table, so lookups go through GetPropertyValue and
    /// IsPropertyDefined, which do not create it.
    /// </summary>
    internal IDictionary Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new LightHashtable();

        return m_properties;
      }
    }
    #endregion Internal Properties

    #region Internal Methods
    /// <summary>
    /// Applies the default colors, font and alignment directly, without storing anything, so no
    /// ShouldSerialize method reports true afterwards.
    /// </summary>
    internal void InitWinTextBox()
    {
      this.m_parentWinCalculator.FormulaTextBox.BackColor = this.DefaultBackColor;
      this.m_parentWinCalculator.FormulaTextBox.ForeColor = this.DefaultForeColor;
      this.m_parentWinCalculator.FormulaTextBox.Font = this.DefaultFont;
      // Align the content of the TextBox.
      this.m_parentWinCalculator.FormulaTextBox.TextBoxArea.TextAlign = this.DefaultHorizontalAlignment;
    }

    internal int GetFittedWidth()
    {
      // Leaves room for the parent's border on both the left and right sides.
      return this.m_parentWinCalculator.Width - ( this.m_parentWinCalculator.BorderThickness * 2 );
    }

    internal int GetFittedHeight()
    {
      // Adds a 6-pixel margin to the line height of the text box font, which must be non-null when
      // this is read.
      return this.m_parentWinCalculator.FormulaTextBox.Font.Height + 6;
    }

    internal object GetPropertyValue( object key )
    {
      if( m_properties == null )
        return null;

      // Returns null both for a missing key and for a key with no value.
      return m_properties[ key ];
    }

    internal void RemovePropertyValue( object key )
    {
      if( m_properties == null )
        return;

      m_properties.Remove( key );
      // An empty table is discarded so that later lookups stop at the null check and the copy
      // constructor leaves a copy's table null.
      if( m_properties.Count == 0 )
        m_properties = null;
    }

    internal bool IsPropertyDefined( object key )
    {
      if( m_properties == null )
        return false;

      // Checks whether the key is present rather than whether its value is non-null, so it answers
      // the ShouldSerialize and Reset methods independently of the stored value.
      return ( m_properties.IndexOf( key ) != -1 );
    }
    #endregion Internal Methods
  }
}
