/*
 * A message item for system messages with its own default style, and with the sender name shown by
 * default, unlike the base item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class ChatSystemMessageItem : ChatMessageItem
  {
    static ChatSystemMessageItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatSystemMessageItem ), new FrameworkPropertyMetadata( typeof( ChatSystemMessageItem ) ) );
      IsSenderNameVisibleProperty.OverrideMetadata( typeof( ChatSystemMessageItem ), new UIPropertyMetadata( true ) );
    }
  }
}
