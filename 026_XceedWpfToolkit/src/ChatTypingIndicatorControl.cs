/*
 * A content control with its own type-keyed default style and no added properties, so what it
 * shows comes from its Content and template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class ChatTypingIndicatorControl : ContentControl
  {
    #region Constructors

    static ChatTypingIndicatorControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatTypingIndicatorControl ), new FrameworkPropertyMetadata( typeof( ChatTypingIndicatorControl ) ) );
    }

    public ChatTypingIndicatorControl()
    {
      Licenser.VerifyLicense();
    }

    #endregion
  }
}
