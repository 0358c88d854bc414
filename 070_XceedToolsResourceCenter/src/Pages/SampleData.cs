/*
 * Holds one sample's display name and folder path as dependency properties, so list bindings pick
 * up changes to either value.
 */
using System.Windows;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public class SampleData : DependencyObject
  {
    public string Name
    {
      get
      {
        return (string)GetValue( NameProperty );
      }
      set
      {
        SetValue( NameProperty, value );
      }
    }

    public string Path
    {
      get
      {
        return (string)GetValue( PathProperty );
      }
      set
      {
        SetValue( PathProperty, value );
      }
    }

    /// <summary>
    /// Both properties default to an empty string, not null, so a sample whose Path was never set
    /// fails the IsNullOrEmpty test in Samples.openSampleClick.
    /// </summary>
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register( "Name", typeof( string ),
                                                            typeof( SampleData ), new UIPropertyMetadata( string.Empty ) );
    public static readonly DependencyProperty PathProperty = DependencyProperty.Register( "Path", typeof( string ),
                                                            typeof( SampleData ), new UIPropertyMetadata( string.Empty ) );
  }
}
