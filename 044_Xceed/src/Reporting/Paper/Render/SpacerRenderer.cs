/*
 * Reports a spacer's size limits for layout, either its own fixed limits or, when it demands
 * maximum size, as much space as the constraints allow; rendering is left to the base class.
 */
namespace Xceed.Reporting.Paper.Render
{
  internal class SpacerRenderer : ElementRenderer
  {
    public SpacerRenderer( Spacer spacer )
      : base( spacer )
    {
    }

    public override void GetMinMax( MinMax sizeLimits, MinMax constraints,
      LayoutableCollection parentList, object context )
    {
      Spacer spacer = this.Spacer;
      // The layout context must be the Environment.
      Environment environment = (Environment)context;

      base.GetMinMax( sizeLimits, constraints, parentList, context );

      if( !spacer.DemandMaximumSize )
      {
        sizeLimits.Add( spacer.SizeLimits );
      }
      else
      {
        // On an infinite page nothing is added beyond the base limits. Otherwise the minimum grows
        // by the constraint's maximum and adding positive infinity makes the maximum unbounded.
        if( !environment.IsCurrentPageInfinite() )
        {
          sizeLimits.MinSize.Width += constraints.MaxSize.Width;
          sizeLimits.MinSize.Height += constraints.MaxSize.Height;

          sizeLimits.MaxSize.Width += double.PositiveInfinity;
          sizeLimits.MaxSize.Height += double.PositiveInfinity;
        }
      }
    }

    public override bool Render( Environment environment )
    {
      return base.Render( environment );
    }

    public Spacer Spacer
    {
      get
      {
        return (Spacer)this.ElementInternal;
      }
    }
  }
}
