[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "SnippetExplorer.Tests" )]
