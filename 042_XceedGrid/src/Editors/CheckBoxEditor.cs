/*
 * Edits boolean-like cell values through a three-state check box whose controls are cloned from a
 * template WinCheckBox. SetControlValueCore turns the cell value into Checked, Unchecked or
 * Indeterminate, and GetControlValueCore turns that state back into the requested type, with
 * Indeterminate standing for the cell's NullValue. Appearance is copied from the cell's merged
 * display style, and the horizontal and vertical alignments are folded into the check glyph's
 * CheckAlign. Editor bounds are the cell less a one pixel border; unless FitSizeToCell is set,
 * they shrink to a 13 pixel square placed by the cell's alignment. FitSizeToCell lives in the
 * inherited property bag, falls back to a virtual default and raises FitSizeToCellChanged when it
 * changes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.UI;
using ContentAlignment = System.Drawing.ContentAlignment;
using Xceed.Utils;

namespace Xceed.Grid.Editors
{
  [Description( "A check box editor, which can be applied to columns of the boolean data type." )]
  public class CheckBoxEditor : CellEditorManager
  {
    /// <summary>
    /// Cached type handed to the WinCheckBox built by the parameterless constructor.
    /// </summary>
    internal static readonly Type CheckBoxEditorType = typeof( CheckBoxEditor );

    #region Constructors

    /// <summary>
    /// Chains to the template constructor, which passes true for click activation.
    /// </summary>
    public CheckBoxEditor()
      : this( new WinCheckBox( CheckBoxEditorType ) )
    {
    }

    public CheckBoxEditor( WinCheckBox template )
      : this( template, true )
    {
    }

    /// <summary>
    /// Protected so derived editors can choose the click-activation flag; both public constructors
    /// pass true.
    /// </summary>
    protected CheckBoxEditor( WinCheckBox templateControl, bool handleActivationClick )
      : base( templateControl, string.Empty, true, handleActivationClick )
    {
    }

    #endregion

    #region TemplateControl Property

    [Description( "The Control that will be used as a template to create the controls that will edit the content of boolean cells." )]
    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public WinCheckBox TemplateControl
    {
      get
      {
        // Uses an as cast, so it yields null rather than throwing if the base template were of
        // another type.
        return base.TemplateControl as WinCheckBox;
      }
    }

    #endregion TemplateControl Property

    #region FitSizeToCell Property

    [Description( "Indicates if the control should completely occupy the cell." )]
    [Category( "Appearance" )]
    public bool FitSizeToCell
    {
      get
      {
        // Null means the value was never set or was removed by ResetFitSizeToCell, so the virtual
        // default applies.
        object val = this.GetPropertyValue( CheckBoxEditor.FitSizeToCellPropertyKey );
        if( val != null )
          return ( bool )val;

        return this.DefaultFitSizeToCell;
      }
      set
      {
        // Compares against the boxed stored value; when nothing is stored, Equals(null) is false,
        // so even setting the default value stores it explicitly and raises the event.
        if( value.Equals( this.GetPropertyValue( CheckBoxEditor.FitSizeToCellPropertyKey ) ) )
          return;

        this.Properties[ CheckBoxEditor.FitSizeToCellPropertyKey ] = value;
        this.OnFitSizeToCellChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Virtual so a derived editor can change the fallback; false here means the 13 pixel square is
    /// used.
    /// </summary>
    protected virtual bool DefaultFitSizeToCell
    {
      get
      {
        return false;
      }
    }

    #region ResetFitSizeToCell method

    /// <summary>
    /// The event is raised only when an explicit value was actually removed.
    /// </summary>
    public void ResetFitSizeToCell()
    {
      if( this.IsPropertyDefined( CheckBoxEditor.FitSizeToCellPropertyKey ) )
      {
        this.RemovePropertyValue( CheckBoxEditor.FitSizeToCellPropertyKey );
        this.OnFitSizeToCellChanged( EventArgs.Empty );
      }
    }

    #endregion ResetFitSizeToCell method

    #region ShouldSerializeFitSizeToCell method

    /// <summary>
    /// Found by name through the designer serialization convention; only explicitly stored values
    /// are written.
    /// </summary>
    private bool ShouldSerializeFitSizeToCell()
    {
      return this.IsPropertyDefined( CheckBoxEditor.FitSizeToCellPropertyKey );
    }

    #endregion ShouldSerializeFitSizeToCell method

    #region FitSizeToCellChanged Event

    /// <summary>
    /// Handlers go into the component's shared Events list under a static key instead of a
    /// per-instance delegate field.
    /// </summary>
    [Description( "Raised when the value of the FitSizeToCell property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler FitSizeToCellChanged
    {
      add
      {
        this.Events.AddHandler( CheckBoxEditor.FitSizeToCellChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( CheckBoxEditor.FitSizeToCellChangedEventKey, value );
      }
    }

    #region OnFitSizeToCellChanged

    protected virtual void OnFitSizeToCellChanged( EventArgs e )
    {
      this.RaiseEvent( CheckBoxEditor.FitSizeToCellChangedEventKey, e );
    }

    #endregion OnFitSizeToCellChanged

    #endregion FitSizeToCellChanged Event

    #endregion FitSizeToCell Property

    #region OVERRIDES

    /// <summary>
    /// Each editing control is a clone of the template, produced by CreateControl.
    /// </summary>
    protected internal override CreateControlMode CreateControlMode
    {
      get
      {
        return CreateControlMode.ClonedInstance;
      }
    }

    /// <summary>
    /// Returns null if the clone is not a Control.
    /// </summary>
    protected internal override Control CreateControl()
    {
      return this.TemplateControl.Clone() as Control;
    }

    /// <summary>
    /// Control characters never activate editing; printable ones do only when the template
    /// implements IKeyboardHandling and accepts that character.
    /// </summary>
    protected override bool IsActivationCharCore( Cell cell, char charCode )
    {
      if( !Char.IsControl( charCode ) )
      {
        if( this.TemplateControl is IKeyboardHandling )
        {
          return ( this.TemplateControl as IKeyboardHandling ).IsInputChar( charCode );
        }
      }

      return false;
    }

    protected override bool IsActivationKeyCore( Cell cell, Keys keyData )
    {
      // Handle the Space key, because the WinCheckBox doesn't activate
      // when the Space key is pressed.
      if( keyData == Keys.Space )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Example: with returnDataType int? and a Checked box, the type is unwrapped to Int32 and the
    /// boolean true is passed to XceedConvert for Int32.
    /// </summary>
    protected override object GetControlValueCore( Control control, Cell cell, Type returnDataType )
    {
      CheckState checkBoxState = ( ( WinCheckBox )control ).CheckState;

      // Pairs with SetControlValueCore, which shows every null-like cell value as Indeterminate,
      // so the cell's own null representation round-trips.
      if( checkBoxState == CheckState.Indeterminate )
        return cell.NullValue;

      // Nullable<T> is unwrapped so the converter targets T.
      Type uType = Nullable.GetUnderlyingType( returnDataType );
      if( uType != null )
      {
        returnDataType = uType;
      }

      return XceedConvert.ChangeType( checkBoxState == CheckState.Checked, returnDataType, cell.FormatProvider );
    }

    protected override void SetControlValueCore( Control control, Cell cell )
    {
      object cellValue = cell.Value;
      WinCheckBox winCheckBox = control as WinCheckBox;

      // Null is tested first so Equals is never called on a null reference; an empty string is
      // treated as null too.
      if( ( cellValue == null ) ||
        ( cellValue == DBNull.Value ) ||
        ( String.Empty.Equals( cellValue ) ) ||
        ( cellValue.Equals( cell.NullValue ) ) )
      {
        winCheckBox.CheckState = CheckState.Indeterminate;
      }
      else
      {
        // The unboxing cast assumes the converter returns a bool for the boolean target type.
        if( ( bool )XceedConvert.ChangeType( cellValue, SystemTypes.BooleanType, cell.FormatProvider ) )
        {
          winCheckBox.CheckState = CheckState.Checked;
        }
        else
        {
          winCheckBox.CheckState = CheckState.Unchecked;
        }
      }
    }

    protected override void SetControlAppearanceCore( Control control, Cell cell )
    {
      // Shared static helper, also reachable from other code in the assembly.
      CommonSetControlAppearance( control as WinCheckBox, cell );
    }

    /// <summary>
    /// Example: a cell at (0,0) sized 100x20 deflates to (1,1,98,18); with MiddleCenter the box
    /// lands at X = 1 + (98-13)/2 = 43 and Y = 1 + (18-13)/2 = 3, using integer division.
    /// </summary>
    protected override void CalculateEditorBoundsCore( Control control, Cell cell, ref Rectangle bounds )
    {
      // Remove the borders
      bounds.Inflate( -1, -1 );

      if( !this.FitSizeToCell )
      {
        // Fixed 13 by 13 pixel square for the control when it does not fill the cell.
        const int checkBoxSize = 13;

        Rectangle checkBoxBounds = new Rectangle( bounds.X, bounds.Y, checkBoxSize, checkBoxSize );

        switch( cell.Alignment )
        {
          case ContentAlignment.TopLeft:
            break;
          case ContentAlignment.TopCenter:
            checkBoxBounds.X = bounds.X + ( ( bounds.Width - checkBoxBounds.Width ) / 2 );
            break;
          case ContentAlignment.TopRight:
            checkBoxBounds.X = bounds.Right - checkBoxBounds.Width;
            break;
          case ContentAlignment.MiddleLeft:
            checkBoxBounds.Y = bounds.Y + ( ( bounds.Height - checkBoxBounds.Height ) / 2 );
            break;
          case ContentAlignment.MiddleCenter:
            checkBoxBounds.X = bounds.X + ( ( bounds.Width - checkBoxBounds.Width ) / 2 );
            checkBoxBounds.Y = bounds.Y + ( ( bounds.Height - checkBoxBounds.Height ) / 2 );
            break;
          case ContentAlignment.MiddleRight:
            checkBoxBounds.X = bounds.Right - checkBoxBounds.Width;
            checkBoxBounds.Y = bounds.Y + ( ( bounds.Height - checkBoxBounds.Height ) / 2 );
            break;
          case ContentAlignment.BottomLeft:
            checkBoxBounds.Y = bounds.Bottom - checkBoxBounds.Height;
            break;
          case ContentAlignment.BottomCenter:
            checkBoxBounds.X = bounds.X + ( ( bounds.Width - checkBoxBounds.Width ) / 2 );
            checkBoxBounds.Y = bounds.Bottom - checkBoxBounds.Height;
            break;
          case ContentAlignment.BottomRight:
            checkBoxBounds.X = bounds.Right - checkBoxBounds.Width;
            checkBoxBounds.Y = bounds.Bottom - checkBoxBounds.Height;
            break;
          // Unknown alignments keep the square at the top-left corner, as TopLeft does.
          default:
            break;
        }

        // Overwrites the ref bounds; when FitSizeToCell is true, the deflated cell rectangle is
        // kept.
        bounds = checkBoxBounds;
      }
    }

    #endregion OVERRIDES

    #region INTERNALS

    /// <summary>
    /// Throws only for a null control; the cell is used without a check.
    /// </summary>
    internal static void CommonSetControlAppearance( WinCheckBox control, Cell cell )
    {
      if( control == null )
        throw new ArgumentNullException( "control" );

      // Font, colors and alignments all come from this one merged style, so they match how the
      // cell is displayed.
      StatelessVisualGridElementStyle mergedStyle = cell.GetMergedDisplayVisualStyle();

      control.Font = mergedStyle.Font;

      Color backColor = mergedStyle.BackColor;

      try
      {
        control.BackColor = backColor;
      }
      catch  //This catch in case the backColor is completely transparent (can happen).
      {
        // Retries with alpha forced to 255 while keeping the color's red, green and blue.
        control.BackColor = Color.FromArgb( 255, backColor );
      }

      Color foreColor = mergedStyle.ForeColor;

      try
      {
        control.ForeColor = foreColor;
      }
      catch
      {
        // Same opaque fallback as for the back color.
        control.ForeColor = Color.FromArgb( 255, foreColor );
      }

      //Set the CheckBox alignemnt according to the cell state
      ContentAlignment checkBoxAlignment = ContentAlignment.MiddleCenter;

      // Maps the two style alignments to one ContentAlignment, treating Default as Center on
      // either axis; an unknown vertical value in the Left or Right branch leaves the initial
      // MiddleCenter.
      switch( mergedStyle.HorizontalAlignment )
      {
        case HorizontalAlignment.Center:
        case HorizontalAlignment.Default:
          {
            switch( mergedStyle.VerticalAlignment )
            {
              case VerticalAlignment.Center:
              case VerticalAlignment.Default:
                checkBoxAlignment = ContentAlignment.MiddleCenter;
                break;
              case VerticalAlignment.Bottom:
                checkBoxAlignment = ContentAlignment.BottomCenter;
                break;
              case VerticalAlignment.Top:
                checkBoxAlignment = ContentAlignment.TopCenter;
                break;
              default:
                Debug.Assert( false, "VerticalAlignment unknown!" );
                checkBoxAlignment = ContentAlignment.MiddleCenter;
                break;
            }

            break;
          }
        case HorizontalAlignment.Left:
          {
            switch( mergedStyle.VerticalAlignment )
            {
              case VerticalAlignment.Center:
              case VerticalAlignment.Default:
                checkBoxAlignment = ContentAlignment.MiddleLeft;
                break;
              case VerticalAlignment.Bottom:
                checkBoxAlignment = ContentAlignment.BottomLeft;
                break;
              case VerticalAlignment.Top:
                checkBoxAlignment = ContentAlignment.TopLeft;
                break;
              default:
                Debug.Assert( false, "VerticalAlignment unknown!" );
                break;
            }

            break;
          }
        case HorizontalAlignment.Right:
          {
            switch( mergedStyle.VerticalAlignment )
            {
              case VerticalAlignment.Center:
              case VerticalAlignment.Default:
                checkBoxAlignment = ContentAlignment.MiddleRight;
                break;
              case VerticalAlignment.Bottom:
                checkBoxAlignment = ContentAlignment.BottomRight;
                break;
              case VerticalAlignment.Top:
                checkBoxAlignment = ContentAlignment.TopRight;
                break;
              default:
                Debug.Assert( false, "VerticalAlignment unknown!" );
                break;
            }

            break;
          }
        default:
          {
            Debug.Assert( false, "HorizontalAlignment unknown!" );
            checkBoxAlignment = ContentAlignment.MiddleCenter;
            break;
          }
      }

      // Places the glyph inside the control; the control's own position comes separately from
      // cell.Alignment in CalculateEditorBoundsCore.
      control.CheckAlign = checkBoxAlignment;
    }

    /// <summary>
    /// Fresh object instances act as unique identity keys for the property bag and the event list.
    /// </summary>
    private static readonly object FitSizeToCellPropertyKey = new object();
    private static readonly object FitSizeToCellChangedEventKey = new object();

    #endregion INTERNALS
  }
}
