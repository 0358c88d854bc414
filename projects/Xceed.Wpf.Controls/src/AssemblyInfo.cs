using System.Windows;

// Generic.xaml holds the default styles of this assembly's controls.
[assembly: ThemeInfo( ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly )]
