using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Xceed.Compression.Tests" )]
