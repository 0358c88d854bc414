[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.DockingWindows.Tests" )]
