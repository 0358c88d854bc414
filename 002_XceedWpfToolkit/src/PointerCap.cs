/*
 * A templated control with no properties of its own; it only redirects its default style key to
 * PointerCap and checks the licence.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class PointerCap:Control
  {
    static PointerCap()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(PointerCap), new FrameworkPropertyMetadata(typeof(PointerCap)));
    }


    public PointerCap()
      :base()
    {
        Licenser.VerifyLicense();
    }
  }
}
