using System.Runtime.CompilerServices;
using System.Windows.Markup;

// ItemsPresenter parses its default panel template from this namespace.
[assembly: XmlnsDefinition( "http://schemas.components.example/wpf/xaml/listbox", "Xceed.Wpf.ListBox" )]
// The tests run the parts that take no WPF type under Mono.
[assembly: InternalsVisibleTo( "Xceed.Wpf.ListBox.Tests" )]
