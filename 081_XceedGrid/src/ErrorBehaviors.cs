/*
 * Flags enumeration of the ways a row selector, a row or a cell can show an error; each member is
 * a separate bit, so several combine with bitwise OR.
 */
using System;
using System.ComponentModel;

namespace Xceed.Grid
{
	[Flags]
    [Editor( "Xceed.Grid.Design.ErrorBehaviorsUIEditor,Xceed.Grid.Design,Version=3.8" + _XceedVersionInfoCommon.Build + ",Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
    public enum ErrorBehaviors
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is true for any value; test for None by equality.
        /// </summary>
        None = 0,
        RowSelectorBlink = 0x00000001,
        RowSelectorIcon = 0x00000002,
        RowSelectorToolTip = 0x00000004,
        RowBlink = 0x00000008,
        RowColor = 0x00000010,
        RowToolTip = 0x00000020,
        CellBlink = 0x00000040,
        CellColor = 0x00000080,
        CellToolTip = 0x00000100,
        // What the grid does when ErrorBehaviors is not set (GridControl.DefaultErrorBehaviors).
        Default = RowSelectorBlink | RowSelectorIcon | RowSelectorToolTip | CellBlink | CellColor | CellToolTip
    }
}
