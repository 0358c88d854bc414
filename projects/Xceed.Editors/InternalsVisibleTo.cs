using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Xceed.Editors.Tests" )]
