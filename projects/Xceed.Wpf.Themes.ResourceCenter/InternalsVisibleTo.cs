[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Wpf.Themes.ResourceCenter.Tests" )]
