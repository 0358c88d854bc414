using System.Runtime.CompilerServices;

// The tests begin behind the licence check through internal members.
[assembly: InternalsVisibleTo( "Xceed.Grid.Tests" )]
