/*
 * A row selector that reports hot tracking as neither ambient nor on by default, and gives each
 * row its own copy built from a template instance.
 */
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using Xceed.Grid;

namespace Xceed.Grid
{
  public class SpacerRowSelector : RowSelector
  {
    public SpacerRowSelector()
      : base()
    {
    }

    /// <summary>
    /// Goes through the protected template constructor, so the per-row copy is still a
    /// SpacerRowSelector and keeps its hot-tracking overrides.
    /// </summary>
    protected internal override RowSelector CreateInstance( Row parentRow )
    {
      return new SpacerRowSelector( this, parentRow );
    }

    protected SpacerRowSelector( SpacerRowSelector template, Row parentRow )
      : base( template, parentRow )
    {
    }

    public override bool IsHotTrackingAmbient
    {
      get
      {
        return false;
      }
    }

    protected override bool DefaultHotTracking
    {
      get
      {
        return false;
      }
    }
  }
}
