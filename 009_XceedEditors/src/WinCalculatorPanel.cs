/*
 * Holds one button per calculator function and places them in a grid of WinCalculator.ColCount
 * columns sized from the calculator's ButtonWidth and ButtonHeight. AddButtonsToPanel creates the
 * buttons and registers their styles, and OnLayout reads them back through those styles; both do
 * nothing until the panel's parent is a WinCalculator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
  internal class WinCalculatorPanel : WinPanel
  {
    public WinCalculatorPanel()
    {
    }

    public WinCalculatorPanel( Type callerType ) : base( callerType )
    {
    }

    protected WinCalculatorPanel( WinCalculatorPanel template ) : base( ( WinPanel )template )
    {
    }

    public bool PerformingLayout
    {
      get
      {
        return m_performingLayout;
      }
    }

    #region ICloneable Members

    public override object Clone()
    {
      return new WinCalculatorPanel( this );
    }

    #endregion ICloneable Members

    protected override void OnLayout( LayoutEventArgs levent )
    {
      // PerformingLayout is true only while the grid is placed; finally clears it even if placing
      // throws.
      m_performingLayout = true;

      try
      {
        WinCalculator parentWinCalculator = this.ParentWinCalculator;
        if( parentWinCalculator != null )
        {
          CalculatorButtonStyleList buttonStyles = parentWinCalculator.ButtonStyles;
          Size buttonSize = new Size( parentWinCalculator.ButtonWidth, parentWinCalculator.ButtonHeight );

          int count = buttonStyles.Count;
          int colIndex = 0;
          for( int i = 0; i < count; i++ )
          {
            // Button i is looked up by casting i to CalculatorFunctions, matching the order
            // AddButtonsToPanel registered them in.
            WinCalculatorButton currButton = buttonStyles[ ( CalculatorFunctions )i ].ParentWinCalculatorButton;

            // colIndex wraps at ColCount, so it equals i modulo ColCount; button ColCount+2 lands
            // in column 2 of row 1.
            if( colIndex == WinCalculator.ColCount )
              colIndex = 0;

            int left = colIndex * buttonSize.Width;
            int top = ( i / WinCalculator.ColCount ) * buttonSize.Height;

            currButton.SetBounds( left, top, buttonSize.Width, buttonSize.Height );

            colIndex++;
          }
        }
      }
      finally
      {
        m_performingLayout = false;
      }
    }

    internal int GetFittedButtonWidth()
    {
      // Integer division drops leftover pixels, so the fitted grid may be smaller than the panel.
      return this.Width / WinCalculator.ColCount;
    }

    internal int GetFittedButtonHeight()
    {
      return this.Height / WinCalculator.RowCount;
    }

    internal virtual bool ValidateButtonSize( Size buttonSize )
    {
      // False when a ColCount by RowCount grid at this size would overflow the panel in either
      // direction.
      if( ( buttonSize.Width * WinCalculator.ColCount ) > this.Width )
        return false;

      if( ( buttonSize.Height * WinCalculator.RowCount ) > this.Height )
        return false;

      return true;
    }

    internal void AddButtonsToPanel()
    {
      WinCalculator parentWinCalculator = this.ParentWinCalculator;
      if( parentWinCalculator != null )
      {
        // Each index is cast to CalculatorFunctions, so this relies on the function values running
        // from 0 to the member count minus one.
        int count = Enum.GetNames( typeof( CalculatorFunctions ) ).Length;
        for( int i = 0; i < count; i++ )
        {
          WinCalculatorButton currButton = new WinCalculatorButton( ( CalculatorFunctions )i );
          parentWinCalculator.ButtonStyles.AddButtonStyle( new CalculatorButtonStyle( currButton ) );
          this.Controls.Add( currButton );
        }
      }
    }

    internal WinCalculator ParentWinCalculator
    {
      get
      {
        return ( this.Parent as WinCalculator );
      }
    }

    private bool m_performingLayout;
  }
}
