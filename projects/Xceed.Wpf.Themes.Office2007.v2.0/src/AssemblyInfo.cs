using System.Runtime.CompilerServices;

// The tests call the licence class under Mono, where no WPF type loads.
[assembly: InternalsVisibleTo( "Xceed.Wpf.Themes.Tests" )]
