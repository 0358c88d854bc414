/*
 * Renders a Fill element by painting its area with a brush and by handing that brush to exporters.
 * The brush is taken from a renderer-level override when one is stored in the property table,
 * otherwise from the Fill element. EvaluateExpressions stores such an override when the element's
 * brush expression is due at the current schedule. GetMinMax lets the fill take no minimum space
 * and grow without limit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Reporting.Paper.Render
{
  internal class FillRenderer : ElementRenderer
  {
    #region Constructors

    public FillRenderer( Fill fill )
      : base( fill )
    {
    }

    #endregion

    #region Public Methods 

    public override void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context )
    {
      base.GetMinMax( minmax, constraints, parentList, context );

      // Adding 0.0 leaves the base minimum and default sizes unchanged, while adding positive
      // infinity makes any finite base maximum infinite, so the fill can stretch to whatever space
      // it is given.
      minmax.MinSize.Width += 0.0;
      minmax.MinSize.Height += 0.0;
      minmax.DefaultSize.Width += 0.0;
      minmax.DefaultSize.Height += 0.0;
      minmax.MaxSize.Width += Double.PositiveInfinity;
      minmax.MaxSize.Height += Double.PositiveInfinity;
    }

    public override bool Render( Environment environment )
    {
      base.Render( environment );

      // Gain access to necessary objects
      Graphics graphics = environment.Graphics;
      // The graphics object is shared through the environment, so its state is saved before the
      // compositing settings change and restored after the fill, leaving later renderers
      // unaffected.
      GraphicsState state = graphics.Save();

      // Set compositing quality (restored with the graphics state below)
      graphics.CompositingMode = CompositingMode.SourceOver;
      graphics.CompositingQuality = CompositingQuality.HighQuality;

      // fill area with brush
      graphics.FillRectangle( this.Brush, ( Rectangle ) this.Results.Bounds );

      graphics.Restore( state );

      // Indicate that no elements were rendered
      return ( false );
    }

    public override bool Export( Exporter exporter, Environment environment )
    {
      // Render renderer to specified exporter
      bool result = base.Export( exporter, environment );

      // The brush is resolved through the Brush property, so the exporter receives the expression
      // override when present and the element's brush otherwise.
      exporter.Brush = this.Brush;

      exporter.ExportFill();

      return ( result );
    }

    public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
    {
      ExpressionSchedule schedule;
      Fill element = this.Fill;

      base.EvaluateExpressions( currentTime, environment );

      // Evaluate expressions, set properties of renderer
      BrushExpression brushExpression = element.BrushExpression;
      if( brushExpression != null )
      {
        // The expression's own schedule wins; only when it is Unknown does the element's
        // BrushExpressionSchedule apply. For example, with the expression Unknown and the element
        // set to schedule S, the brush is evaluated only on the call whose currentTime is S, and
        // every other call leaves the brush unchanged.
        schedule = brushExpression.EvaluationSchedule;
        if( schedule == ExpressionSchedule.Unknown )
          schedule = element.BrushExpressionSchedule;

        if( schedule == currentTime )
        {
          Brush brush = brushExpression.EvaluateBrush( this, environment );
          this.Brush = brush;
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// The getter tests Contains rather than null, so once a value has been stored, even null, the
    /// element's own brush is no longer used.
    /// </summary>
    [BindToElementExpression( "BrushExpression", "BrushExpressionSchedule" )]
    public Brush Brush
    {
      // Property: Brush
      get
      {
        // Element property override specified?  return value, else, return default
        if( this.PropertyTable.Contains( FillRenderer.BrushPropertyKey ) )
          return ( (Brush) this.PropertyTable[ FillRenderer.BrushPropertyKey ] );

        return ( this.Fill.Brush );
      }

      set
      {
        // Element property overriden by renderer
        this.PropertyTable[ FillRenderer.BrushPropertyKey ] = value;
      }
    }

    public Fill Fill
    {
      // Property: Fill
      get
      {
        return ( (Fill) this.ElementInternal );
      }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Object identity serves as the key; one static instance is shared by all FillRenderer
    /// instances.
    /// </summary>
    private static readonly object BrushPropertyKey = new object();

    #endregion
  }
}
