[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Xceed.Grid.Reporting.Tests")]
