using System.Collections;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// A cell of a data row.
  /// </summary>
  public class DataCell : Cell
  {
    public DataCell()
    {
    }

    public DataCell( string fieldName )
    {
      this.Initialize( fieldName );
    }

    public new void Initialize( string fieldName )
    {
      base.Initialize( fieldName );
    }

    protected DataCell( DataCell template )
      : base( template )
    {
    }

    protected internal DataCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected internal override Cell CreateInstance()
    {
      return new DataCell( this );
    }

    /// <summary>
    /// The row the cell belongs to, as a data row.
    /// </summary>
    [Browsable( false )]
    public new DataRow ParentRow
    {
      get { return base.ParentRow as DataRow; }
    }
  }

  /// <summary>
  /// A cell whose value is set in code and kept by the cell (value rows).
  /// </summary>
  public class ValueCell : Cell
  {
    public ValueCell()
    {
    }

    public ValueCell( string fieldName )
    {
      this.Initialize( fieldName );
    }

    protected ValueCell( ValueCell template )
      : base( template )
    {
    }

    protected internal ValueCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected internal override Cell CreateInstance()
    {
      return new ValueCell( this );
    }
  }

  /// <summary>
  /// A cell of the insertion row: it shows its idle value until a value is typed in it.
  /// </summary>
  public class InsertionCell : Cell
  {
    public InsertionCell()
    {
    }

    public InsertionCell( string fieldName )
    {
      this.Initialize( fieldName );
    }

    public new void Initialize( string fieldName )
    {
      base.Initialize( fieldName );
    }

    protected InsertionCell( InsertionCell template )
      : base( template )
    {
    }

    protected internal InsertionCell( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected internal override Cell CreateInstance()
    {
      return new InsertionCell( this );
    }

    /// <summary>
    /// The text shown while the cell has no value.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "The value shown while the cell has no value." )]
    public object IdleValue
    {
      get
      {
        object value = this.GetPropertyValue( InsertionCell.IdleValuePropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? value : null;
      }
      set
      {
        this.SetPropertyValue( InsertionCell.IdleValuePropertyKey, value );
        this.Invalidate();
      }
    }

    protected internal override string GetDisplayTextCore()
    {
      CellRow row = this.ParentRow;

      if( ( ( row == null ) || !row.IsBeingEdited ) && !this.HasOwnValue )
      {
        object idle = this.IdleValue;
        return ( idle == null ) ? string.Empty : idle.ToString();
      }

      return base.GetDisplayTextCore();
    }

    internal void ClearValue()
    {
      this.SetValueSilently( null );
    }

    private static readonly object IdleValuePropertyKey = new object();
  }

  /// <summary>
  /// The line between the fixed columns and the scrolling ones; dragging it fixes or unfixes
  /// columns.
  /// </summary>
  public class FixedColumnSplitter : VisualGridElement
  {
    public FixedColumnSplitter()
    {
    }

    public FixedColumnSplitter( Color backColor, int width, bool visible )
    {
      this.BackColor = backColor;
      m_width = width;
      this.Visible = visible;
    }

    internal void SetParentGrid( DetailGrid grid )
    {
      m_parentGrid = grid;
    }

    public override DetailGrid ParentGrid
    {
      get { return m_parentGrid; }
    }

    public override GridElement AmbientParent
    {
      get { return m_parentGrid; }
    }

    public override void BringIntoView()
    {
    }

    /// <summary>
    /// Where the splitter stands: the number of paintable columns left of it (the fixed ones).
    /// Setting it fixes the first columns in display order and unfixes the others.
    /// </summary>
    [Category( "Layout" )]
    [Description( "The number of columns left of the splitter." )]
    public int Position
    {
      get
      {
        return ( m_parentGrid == null ) ? 0 : m_parentGrid.Columns.PaintableFixedColumnCount;
      }
      set
      {
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "The position cannot be negative." );

        if( m_parentGrid == null )
          return;

        ArrayList columns = m_parentGrid.Columns.GetPaintableColumnsInOrder();

        // Fixing moves a column among the fixed ones: the order is taken before any change.
        for( int i = 0; i < columns.Count; i++ )
          ( ( Column )columns[ i ] ).Fixed = ( i < value );
      }
    }

    [Category( "Layout" )]
    [Description( "The width of the splitter." )]
    public int Width
    {
      get { return m_width; }
      set
      {
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "The width cannot be negative." );

        m_width = value;

        if( m_parentGrid != null )
          m_parentGrid.UpdateRectangles();
      }
    }

    protected override Color DefaultBackColor
    {
      get { return SystemColors.ControlDark; }
    }

    /// <summary>
    /// The splitter shows only when the grid has fixed columns.
    /// </summary>
    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      return base.GetPaintableAssumingParentIsPaintable() && ( m_parentGrid != null ) && ( m_parentGrid.Columns.PaintableFixedColumnCount > 0 );
    }

    private DetailGrid m_parentGrid; // = null
    private int m_width = 4;
  }

  /// <summary>
  /// A column made for a field of the data source: its data type and title come from the field;
  /// it is linked while the source has the field.
  /// </summary>
  public class DataBoundColumn : Column
  {
    public DataBoundColumn( string fieldName )
    {
      this.Initialize( fieldName );
      this.SetDataType( typeof( object ) );
    }

    internal DataBoundColumn( string fieldName, Type dataType, string displayName, bool readOnly )
    {
      this.Initialize( fieldName );
      this.SetDataType( dataType );
      m_autoCreated = true;

      if( !string.IsNullOrEmpty( displayName ) && ( displayName != fieldName ) )
        this.Title = displayName;

      if( readOnly )
        this.ReadOnly = true;
    }

    protected DataBoundColumn( DataBoundColumn template )
      : base( template )
    {
      m_autoCreated = template.m_autoCreated;
    }

    protected internal override Column CreateInstance()
    {
      return new DataBoundColumn( this );
    }

    /// <summary>
    /// True while the data source has the column's field.
    /// </summary>
    [Browsable( false )]
    public bool Linked
    {
      get { return this.DataIndex >= 0; }
    }

    internal bool AutoCreated
    {
      get { return m_autoCreated; }
    }

    private bool m_autoCreated; // = false
  }
}
