using System.Windows;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>The bubble of an assistant's message: left-aligned, as the base item.</summary>
  public class ChatAssistantMessageItem : ChatMessageItem
  {
    static ChatAssistantMessageItem()
    {
      // Without this override the item would take the ChatMessageItem style. With it, WPF looks
      // for a style keyed by this type in the theme dictionaries.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatAssistantMessageItem ), new FrameworkPropertyMetadata( typeof( ChatAssistantMessageItem ) ) );
    }
  }
}

namespace Xceed.Wpf.Toolkit.Themes
{
  /// <summary>Keys of the chat bubble brushes in Themes/Generic.xaml.</summary>
  public static class ResourceKeys
  {
    /// <summary>
    /// Each key is the owner type plus its id string. A resource in XAML matches only if both are
    /// the same.
    /// </summary>
    public static readonly ComponentResourceKey ChatUserBubbleBackgroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatUserBubbleBackgroundKey" );
    public static readonly ComponentResourceKey ChatUserBubbleForegroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatUserBubbleForegroundKey" );
    public static readonly ComponentResourceKey ChatAssistantBubbleBackgroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatAssistantBubbleBackgroundKey" );
    public static readonly ComponentResourceKey ChatAssistantBubbleForegroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatAssistantBubbleForegroundKey" );
    public static readonly ComponentResourceKey ChatSystemBubbleBackgroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatSystemBubbleBackgroundKey" );
    public static readonly ComponentResourceKey ChatSystemBubbleForegroundKey = new ComponentResourceKey( typeof( ResourceKeys ), "ChatSystemBubbleForegroundKey" );
  }
}
