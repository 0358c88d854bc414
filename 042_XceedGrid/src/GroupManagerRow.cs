/*
 * A row that heads a group. It draws an expand/collapse button in a fixed 10-by-10 rectangle,
 * followed by a title built from TitleFormat. In that title, each %Name% token is replaced by
 * GetVariableText: a built-in group value such as the column title, group title, key, field name
 * or data-row count, or a statistic computed over the group. The data-row count is cached when
 * sibling data rows change. Clicks inside the button, double-clicks and six keys toggle the parent
 * group's Collapsed state through UserActionCollaps, under a wait cursor. Border painting leaves
 * the side margin's width free of grid line along the bottom edge.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Xceed.Grid
{
  [DefaultProperty( "TitleFormat" )]
  public class GroupManagerRow : Row
  {
    /// <summary>
    /// Scans TitleFormat for pairs of percent signs, copying literal text and replacing each
    /// enclosed name. An empty pair yields a literal percent. For example, "A%%B" gives "A%B", and
    /// "%GroupTitle% x" gives the group's title followed by " x". An opening percent with no
    /// closing one throws GridInternalException.
    /// </summary>
    [Browsable( false )]
    public virtual string Title
    {
      get
      {
        if( this.ParentGroup == null )
          return "Unknown";

        string format = this.TitleFormat;
        StringBuilder builder = new StringBuilder( format.Length );

        int start = 0;
        int end = format.IndexOf( '%' );

        while( end != -1 )
        {
          builder.Append( format.Substring( start, end - start ) );

          start = end + 1;
          end = format.IndexOf( '%', start );

          if( end == -1 )
            throw new GridInternalException( "The value of the TitleFormat property is set to an unexpected value : " + format + "." );

          if( end == start )
            builder.Append( '%' );
          else
            builder.Append( this.GetVariableText( format.Substring( start, end - start ) ) );

          start = end + 1;
          end = format.IndexOf( '%', start );
        }

        builder.Append( format.Substring( start ) );

        return builder.ToString();
      }
    }

    [Description( "A variable containing string representing the text displayed by the GroupManagerRow." )]
    [Category( "Appearance" )]
    [AmbientValue( null )]
    [Localizable( true )]
    [ApplyToDesigner( true )]
    public string TitleFormat
    {
      get
      {
        object titleFormat = this.GetPropertyValue( GroupManagerRow.TitleFormatPropertyKey );

        if( titleFormat != GridElementBase.PropertyNotSetObject )
          return ( string ) titleFormat;

        return this.DefaultTitleFormat;
      }
      // Null resets the format, and an identical stored value is skipped. Otherwise the percent
      // signs are counted so that unpaired tokens are rejected here rather than when the title is
      // drawn. For example, "50% done" contains one percent and throws ArgumentException. On
      // success the row is invalidated before TitleFormatChanged is raised.
      set
      {
        if( value == null )
        {
          this.ResetTitleFormat();
          return;
        }

        if( this.IsPropertyDefined( GroupManagerRow.TitleFormatPropertyKey )
          && value.Equals( this.GetPropertyValue( GroupManagerRow.TitleFormatPropertyKey ) ) )
          return;

        int pcCount = 0;
        foreach( char c in value.ToCharArray() )
        {
          if( c == '%' )
            ++pcCount;
        }

        if( pcCount % 2 != 0 )
          throw new ArgumentException( "The TitleFormat property must contain an even number of percent (%) characters.", "TitleFormat" );

        this.SetPropertyValue( GroupManagerRow.TitleFormatPropertyKey, value );
        this.SmartInvalidate( false, true );
        this.OnTitleFormatChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Used whenever no format is stored; four tokens, all resolved by GetVariableText.
    /// </summary>
    protected virtual string DefaultTitleFormat
    {
      get
      {
        return "%ColumnTitle% : %GroupTitle% - %DataRowCount% item(s)";
      }
    }

    public void ResetTitleFormat()
    {
      if( this.IsPropertyDefined( GroupManagerRow.TitleFormatPropertyKey ) )
      {
        this.RemovePropertyValue( GroupManagerRow.TitleFormatPropertyKey );
        this.SmartInvalidate( false, true );
        this.OnTitleFormatChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Private, but still found by the designer's ShouldSerialize&lt;Name&gt; naming pattern; the
    /// format is persisted only while one is set.
    /// </summary>
    private bool ShouldSerializeTitleFormat()
    {
      return this.IsPropertyDefined( GroupManagerRow.TitleFormatPropertyKey );
    }

    [Description( "Raised when the value of the TitleFormat property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler TitleFormatChanged
    {
      add
      {
        this.AddHandler( GroupManagerRow.TitleFormatChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GroupManagerRow.TitleFormatChangedEventKey, value );
      }
    }

    protected virtual void OnTitleFormatChanged( EventArgs e )
    {
      this.RaiseEvent( GroupManagerRow.TitleFormatChangedEventKey, e );
    }

    /// <summary>
    /// Hidden from the designer and editors; the new modifier only changes attributes, and get and
    /// set pass straight to the base property. For this row type it defaults to true.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [ApplyToDesigner( false )]
    public new bool VisibleWhenCollapsed
    {
      get
      {
        return base.VisibleWhenCollapsed;
      }
      set
      {
        base.VisibleWhenCollapsed = value;
      }
    }

    protected override bool DefaultVisibleWhenCollapsed
    {
      get
      {
        return true;
      }
    }

    protected override bool DefaultIndented
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The button rectangle's bottom is 3 + 10 = 13, so the default minimum height is 15 pixels.
    /// </summary>
    protected override int DefaultMinHeight
    {
      get
      {
        Rectangle bRect = GroupManagerRow.ButtonRect;
        return 2 + bRect.Bottom;
      }
    }

    protected override bool DefaultCanBeSelected
    {
      get
      {
        return true;
      }
    }

    protected override Color DefaultBackColor
    {
      get
      {
        return SystemColors.ControlLight;
      }
    }

    protected override StringTrimming DefaultTrimming
    {
      get
      {
        return StringTrimming.EllipsisCharacter;
      }
    }

    public GroupManagerRow()
    {
    }

    public GroupManagerRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected GroupManagerRow( GroupManagerRow template )
      : base( template )
    {
      this.m_dataRowCount = template.m_dataRowCount;
    }

    protected internal override Row CreateInstance()
    {
      return new GroupManagerRow( this );
    }

    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      if( graphics == null )
        throw new ArgumentNullException( "graphics" );

      if( mode == AutoHeightMode.None )
        throw new ArgumentException( "GetFittedHeight cannot be called with AutoHeightMode.None.", "mode" );

      // Height comes from one drawn line of the font plus 2, but is never below the button bottom + 1 = 14 pixels.
      int height = ( int ) Math.Ceiling( graphics.MeasureString( "X", this.Font ).Height );

      // Two pixels of white space are left on top and on the bottom of the display height.
      height += 2;

      int minValue = GroupManagerRow.ButtonRect.Bottom + 1;

      if( height < minValue )
        height = minValue;

      return height;
    }

    public override bool IsBackColorAmbient
    {
      get
      {
        return false;
      }
    }

    public override bool IsTrimmingAmbient
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// ExtractParameters splits the token into a name, a column, a format string and a group level.
    /// The switch compares the name with upper-case built-in names. Any other name is looked up as
    /// a statistic; a name that is neither yields an empty string.
    /// </summary>
    protected virtual string GetVariableText( string variableName )
    {
      if( variableName == null )
        throw new ArgumentNullException( "variableName" );

      Group group = this.ParentGroup as Group;

      string displayFormat;
      string columnName;
      string format;
      int groupLevel = -1;

      SummaryRow.ExtractParameters( variableName, out displayFormat, out columnName, out format, ref groupLevel );

      if( displayFormat != null )
      {
        switch( displayFormat )
        {
          case "COLUMNTITLE":
            {
              Column col = null;

              // All three checks are needed before indexing Columns. If the group-by column is
              // missing, the text "Unknown grouping" is shown.
              if( group != null && group.GroupBy != string.Empty && group.ParentGrid != null )
                col = group.ParentGrid.Columns[ group.GroupBy ];

              if( col != null )
                return col.Title;

              return "Unknown grouping";
            }

          case "GROUPTITLE":
            {
              if( group == null )
                return string.Empty;

              return group.Title;
            }

          case "GROUPKEY":
            {
              if( group == null || group.Key == null )
                return string.Empty;

              return group.Key.ToString();
            }

          case "COLUMNFIELDNAME":
            {
              if( group != null && group.GroupBy != string.Empty )
                return group.GroupBy;

              return "Unknown";
            }

          case "DATAROWCOUNT":
            {
              return this.m_dataRowCount.ToString( System.Globalization.CultureInfo.CurrentCulture );
            }

          default:
            break;
        }
      }

      // A statistic needs a column name. A name that matches no column is echoed as "#name#", and
      // with no grid or no parent group the result falls through to an empty string.
      StatFunction function = SummaryRow.GetStatFunctionFromName( displayFormat );

      if( function != StatFunction.None )
      {
        if( columnName.Length > 0 )
        {
          DetailGrid grid = this.ParentGrid;
          GroupBase parentGroup = this.ParentGroup;

          if( grid != null && parentGroup != null )
          {
            Column col = grid.Columns[ columnName ];

            if( col == null )
              return "#" + columnName + "#";

            object result = null;
            try
            {
              // Overflow while computing is caught and shown as the grid's OverflowErrorText, or
              // "(Overflow)" with no GridControl, instead of failing the whole title.
              result = parentGroup.GetStatFunctionPreciseResult( function, col.DataType, columnName, groupLevel );
            }
            catch( OverflowException )
            {
              GridControl gridControl = this.GridControl;
              return ( gridControl != null ) ? gridControl.OverflowErrorText : "(Overflow)";
            }

            // A token format such as "N2" becomes "{0:N2}". The column's format provider is used
            // if it has one, otherwise the current culture.
            string resultFormat = ( format.Length > 0 ) ? "{0:" + format + "}" : "{0}";
            IFormatProvider formatProvider = col.FormatProvider;

            if( formatProvider != null )
              return string.Format( formatProvider, resultFormat, result );

            return string.Format( System.Globalization.CultureInfo.CurrentCulture, resultFormat, result );
          }
        }
        else
        {
          return "Unspecified field";
        }
      }

      return string.Empty;
    }

    /// <summary>
    /// Refreshes the count shown by the DATAROWCOUNT token and invalidates the row so the title is
    /// redrawn. With no parent group the count becomes 0.
    /// </summary>
    protected internal override void OnSiblingDataRowsChanged( EventArgs e )
    {
      base.OnSiblingDataRowsChanged( e );

      GroupBase parentGroup = this.ParentGroup;

      this.m_dataRowCount = ( parentGroup == null ) ? 0 : parentGroup.GetSortedDataRowCount( true );

      this.Invalidate();
    }

    /// <summary>
    /// With no parent group the base painting is used; with no GridControl nothing is drawn. The
    /// right and bottom coordinates subtract 1 so they address the last pixel inside each border.
    /// </summary>
    protected internal override void PaintBorders( GridPaintEventArgs e )
    {
      GroupBase parentGroup = this.ParentGroup;
      if( parentGroup == null )
      {
        base.PaintBorders( e );
        return;
      }

      GridControl grid = this.GridControl;
      if( grid == null )
        return;

      PaintManager paintManager = grid.PaintManager;
      Rectangle displayRect = e.DisplayRectangle;

      Borders borders = this.Borders;
      int initialLeft = e.ClientRectangle.Left;
      int right = displayRect.Right + borders.Right - 1;
      int top = displayRect.Top - borders.Top;
      int bottom = displayRect.Bottom + borders.Bottom - 1;

      // DRAW TOP BORDER
      if( borders.Top > 0 )
      {
        paintManager.DrawHorizontalGridLine( e.Graphics,
          initialLeft,
          top,
          ( right - initialLeft ) + 1,
          e.ClientPosition.X + displayRect.X + initialLeft );
      }

      // DRAW BOTTOM BORDER
      if( borders.Bottom > 0 )
      {
        int groupLevel = 0;

        GroupMargin groupMargin = parentGroup.SideMargin;

        int bottomBorderWidth = e.BottomBorderWidth - ( initialLeft - displayRect.Left );

        // The margin gap is left only when the group's side margin is paintable, the row is not
        // indented, and this row is not the group's last paintable row.
        if( ( groupMargin != null )
          && groupMargin.GetPaintableAssumingParentIsPaintable()
          && ( !this.Indented )
          && ( parentGroup.GetLastRow( RowState.Paintable, ref groupLevel ) != this ) )
        {
          int leftMargin = groupMargin.Width - 1;

          if( leftMargin > 0 )
          {
            SolidBrush marginBrush = new SolidBrush( e.DisplayVisualStyle.BackColor );

            e.Graphics.FillRectangle( marginBrush,
              initialLeft,
              bottom,
              leftMargin,
              borders.Bottom );

            initialLeft += leftMargin;
            bottomBorderWidth -= leftMargin;

            marginBrush.Dispose();
            marginBrush = null;
          }
        }

        if( bottomBorderWidth > 0 )
          paintManager.DrawHorizontalGridLine( e.Graphics, initialLeft, bottom, bottomBorderWidth, e.ClientPosition.X + displayRect.X + initialLeft );
      }

      // DRAW LEFT BORDER
      if( borders.Left > 0 )
        paintManager.DrawVerticalGridLine( e.Graphics, initialLeft, top, ( bottom - top ) + 1, e.ClientPosition.Y + displayRect.Y + top );

      // DRAW RIGHT BORDER
      if( borders.Right > 0 )
        paintManager.DrawVerticalGridLine( e.Graphics, right, top, ( bottom - top ) + 1, e.ClientPosition.Y + displayRect.Y + top );
    }

    /// <summary>
    /// The button is drawn collapsed or expanded to match the group. The text then starts after a
    /// gap of 3*2 + 10 = 16 pixels, mirroring the button's left offset on its right side.
    /// </summary>
    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      Graphics g = e.Graphics;
      Rectangle clientRect = e.ClientRectangle;
      Rectangle bRect = GroupManagerRow.ButtonRect;
      GroupBase group = this.ParentGroup;

      if( group == null )
        return;

      if( group.Collapsed )
        this.Theme.PaintGroup( g, bRect, new Xceed.UI.GroupUIState( 0 ), 1.0 );
      else
        this.Theme.PaintGroup( g, bRect, new Xceed.UI.GroupUIState( Xceed.UI.GroupUIState.Expanded ), 1.0 );

      int gap = bRect.X * 2 + bRect.Width;
      clientRect.X += gap;
      clientRect.Width -= gap;

      clientRect.Y += 1;							// Top
			clientRect.Height -= 2;						// Top and Bottom
			clientRect.Width -= 1;						// Right

			StatelessVisualGridElementStyle style = e.DisplayVisualStyle;

			// The brush and the StringFormat are both disposed once the title is drawn, using the
			// display style's color, alignment, wrapping and trimming.
			using( Brush brush = new SolidBrush( style.ForeColor ) )
			using( StringFormat format = this.GetStringFormat( style.HorizontalAlignment,
				 style.VerticalAlignment, style.WordWrap, style.ClipPartialLine, style.Trimming ) )
			{
				g.DrawString( this.Title, style.Font, brush, clientRect, format );
			}
		}

		/// <summary>
		/// Only a mouse click whose point falls inside ButtonRect toggles the group. The finally
		/// block ensures the base click handling runs either way.
		/// </summary>
		protected internal override void OnClick( EventArgs e )
		{
      try
      {
        GroupBase group = this.ParentGroup;
        if( group != null )
        {
          MouseEventArgs mouseEvent = e as MouseEventArgs;
          if( mouseEvent != null )
          {
            Rectangle bRect = GroupManagerRow.ButtonRect;
            if( bRect.Contains( mouseEvent.X, mouseEvent.Y ) )
              this.UserActionCollaps( ( !group.Collapsed ) );
          }
        }
      }
      finally
      {
        base.OnClick( e );
      }
    }

    /// <summary>
    /// A double-click anywhere on the row toggles the group, and base handling still runs
    /// afterwards.
    /// </summary>
    protected internal override void OnDoubleClick( EventArgs e )
    {
      try
      {
        GroupBase group = this.ParentGroup;
        if( group != null )
          this.UserActionCollaps( ( !group.Collapsed ) );
      }
      finally
      {
        base.OnDoubleClick( e );
      }
    }

    /// <summary>
    /// Base handling runs first and can claim the key. Add and Right expand, Subtract and Left
    /// collapse, and Space and Enter toggle. The key is marked handled only when the state actually
    /// changes, so for example Left on an already collapsed group stays unhandled for other
    /// handlers.
    /// </summary>
    protected internal override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled )
        return;

      GroupBase group = this.ParentGroup;
      if( group == null )
        return;

      bool isHandled = true;
      bool collapsedFlag = group.Collapsed;
      bool newFlag = collapsedFlag;

      switch( e.KeyData )
      {
        case Keys.Add:
          newFlag = false;
          break;

        case Keys.Subtract:
          newFlag = true;
          break;

        case Keys.Space:
          newFlag = !collapsedFlag;
          break;

        case Keys.Left:
          newFlag = true;
          break;

        case Keys.Right:
          newFlag = false;
          break;

        case Keys.Enter:
          newFlag = !collapsedFlag;
          break;

        default:
          isHandled = false;
          break;
      }

      if( isHandled && ( newFlag != collapsedFlag ) )
      {
        this.UserActionCollaps( newFlag );
        e.Handled = true;
      }
    }

    /// <summary>
    /// Claims exactly the six keys that OnKeyDown acts on; all other keys are left to the base
    /// decision.
    /// </summary>
    protected internal override bool IsInputKey( Keys keyData )
    {
      switch( keyData )
      {
        case Keys.Add:
        case Keys.Subtract:
        case Keys.Space:
        case Keys.Left:
        case Keys.Right:
        case Keys.Enter:
          return true;
      }

      return base.IsInputKey( keyData );
    }

    /// <summary>
    /// Any exception from collapsing or expanding is swallowed. The cursor is then set to
    /// Cursors.Default rather than to whatever cursor was shown before.
    /// </summary>
    private void UserActionCollaps( bool collapsed )
    {
      GroupBase group = this.ParentGroup;
      if( group != null )
      {
        try
        {
          Cursor.Current = Cursors.WaitCursor;
          group.Collapsed = collapsed;
        }
        catch
        {
        }
        finally
        {
          Cursor.Current = Cursors.Default;
        }
      }
    }

    private static readonly object TitleFormatPropertyKey = new object();
    private static readonly object TitleFormatChangedEventKey = new object();
    /// <summary>
    /// The button occupies (3,3) to (13,13). The same rectangle drives painting, click hit-testing
    /// and both minimum height calculations.
    /// </summary>
    private static readonly Rectangle ButtonRect = new Rectangle( 3, 3, 10, 10 );

    /// <summary>
    /// Copied by the template constructor, refreshed in OnSiblingDataRowsChanged, and shown by the
    /// DATAROWCOUNT token.
    /// </summary>
    private int m_dataRowCount;
  }
}
