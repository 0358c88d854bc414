/*
 * A message item for user messages with its own default style, where IsRightAligned defaults to
 * true instead of the base item's false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class ChatUserMessageItem : ChatMessageItem
  {
    static ChatUserMessageItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatUserMessageItem ), new FrameworkPropertyMetadata( typeof( ChatUserMessageItem ) ) );
      IsRightAlignedProperty.OverrideMetadata( typeof( ChatUserMessageItem ), new UIPropertyMetadata( true ) );
    }
  }
}
