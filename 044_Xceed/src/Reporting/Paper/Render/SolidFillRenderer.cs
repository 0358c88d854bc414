/*
 * Renders a solid fill whose color may come from an expression. EvaluateExpressions evaluates
 * ColorExpression when its schedule matches the current time, using the fill's
 * ColorExpressionSchedule when the expression's own is Default. It stores the color in
 * PropertyTable. The Color getter prefers that stored value over the fill's own Color.
 */
using System.Drawing;

namespace Xceed.Reporting.Paper.Render
{
  internal class SolidFillRenderer : FillRenderer
  {
    public SolidFillRenderer( SolidFill solidFill )
      : base( solidFill )
    {
    }

    public override void EvaluateExpressions( ExpressionSchedule currentTime,
      Environment environment )
    {
      SolidFill solidFill = this.SolidFill;
      base.EvaluateExpressions( currentTime, environment );

      ExpressionSchedule expressionSchedule;
      ColorExpression colorExpression = solidFill.ColorExpression;
      if( colorExpression != null )
      {
        expressionSchedule = colorExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Default )
          expressionSchedule = solidFill.ColorExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          Color color = colorExpression.EvaluateColor( this, environment );
          this.Color = color;
        }
      }
    }

    [BindToElementExpression( "ColorExpression", "ColorExpressionSchedule" )]
    public Color Color
    {
      get
      {
        if( this.PropertyTable.Contains( SolidFillRenderer.ColorPropertyKey ) )
          return (Color)this.PropertyTable[ SolidFillRenderer.ColorPropertyKey ];

        return this.SolidFill.Color;
      }

      set
      {
        this.PropertyTable[ SolidFillRenderer.ColorPropertyKey ] = value;
      }
    }

    public SolidFill SolidFill
    {
      get
      {
        return (SolidFill)this.ElementInternal;
      }
    }

    /// <summary>
    /// Private object identity used as the PropertyTable key for the evaluated color.
    /// </summary>
    static private readonly object ColorPropertyKey = new object();
  }
}
