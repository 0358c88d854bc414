/*
 * Adapts a GroupArea and its GroupAreaResults into an ILayoutable, creating fresh instances for
 * whichever of the two the caller does not supply.
 */
namespace Xceed.Reporting.Paper
{
  internal class GenericGroupLayoutable : ILayoutable
  {
    public GroupArea GroupArea;
    public GroupAreaResults GroupAreaResults;

    public GenericGroupLayoutable()
    {
      this.Initialize( null , null );
    }

    public GenericGroupLayoutable( GroupArea groupArea , GroupAreaResults groupAreaResults )
    {
      this.Initialize( groupArea , groupAreaResults );
    }

    public GenericGroupLayoutable( GroupAreaResults groupAreaResults )
    {
      this.Initialize( null , groupAreaResults );
    }

    /// <summary>
    /// Null arguments are replaced with new instances, so both fields are set once construction
    /// finishes.
    /// </summary>
    private void Initialize( GroupArea groupArea , GroupAreaResults groupAreaResults )
    {
      if( groupArea == null )
        groupArea = new GroupArea();
      if( groupAreaResults == null )
        groupAreaResults = new GroupAreaResults();
      this.GroupArea = groupArea;
      this.GroupAreaResults = groupAreaResults;
    }

    #region ILayoutable Members
    
    /// <summary>
    /// Leaves minmax unchanged, so this class adds no size limits to its parent; a derived class
    /// can override this to contribute some.
    /// </summary>
    public virtual void GetMinMax( MinMax minmax , MinMax constraints , LayoutableCollection parentList , object context )
    {
    }

    public virtual Area Area
    {
      get
      {
        return this.GroupArea;
      }
    }

    public virtual AreaResults Results
    {
      get
      {
        return this.GroupAreaResults;
      }
    }

    #endregion
  }
}
