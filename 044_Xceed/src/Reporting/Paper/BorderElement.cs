/*
 * Keeps a border element's orientation plus, for each orientation, an optional boolean expression
 * and the schedule on which it applies. Vertical and Horizontal share one field, VerticalInternal,
 * so setting either one sets the other to its opposite. The constructor takes the orientation, and
 * Initialize then clears both expressions to null and sets both schedules to EveryPage.
 */
using System.ComponentModel;

namespace Xceed.Reporting.Paper
{
  internal abstract class BorderElement : Element
  {
    /// <summary>
    /// This is the only orientation state; Horizontal reads and writes its negation instead of
    /// having a field of its own.
    /// </summary>
    protected bool VerticalInternal;
    protected BooleanExpression VerticalExpressionInternal;
    protected ExpressionSchedule VerticalExpressionScheduleInternal;
    protected BooleanExpression HorizontalExpressionInternal;
    protected ExpressionSchedule HorizontalExpressionScheduleInternal;

    public BorderElement( bool vertical )
    {
      this.Initialize( vertical );
    }

    private void Initialize( bool vertical )
    {
      this.VerticalInternal = vertical;
      this.HorizontalExpressionInternal = null;
      this.HorizontalExpressionScheduleInternal = ExpressionSchedule.EveryPage;
      this.VerticalExpressionInternal = null;
      this.VerticalExpressionScheduleInternal = ExpressionSchedule.EveryPage;
    }

    /// <summary>
    /// DefaultValue only informs designers and serializers and sets nothing; at construction
    /// Vertical takes the constructor argument through Initialize.
    /// </summary>
    [System.ComponentModel.DefaultValue( false )]
    public bool Vertical
    {
      get
      {
        return this.VerticalInternal;
      }
      set
      {
        this.VerticalInternal = value;
      }
    }

    [System.ComponentModel.DefaultValue( null )]
    public BooleanExpression VerticalExpression
    {
      get
      {
        return this.VerticalExpressionInternal;
      }
      set
      {
        this.VerticalExpressionInternal = value;
      }
    }

    /// <summary>
    /// EditorBrowsable hides this from editor member lists, but it stays public and settable.
    /// </summary>
    [System.ComponentModel.DefaultValue( ExpressionSchedule.EveryPage )]
    [System.ComponentModel.EditorBrowsable( EditorBrowsableState.Never )]
    public ExpressionSchedule VerticalExpressionSchedule
    {
      get
      {
        return this.VerticalExpressionScheduleInternal;
      }
      set
      {
        this.VerticalExpressionScheduleInternal = value;
      }
    }

    /// <summary>
    /// Setting Horizontal to true stores false in VerticalInternal, so Vertical then reads false.
    /// </summary>
    [System.ComponentModel.DefaultValue( true )]
    public bool Horizontal
    {
      get
      {
        return !this.VerticalInternal;
      }
      set
      {
        this.VerticalInternal = !value;
      }
    }

    [System.ComponentModel.DefaultValue( null )]
    public BooleanExpression HorizontalExpression
    {
      get
      {
        return this.HorizontalExpressionInternal;
      }
      set
      {
        this.HorizontalExpressionInternal = value;
      }
    }

    [System.ComponentModel.DefaultValue( ExpressionSchedule.EveryPage )]
    [System.ComponentModel.EditorBrowsable( EditorBrowsableState.Never )]
    public ExpressionSchedule HorizontalExpressionSchedule
    {
      get
      {
        return this.HorizontalExpressionScheduleInternal;
      }
      set
      {
        this.HorizontalExpressionScheduleInternal = value;
      }
    }
  } // class BorderElement
}
