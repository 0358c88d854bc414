/*
 * Computes the width for each of elementCount header or footer elements placed side by side within
 * the page margins. Each element gets an equal share after an 8-unit gap between neighbours.
 */
#region USING DIRECTIVES
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;
#endregion USING DIRECTIVES

namespace Xceed.Grid.Reporting
{
  internal class HeaderFooterElementWidthExpression : DoubleExpression
  {
    public HeaderFooterElementWidthExpression( int elementCount )
    {
      m_elementCount = elementCount;
    }

    public override ExpressionSchedule EvaluationSchedule
    {
      get
      {
        return ExpressionSchedule.OnSetup;
      }
    }

    protected override double EvaluateDoubleCore( ElementRenderer elementRenderer, Environment environment )
    {
        if (!environment.IsCurrentPageInfinite())
        {
            // Example: with a margin width of 800 and 3 elements, this gives (800 - 16) / 3 - 1,
            // which is about 260.33.
            return (environment.MarginBounds.Width - ((8f) * (m_elementCount - 1))) / m_elementCount - 1f;
        }
        else
        {
            // Pages of infinite size have no fixed width, so the width is left as NaN.
            return double.NaN;
        }
    }

    int m_elementCount;
  }
}
