using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Xceed.Workbooks.NET.Tests" )]
