using System.Runtime.CompilerServices;

// The tests start behind the licence check through internal access.
[assembly: InternalsVisibleTo( "Xceed.Zip.Tests" )]
