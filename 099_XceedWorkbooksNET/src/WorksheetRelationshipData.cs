namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Relationship record for worksheets, adding nothing to the base class.
  /// </summary>
  class WorksheetRelationshipData : RelationshipData
  {
    internal WorksheetRelationshipData( int id )
      : base( id )
    {
    }
  }
}
