/*
 * Base for expressions that yield a System.Drawing.StringTrimming; the public
 * EvaluateStringTrimming, marked with ExpressionEvaluationMethod, only forwards the renderer and
 * environment to the subclass's EvaluateStringTrimmingCore.
 */
using System;

namespace Xceed.Reporting.Paper
{
  internal abstract class StringTrimmingExpression : TypedExpression
  {
    #region Evaluation

    #region StringTrimming

    protected abstract System.Drawing.StringTrimming EvaluateStringTrimmingCore( Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment );

    [Xceed.Reporting.Paper.ExpressionEvaluationMethod()]
    public System.Drawing.StringTrimming EvaluateStringTrimming( Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      return this.EvaluateStringTrimmingCore( elementRenderer, environment );
    }

    #endregion StringTrimming

    #endregion Evaluation
  }
}
