namespace Xceed.Reporting.Paper
{
  using Xceed.Utils;
  
  internal class GroupAreaResultsNonCopying : GroupAreaResults
  {
    public GroupAreaResultsNonCopying() : base(null)
    {
    }

    // When used as a return area, we want access to the client's list, not a copy of something made here in this area.
    public override System.Collections.IList			Layoutables
    {
      get
      {
        return m_layoutables;
      }
      set
      {
        m_layoutables = value;
      }
    }
  }

} // end namespace Xceed.Reporting.Paper
