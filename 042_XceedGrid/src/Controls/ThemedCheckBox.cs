/*
 * Draws a check box through an Xceed.UI theme. The theme comes from the parent when that parent is
 * an EditorContainer and otherwise from the system theme cache. OnPaint lets the base check box
 * paint first and then calls PaintCheckBox. That method builds a CheckBoxUIState from Enabled, the
 * check state, the mouse position and mouse capture, adds a Flat or Popup bit from FlatStyle, asks
 * the theme to lay out the box, and paints the box on top.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using Xceed.UI;

namespace Xceed.Grid.Controls
{
  [ToolboxItem( false )]
  public class ThemedCheckBox : CheckBox
    {
    internal ThemedCheckBox()
    {
      // Double buffering keeps the base paint followed by the themed box from flickering.
      base.SetStyle( ControlStyles.DoubleBuffer, true );
    }

    internal Theme Theme
    {
      get
      {
        return this.AmbientTheme;
      }
    }

    internal Theme AmbientTheme
    {
      get
      {
        // This code is placed as a property instead of in
        // OnPaint/OnPaintDisabled so that other methods may
        // know about the ambient theme before a paint (which
        // may never happen, e.g., if the checkbox is flat and
        // the mouse remains outside the control).

        EditorContainer editorContainer = this.Parent as EditorContainer;

        // Ties the box's look to the editor hosting it, so it matches that container's theme.
        if( ( this.Parent != null ) && ( editorContainer != null ) )
          return editorContainer.Theme;

        return this.DefaultTheme;
      }
    }

    internal Theme DefaultTheme
    {
      get
      {
        return ThemeCache.System;
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );

      Theme theme = this.Theme;

      Debug.Assert( theme != null, "Theme should NEVER be null!" );

      this.PaintCheckBox( e.Graphics, false, theme );
    }

    /// <summary>
    /// Callers pass paintBackColor = true when the control's back color must be filled first;
    /// OnPaint passes false because the base paint has already drawn the background.
    /// </summary>
    internal void PaintCheckBox( System.Drawing.Graphics graphics, bool paintBackColor, Xceed.UI.Theme theme )
    {
      Color foreColor = this.ForeColor;
      Color backColor = this.BackColor;
      Rectangle clientRect = this.ClientRectangle;
      Rectangle boxRect = Rectangle.Empty;
      Rectangle textRect = Rectangle.Empty;
      int flags = 0;

      // Branch order decides the visual state: disabled first, then mouse outside, then pressed,
      // and otherwise hot. For example, an enabled, checked box with the mouse over it and no
      // button held gets Checked | Hot.
      if( !this.Enabled )
      {
        switch( base.CheckState )
        {
          case CheckState.Checked:

            {
              flags = CheckBoxUIState.Checked | CheckBoxUIState.Disabled;
              break;
            }
          case CheckState.Indeterminate:

            {
              flags = CheckBoxUIState.Mixed | CheckBoxUIState.Disabled;
              break;
            }
          default:

            {
              flags = CheckBoxUIState.Disabled;
              break;
            }
        }
      }
      else if( !ClientRectangle.Contains( this.PointToClient( MousePosition ) ) )
      {
        // With the mouse outside, an unchecked box matches no case and keeps flags at 0, the plain
        // normal state.
        switch( base.CheckState )
        {
          case CheckState.Checked:

            {
              flags = CheckBoxUIState.Checked;
              break;
            }
          case CheckState.Indeterminate:

            {
              flags = CheckBoxUIState.Mixed;
              break;
            }
        }
      }
      else if( ( MouseButtons == MouseButtons.Left ) && Capture )
      {
        switch( base.CheckState )
        {
          case CheckState.Checked:

            {
              flags = CheckBoxUIState.Checked | CheckBoxUIState.Down;
              break;
            }
          case CheckState.Indeterminate:

            {
              flags = CheckBoxUIState.Mixed | CheckBoxUIState.Down;
              break;
            }
          default:

            {
              flags = CheckBoxUIState.Down;
              break;
            }
        }
      }
      else
      {
        switch( base.CheckState )
        {
          case CheckState.Checked:

            {
              flags = CheckBoxUIState.Checked | CheckBoxUIState.Hot;
              break;
            }
          case CheckState.Indeterminate:

            {
              flags = CheckBoxUIState.Mixed | CheckBoxUIState.Hot;
              break;
            }
          default:

            {
              flags = CheckBoxUIState.Hot;
              break;
            }
        }
      }

      if( paintBackColor )
      {
        using( SolidBrush brush = new SolidBrush( backColor ) )
        {
          graphics.FillRectangle( brush, clientRect );
        }
      }

      // FlatStyle adds its bit on top of whichever state was chosen; Standard and System add
      // nothing.
      switch( base.FlatStyle )
      {
        case FlatStyle.Flat:

          flags |= CheckBoxUIState.Flat;
          break;

        case FlatStyle.Popup:

          flags |= CheckBoxUIState.Popup;
          break;
      }

      CheckBoxUIState state = new CheckBoxUIState( flags );

      // The theme fills boxRect through ref, taking account of CheckAlign and right-to-left
      // layout, so the box lands on the correct side of the text.
      theme.CalculateCheckBoxRectangles( clientRect, state, this.CheckAlign,
        ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ), ref boxRect, ref textRect );

      theme.PaintCheckBox( graphics, boxRect, state, foreColor, backColor, this.BackgroundImage,
        ContentAlignment.MiddleCenter, Xceed.UI.ImageStyle.Stretch, 1.0 );
    }

  }
}
