/*
 * Represents a property path as an immutable chain of segments, with the nearest segment in
 * Current and the ancestors in Parent, and value equality across the whole chain. Combining works
 * like PropertyDescriptionRoute, except that a segment placed directly over an ancestor of type
 * Other is merged with it into one Other segment. That merged segment holds the text
 * PropertyRouteParser produces for the two-node route.
 */
namespace Xceed.Wpf.DataGrid
{
  internal sealed class PropertyRoute
  {
    internal PropertyRoute( PropertyRouteSegment segment )
      : this( segment, null )
    {
    }

    private PropertyRoute( PropertyRouteSegment segment, PropertyRoute parent )
    {
      this.Current = segment;
      this.Parent = parent;
    }

    internal PropertyRouteSegment Current { get; }
    internal PropertyRoute Parent { get; }

    public static bool operator ==( PropertyRoute x, PropertyRoute y )
    {
      if( (object)x == y )
        return true;

      if( (object)x == null || (object)y == null )
        return false;

      // Compares segments node by node; the recursive == on Parent ends when both chains reach
      // null together or when one chain ends first.
      return PropertyRouteSegment.Equals( x.Current, y.Current ) && x.Parent == y.Parent;
    }

    public static bool operator !=( PropertyRoute x, PropertyRoute y )
    {
      return ( !( x == y ) );
    }

    public override int GetHashCode()
    {
      // Only the first segment is hashed; routes that are equal under == always share it, so this
      // stays consistent with Equals.
      return ( this.Current.GetHashCode() );
    }

    public override bool Equals( object obj )
    {
      PropertyRoute inst = obj as PropertyRoute;

      if( (object)inst == null )
        return false;

      return ( inst == this );
    }

    internal static PropertyRoute Combine( PropertyRouteSegment segment, PropertyRoute ancestors )
    {
      if( ancestors == null )
        return ( new PropertyRoute( segment ) );

      // A non-Other ancestor is kept as its own node, and only an Other ancestor absorbs the new
      // segment.
      if( ancestors.Current.Type != PropertyRouteSegmentType.Other )
        return ( new PropertyRoute( segment, ancestors ) );

      string route = PropertyRouteParser.Parse( new PropertyRoute( segment, new PropertyRoute( ancestors.Current ) ) );
      return ( new PropertyRoute( new PropertyRouteSegment( PropertyRouteSegmentType.Other, route ), ancestors.Parent ) );
    }

    internal static PropertyRoute Combine( PropertyRoute descendants, PropertyRouteSegment segment )
    {
      return PropertyRoute.Combine( descendants, new PropertyRoute( segment ) );
    }

    internal static PropertyRoute Combine( PropertyRoute descendants, PropertyRoute ancestors )
    {
      if( ancestors == null )
        return descendants;

      if( descendants == null )
        return ancestors;

      return PropertyRoute.Combine( descendants.Current, PropertyRoute.Combine( descendants.Parent, ancestors ) );
    }

    internal static PropertyRoute Normalize( PropertyRoute route )
    {
      // Converts the route to text and parses that text back into a route.
      return ( PropertyRouteParser.Parse( PropertyRouteParser.Parse( route ) ) );
    }
  }
}
