using System.Windows;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Routed event data carrying one message; setting Cancel lets a handler ask that processing of
  /// the message stop.
  /// </summary>
  public class ChatMessageEventArgs : RoutedEventArgs
  {
    /// <summary>
    /// Gets the message associated with the event.
    /// </summary>
    public ChatMessage Message 
    { 
      get; 
      private set; 
    }

    /// <summary>
    /// Gets or sets a value indicating whether the message processing should be cancelled.
    /// </summary>
    public bool Cancel 
    { 
      // Starts false; it only has an effect where the code raising the event reads it back after
      // the handlers run.
      get; 
      set; 
    }

    public ChatMessageEventArgs( RoutedEvent routedEvent, object source, ChatMessage message ) : base( routedEvent, source )
    {
      Message = message;
    }
  }
}
