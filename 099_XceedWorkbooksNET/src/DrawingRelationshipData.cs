/*
 * Relationship record for drawings, adding nothing to the base class.
 */
namespace Xceed.Workbooks.NET
{
  class DrawingRelationshipData : RelationshipData
  {
    internal DrawingRelationshipData( int id )
      : base( id )
    {
    }
  }
}
