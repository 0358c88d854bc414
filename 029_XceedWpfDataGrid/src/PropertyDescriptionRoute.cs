/*
 * Builds immutable singly linked chains of property descriptions, with the nearest description in
 * Current and the ancestors reached through Parent. The Combine overloads splice a descendant
 * chain onto an ancestor chain by recreating each descendant node over it, so neither input chain
 * is changed.
 */
namespace Xceed.Wpf.DataGrid
{
  internal sealed class PropertyDescriptionRoute
  {
    internal PropertyDescriptionRoute( PropertyDescription description )
      : this( description, null )
    {
    }

    private PropertyDescriptionRoute( PropertyDescription description, PropertyDescriptionRoute parent )
    {
      // Every node must carry a description, while a null parent is allowed and marks the root of
      // the chain.
      if( description == null )
        throw new System.ArgumentNullException( "description" );

      this.Current = description;
      this.Parent = parent;
    }

    internal PropertyDescription Current
    {
      get;
    }

    internal PropertyDescriptionRoute Parent
    {
      get;
    }

    internal static PropertyDescriptionRoute Combine( PropertyDescription description, PropertyDescriptionRoute ancestors )
    {
      return new PropertyDescriptionRoute( description, ancestors );
    }

    internal static PropertyDescriptionRoute Combine( PropertyDescriptionRoute descendants, PropertyDescription description )
    {
      if( description == null )
        return descendants;

      return PropertyDescriptionRoute.Combine( descendants, new PropertyDescriptionRoute( description ) );
    }

    internal static PropertyDescriptionRoute Combine( PropertyDescriptionRoute descendants, PropertyDescriptionRoute ancestors )
    {
      if( ancestors == null )
        return descendants;

      if( descendants == null )
        return ancestors;

      // Recurses down the descendant chain and rebuilds it from its far end: for A→B over
      // ancestors C, B is recreated over C first, then A over that, giving A→B→C.
      return PropertyDescriptionRoute.Combine( descendants.Current, PropertyDescriptionRoute.Combine( descendants.Parent, ancestors ) );
    }
  }
}
