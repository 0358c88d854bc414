/*
 * Exposes two routed commands, SendMessage and ScrollToBottom, as static instances that controls
 * raise and that handlers receive through command bindings.
 */
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Provides commands for operating the chat control.
  /// </summary>
  public static class ChatControlCommands
  {
    /// <summary>
    /// Created once when the type loads, and bindings match this instance rather than its name.
    /// </summary>
    private static RoutedCommand m_sendMessageCommand = new RoutedCommand( "SendMessage", typeof( ChatControlCommands ) );
    public static RoutedCommand SendMessage
    {
      get
      {
        return m_sendMessageCommand;
      }
    }

    private static RoutedCommand m_scrollToBottomCommand = new RoutedCommand( "ScrollToBottom", typeof( ChatControlCommands ) );
    public static RoutedCommand ScrollToBottom
    {
      get
      {
        return m_scrollToBottomCommand;
      }
    }
  }
}
