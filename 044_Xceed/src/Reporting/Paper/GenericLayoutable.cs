/*
 * Provides an ILayoutable whose size limits come from its public SizeLimits field, which it adds
 * to the parent's limits. When the caller gives no Area or AreaResults, new ones are created.
 */
namespace Xceed.Reporting.Paper
{
  internal class GenericLayoutable : ILayoutable
  {
    public SizeLimits SizeLimits;
    protected Area AreaInternal;
    protected AreaResults ResultsInternal;

    public GenericLayoutable()
    {
      this.Initialize( null , null );
    }

    public GenericLayoutable( Area area , AreaResults areaResults )
    {
      this.Initialize( area , areaResults );
    }

    public GenericLayoutable( AreaResults areaResults )
    {
      this.Initialize( null , areaResults );
    }

    /// <summary>
    /// Each instance gets its own new SizeLimits; callers fill that public field to control what
    /// GetMinMax adds to the parent.
    /// </summary>
    private void Initialize( Area area , AreaResults areaResults )
    {
      if( area == null )
        area = new Area();
      if( areaResults == null )
        areaResults = new AreaResults();
      this.AreaInternal = area;
      this.ResultsInternal = areaResults;
      this.SizeLimits = new SizeLimits();
    }

    #region ILayoutable Members
    
    /// <summary>
    /// Adds this layoutable's size limits to the given size limits.
    /// </summary>
    /// <param name="minmax">Size Limits of parent.</param>
    /// <param name="constraints">Constraints of parent.</param>
    public virtual void GetMinMax( MinMax minmax , MinMax constraints , LayoutableCollection parentList , object context )
    {
      // Should contribute to parent size limits.
      minmax.Add( this.SizeLimits );
    }

    public virtual Area Area
    {
      get
      {
        return this.AreaInternal;
      }
    }

    public virtual AreaResults Results
    {
      get
      {
        return this.ResultsInternal;
      }
    }
    #endregion
  }
}
