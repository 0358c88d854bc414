using System.Windows;
using System.Windows.Markup;

// Themes/Generic.xaml holds the default styles (by type, and by ThemeKey under a view).
[assembly: ThemeInfo( ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly )]

// The grid's XAML namespace (the sample page and ThemeExplorer name it).
[assembly: XmlnsDefinition( "http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid" )]
[assembly: XmlnsDefinition( "http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid.Views" )]
// Its prefix: StatRowTemplateBuilder writes and parses its StatRow templates with it.
[assembly: XmlnsPrefix( "http://schemas.xceed.com/wpf/xaml/datagrid", "dg" )]
