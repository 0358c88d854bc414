/*
 * A named ObservableCollection of SampleData, usable as a XAML-declared list.
 */
using System.Collections.ObjectModel;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public class SampleDataObservableCollection : ObservableCollection<SampleData>
  {
  }
}
