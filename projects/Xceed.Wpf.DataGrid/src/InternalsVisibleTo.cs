[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Wpf.DataGrid.Tests" )]
