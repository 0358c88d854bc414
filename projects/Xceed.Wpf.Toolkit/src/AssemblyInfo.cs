using System.Runtime.CompilerServices;
using System.Windows;

[assembly: ThemeInfo( ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly )]
// The tests run the parts that take no WPF type (chart model, ranges, helpers, licence) under Mono.
[assembly: InternalsVisibleTo( "Xceed.Wpf.Toolkit.Tests" )]
