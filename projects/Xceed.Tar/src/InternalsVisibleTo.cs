[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Tar.Tests" )]
