using System.Runtime.CompilerServices;

// The tests begin behind the licence check through internal members (grid.md §9).
[assembly: InternalsVisibleTo( "Xceed.Grid.Tests" )]
