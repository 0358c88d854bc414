/*
 * Defines one step of a property route as an immutable pair of segment type and name, compared and
 * hashed by both values, with a shared Self instance named ".".
 */
using System;

namespace Xceed.Wpf.DataGrid
{
  internal readonly struct PropertyRouteSegment : IEquatable<PropertyRouteSegment>
  {
    internal static readonly PropertyRouteSegment Self = new PropertyRouteSegment( PropertyRouteSegmentType.Self, "." );

    internal PropertyRouteSegment( PropertyRouteSegmentType type, string name )
    {
      // Rejecting null keeps Name usable by the equality and hash members below.
      if( name == null )
        throw new System.ArgumentNullException( "name" );

      this.Type = type;
      this.Name = name;
    }

    internal PropertyRouteSegmentType Type { get; }
    internal string Name { get; }

    public static bool Equals( PropertyRouteSegment x, PropertyRouteSegment y )
    {
      return x.Equals( y );
    }

    public override int GetHashCode()
    {
      // The XOR of both hashes matches Equals, which requires both fields to match.
      return ( this.Name.GetHashCode() ^ this.Type.GetHashCode() );
    }

    public override bool Equals( object obj )
    {
      if( obj is PropertyRouteSegment )
      {
        PropertyRouteSegment other = (PropertyRouteSegment)obj;
        return this.Equals( other );
      }

      return false;
    }

    public bool Equals( PropertyRouteSegment obj )
    {
      return ( ( obj.Name == this.Name ) && ( obj.Type == this.Type ) );
    }
  }
}
