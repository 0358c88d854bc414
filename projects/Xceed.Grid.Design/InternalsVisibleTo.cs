using System.Runtime.CompilerServices;

// The designer tests reach the designers, editors and converters (all internal) directly.
[assembly: InternalsVisibleTo( "Xceed.Grid.Design.Tests" )]
