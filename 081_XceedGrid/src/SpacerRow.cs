/*
 * Defines a row that only takes up vertical space between the rows of a group. Its minimum and
 * maximum heights both default to one stored value, and it defaults to having no indent, no tree
 * line and no ability to become current. Its border is worked out from its neighbours: the row
 * gets a one-pixel border only when the next paintable row in the root grid is not another spacer.
 * PaintBorders draws that border and leaves a gap under the parent group's side margin. Many
 * inherited appearance and behavior properties are declared again only to hide them from the
 * designer. Visibility and paintability are taken from the parent of the containing list.
 */
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.Grid;
using Xceed.Grid.Collections;
using System.Security.Permissions;

namespace Xceed.Grid
{
  // Represents a Grid Row which is used to create a spacer in the GroupBase children list.
  [DefaultProperty( "Height" )]
  public class SpacerRow : Row
  {
    /// <summary>
    /// Uses a SpacerRowSelector as the row selector when the caller gives none.
    /// </summary>
    public SpacerRow()
      : this( new SpacerRowSelector() )
    {
    }

    public SpacerRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    /// <summary>
    /// Used by CreateInstance, this copies the pinned height so that a clone keeps the same minimum
    /// and maximum as its template.
    /// </summary>
    protected SpacerRow( SpacerRow template )
      : base( template )
    {
      m_fixedHeight = template.m_fixedHeight;
    }

    /// <summary>
    /// Builds the clone through the copy constructor, with this row as the template.
    /// </summary>
    protected internal override Row CreateInstance()
    {
      return new SpacerRow( this );
    }

    /// <summary>
    /// The minimum and maximum both read m_fixedHeight, so by default the height can take only one
    /// value. Calling SetHeightCore moves both limits together.
    /// </summary>
    protected override int DefaultMinHeight
    {
      get
      {
        return m_fixedHeight;
      }
    }

    protected override int DefaultMaxHeight
    {
      get
      {
        return m_fixedHeight;
      }
    }

    protected override bool DefaultShowTreeLine
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Returns empty when the row has no parent group or no root grid. It also returns empty when
    /// the row is the last paintable row or sits before another spacer, so in a run of spacers only
    /// the last one before a normal row gets a line.
    /// </summary>
    public override Borders Borders
    {
      get
      {
        GroupBase parentGroup = this.ParentGroup;
        MasterGrid rootGrid = this.GetRootGrid();
        if( ( parentGroup != null ) && ( rootGrid != null ) )
        {
          // A spacer inside a fixed header list never gets a border.
          IStructuredList parentlist = parentGroup.ContainingList;
          if( ( parentlist != null ) && ( parentlist.ListType == StructuredListType.FixedHeader ) )
            return Borders.Empty;

          // The search position is passed by ref, but its value after the call is not read.
          int index = 0;
          Row nextRow = rootGrid.GetNextGridRow( this, RowState.Paintable, ref index );
          if( ( nextRow != null ) && ( !( nextRow is SpacerRow ) ) )
            return new Borders( 0, 0, 0, 1 );
        }

        return Borders.Empty;
      }
    }

    protected override bool DefaultIndented
    {
      get
      {
        return false;
      }
    }

    protected override bool DefaultCanBeCurrent
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Ambient values come from the side margin of the group that owns the containing list. The
    /// result is null when the row has no list or the list's parent is not a GroupBase.
    /// </summary>
    public override GridElement AmbientParent
    {
      get
      {
        IStructuredList parentList = this.ContainingList;
        if( parentList == null )
          return null;

        GroupBase parentGroup = parentList.Parent as GroupBase;
        if( parentGroup == null )
          return null;

        return parentGroup.SideMargin;
      }
    }

    /// <summary>
    /// This property and the ones below are declared with new only to hide them from the property
    /// browser and from designer serialization. Each accessor passes straight through to base, so
    /// runtime behavior does not change.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new bool ReadOnly
    {
      get
      {
        return base.ReadOnly;
      }
      set
      {
        base.ReadOnly = value;
      }
    }

    [Category( "Appearance" ), ApplyToDesigner( true )]
    [Description( "Indicates if the row is indented." )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new bool Indented
    {
      get
      {
        return base.Indented;
      }
      set
      {
        base.Indented = value;
      }
    }

    [Category( "Appearance" ), ApplyToDesigner( true )]
    [Description( "Indicates if the Row's horizontal treeline will be displayed." )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new bool ShowTreeLine
    {
      get
      {
        return base.ShowTreeLine;
      }
      set
      {
        base.ShowTreeLine = value;
      }
    }

    [Category( "Appearance" ), ApplyToDesigner( true )]
    [Description( "Indicates how text displayed in the cell will be trimmed when it exceeds the edges of the layout rectangle." )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new StringTrimming Trimming
    {
      get
      {
        return base.Trimming;
      }
      set
      {
        base.Trimming = value;
      }
    }

    [Category( "Appearance" )]
    [Description( "The vertical alignment of the grid element's content." )]
    [Localizable( true )]
    [AmbientValue( VerticalAlignment.Inherit )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [ApplyToDesigner( true )]
    public new VerticalAlignment VerticalAlignment
    {
      get
      {
        return base.VerticalAlignment;
      }
      set
      {
        base.VerticalAlignment = value;
      }
    }

    [Category( "Appearance" )]
    [Description( "The horizontal alignment of the grid element's content." )]
    [Localizable( true )]
    [AmbientValue( HorizontalAlignment.Inherit )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [ApplyToDesigner( true )]
    public new HorizontalAlignment HorizontalAlignment
    {
      get
      {
        return base.HorizontalAlignment;
      }
      set
      {
        base.HorizontalAlignment = value;
      }
    }

    [Category( "Appearance" ), ApplyToDesigner( true )]
    [Description( "Indicates if the text of the grid element should be wrapped." )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new bool WordWrap
    {
      get
      {
        return base.WordWrap;
      }
      set
      {
        base.WordWrap = value;
      }
    }

    [Category( "Appearance" )]
    [Description( "The font of the grid element." )]
    [Localizable( true )]
    [AmbientValue( null )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [ApplyToDesigner( true )]
    public new Font Font
    {
      get
      {
        return base.Font;
      }
      set
      {
        base.Font = value;
      }
    }

    [Category( "Appearance" )]
    [Description( "Indicates if partial lines should be clipped." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [ApplyToDesigner( true )]
    public new bool ClipPartialLine
    {
      get
      {
        return base.ClipPartialLine;
      }
      set
      {
        base.ClipPartialLine = value;
      }
    }

    [Category( "Appearance" ), ApplyToDesigner( true )]
    [Description( "The foreground color of the grid element." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new Color ForeColor
    {
      get
      {
        return base.ForeColor;
      }
      set
      {
        base.ForeColor = value;
      }
    }

    /// <summary>
    /// Hidden like the appearance properties above. The default for CanBeCurrent is still false
    /// through DefaultCanBeCurrent.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "Indicates if the row can be selected." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new bool CanBeSelected
    {
      get
      {
        return base.CanBeSelected;
      }
      set
      {
        base.CanBeSelected = value;
      }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the row can be the current row." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new bool CanBeCurrent
    {
      get
      {
        return base.CanBeCurrent;
      }
      set
      {
        base.CanBeCurrent = value;
      }
    }

    /// <summary>
    /// int.MinValue resets the pinned height to 8. Any other value is stored as given; for example,
    /// 20 makes both default limits 20. The base call always receives the original argument,
    /// int.MinValue included, and runs after m_fixedHeight has been updated.
    /// </summary>
    protected override void SetHeightCore( int newHeight )
    {
      if( newHeight == int.MinValue )
      {
        m_fixedHeight = 8;
      }
      else
        m_fixedHeight = newHeight;

      base.SetHeightCore( newHeight );
    }

    /// <summary>
    /// Uses the row's own GridControl when the event args carry none, and paints nothing if neither
    /// is available.
    /// </summary>
    protected internal override void PaintBorders( GridPaintEventArgs e )
    {
      GridControl gridControl = e.GridControl;

      if( gridControl == null )
      {
        gridControl = this.GridControl;

        if( gridControl == null )
          return;
      }

      PaintManager paintManager = gridControl.PaintManager;

      Rectangle displayRect = e.DisplayRectangle;
      Borders borders = this.Borders;
      // xStart comes from the client rectangle, not the display rectangle. xEnd and yEnd are the
      // last pixels covered, counted inclusively. For example, a display rectangle with Top 10 and
      // height 8 has Bottom 18, so a bottom border of 1 gives yEnd = 18.
      int xStart = e.ClientRectangle.Left;
      int xEnd = displayRect.Right + ( borders.Right - 1 );
      int yStart = displayRect.Top - borders.Top;
      int yEnd = displayRect.Bottom + ( borders.Bottom - 1 );

      if( borders.Top > 0 )
        paintManager.DrawHorizontalGridLine( e.Graphics, xStart, yStart, xEnd - xStart + 1, e.ClientPosition.X + displayRect.X + xStart );

      if( borders.Bottom > 0 )
      {
        int index = 0;
        GroupBase parentGroup = this.ParentGroup;
        GroupMargin ancestorMarginCell = parentGroup.SideMargin;
        // This is the width of line still left to draw. For example, with BottomBorderWidth 200,
        // xStart 0 and displayRect.Left 20, it works out to 200 - (0 - 20) = 220.
        int remainingBottomborderWidth = e.BottomBorderWidth - ( xStart - displayRect.Left );

        // Leave a blank spacing where the a GroupMargin border is suppose to be.
        if( ( ancestorMarginCell != null ) && ( ancestorMarginCell.GetPaintableAssumingParentIsPaintable() ) &&
           ( !this.Indented ) && ( parentGroup.GetLastRow( RowState.Paintable, ref index ) != this ) )
        {
          // The gap is applied only when the side margin is paintable, the row is not indented,
          // and the row is not the group's last paintable row. A margin 16 pixels wide fills 15
          // pixels with the background color, then moves the line start right by 15 and shortens
          // it by 15. A margin 1 pixel wide or narrower skips nothing.
          int offset = ancestorMarginCell.Width - 1;
          if( offset > 0 )
          {
            // The brush is disposed by the using block once the fill has been drawn.
            using( SolidBrush backBrush = new SolidBrush( e.DisplayVisualStyle.BackColor ) )
            {
              e.Graphics.FillRectangle( backBrush, xStart, yEnd, offset, borders.Bottom );
            }

            xStart += offset;
            remainingBottomborderWidth -= offset;
          }
        }

        // When the margin gap takes up all of the remaining width, no bottom line is drawn at all.
        if( remainingBottomborderWidth > 0 )
          paintManager.DrawHorizontalGridLine( e.Graphics, xStart, yEnd, remainingBottomborderWidth, e.ClientPosition.X + displayRect.X + xStart );
      }

      // xStart may have moved right by the margin offset in the bottom-border step, and the left
      // line is drawn at that shifted position.
      if( borders.Left > 0 )
        paintManager.DrawVerticalGridLine( e.Graphics, xStart, yStart, yEnd - yStart + 1, e.ClientPosition.Y + displayRect.Y + yStart );

      if( borders.Right > 0 )
        paintManager.DrawVerticalGridLine( e.Graphics, xEnd, yStart, yEnd - yStart + 1, e.ClientPosition.Y + displayRect.Y + yStart );
    }

    /// <summary>
    /// Always reports 8 pixels, whatever the mode, graphics or printing flag, and without reading
    /// m_fixedHeight.
    /// </summary>
    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      return 8;
    }

    /// <summary>
    /// Visibility comes from the parent of the containing list. It returns true when there is no
    /// list or the list has no parent, so a detached spacer counts its parent as visible.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand,
        PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    internal override bool GetParentVisible()
    {
      IStructuredList parentList = this.ContainingList;
      if( parentList == null )
        return true;

      GridElement parent = parentList.Parent;
      if( parent == null )
        return true;

      return parent.Visible;
    }

    /// <summary>
    /// Unlike GetParentVisible, a detached spacer is not paintable here. The result is true only if
    /// the row passes its own check and the list's parent is also paintable.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand,
        PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    internal override bool GetPaintable()
    {
      if( !this.GetPaintableAssumingParentIsPaintable() )
        return false;

      IStructuredList parentList = this.ContainingList;
      if( parentList == null )
        return false;

      GridElement parent = parentList.Parent;
      if( parent == null )
        return false;

      return parent.GetPaintable();
    }

    /// <summary>
    /// Starting value of m_fixedHeight. SetHeightCore and GetFittedDisplayHeight use the same
    /// number 8 as a literal.
    /// </summary>
    private const int DefaultHeightValue = 8;
    /// <summary>
    /// The single height used as both the default minimum and the default maximum. It is replaced
    /// by SetHeightCore and copied by the template constructor.
    /// </summary>
    private int m_fixedHeight = DefaultHeightValue;
  }
}
