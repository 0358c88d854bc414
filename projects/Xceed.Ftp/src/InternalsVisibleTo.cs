// The test project reaches the licence list and the engine through internal access.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Ftp.Tests" )]
