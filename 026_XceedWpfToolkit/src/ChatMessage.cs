using System;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Represents a single chat message.
  /// </summary>
  public class ChatMessage : INotifyPropertyChanged
  {
    /// <summary>
    /// Setters are internal, so code outside the assembly can read message state but cannot change
    /// it after creation.
    /// </summary>
    private object m_content;
    private DateTime m_timestamp;
    private ChatMessageRole m_role;
    private ChatMessageStatus m_status;
    private object m_avatar;

    /// <summary>
    /// Gets the content of the message.
    /// </summary>
    public object Content
    {
      get
      {
        return m_content;
      }
      internal set
      {
        // Reference comparison for object content, so assigning an equal but distinct instance
        // still raises PropertyChanged.
        if( m_content != value )
        {
          m_content = value;
          OnPropertyChanged( nameof( Content ) );
        }
      }
    }

    /// <summary>
    /// Gets the timestamp of when the message was created.
    /// </summary>
    public DateTime Timestamp
    {
      get
      {
        return m_timestamp;
      }
      internal set
      {
        if( m_timestamp != value )
        {
          m_timestamp = value;
          OnPropertyChanged( nameof( Timestamp ) );
        }
      }
    }

    /// <summary>
    /// Gets the role for the message creator (user, assistant, system).
    /// </summary>
    public ChatMessageRole Role
    {
      get
      {
        return m_role;
      }
      internal set
      {
        if( m_role != value )
        {
          m_role = value;
          OnPropertyChanged( nameof( Role ) );
        }
      }
    }

    /// <summary>
    /// Gets the status of the message.
    /// </summary>
    public ChatMessageStatus Status
    {
      get
      {
        return m_status;
      }
      internal set
      {
        if( m_status != value )
        {
          m_status = value;
          OnPropertyChanged( nameof( Status ) );
        }
      }
    }

    /// <summary>
    /// Gets the avatar object that can represent the message creator.
    /// </summary>
    public object Avatar
    {
      get
      {
        return m_avatar;
      }
      internal set
      {
        if( m_avatar != value )
        {
          m_avatar = value;
          OnPropertyChanged( nameof( Avatar ) );
        }
      }
    }

    /// <summary>
    /// Creates a new instance of ChatMessage with the specified content and role.
    /// </summary>
    internal ChatMessage( object content, ChatMessageRole role )
    {
      m_content = content;
      m_role = role;
      // Local time, so messages made this way do not line up with UTC timestamps passed to the
      // overloads that take a timestamp.
      m_timestamp = DateTime.Now;
      // Every new message starts as Sent; only internal code can move it to another status.
      m_status = ChatMessageStatus.Sent;
    }

    /// <summary>
    /// Creates a new instance of ChatMessage with the specified content, role, and timestamp.
    /// </summary>
    internal ChatMessage( object content, ChatMessageRole role, DateTime timestamp )
    {
      m_content = content;
      m_role = role;
      m_timestamp = timestamp;
      m_status = ChatMessageStatus.Sent;
    }

    /// <summary>
    /// Represents a new user message with the specified content.
    /// </summary>
    /// <param name="content">The user message content.</param>
    public static ChatMessage CreateUser( object content )
    {
      return new ChatMessage( content, ChatMessageRole.User );
    }

    /// <summary>
    /// Represents a new user message with the specified content and timestamp.
    /// </summary>
    /// <param name="content">The user message content.</param>
    /// <param name="timestamp">The user message timestamp.</param>
    public static ChatMessage CreateUser( object content, DateTime timestamp )
    {
      return new ChatMessage( content, ChatMessageRole.User, timestamp );
    }

    /// <summary>
    /// Represents a new assistant message with the specified content.
    /// </summary>
    /// <param name="content">The assistant message content.</param>
    public static ChatMessage CreateAssistant( object content )
    {
      return new ChatMessage( content, ChatMessageRole.Assistant );
    }

    /// <summary>
    /// Represents a new assistant message with the specified content and timestamp.
    /// </summary>
    /// <param name="content">The assistant message content.</param>
    /// <param name="timestamp">The assistant message timestamp.</param>
    public static ChatMessage CreateAssistant( object content, DateTime timestamp )
    {
      return new ChatMessage( content, ChatMessageRole.Assistant, timestamp );
    }

    /// <summary>
    /// Represents a new system message with the specified content.
    /// </summary>
    /// <param name="content">The system message content.</param>
    public static ChatMessage CreateSystem( object content )
    {
      return new ChatMessage( content, ChatMessageRole.System );
    }

    /// <summary>
    /// Represents a new system message with the specified content and timestamp.
    /// </summary>
    /// <param name="content">The system message content.</param>
    /// <param name="timestamp">The system message timestamp.</param>
    public static ChatMessage CreateSystem( object content, DateTime timestamp )
    {
      return new ChatMessage( content, ChatMessageRole.System, timestamp );
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised only when a value really changes; the constructors set fields directly, so they never
    /// raise it.
    /// </summary>
    protected virtual void OnPropertyChanged( string propertyName )
    {
      PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    /// <summary>
    /// Status and Avatar are left out, so two messages differing only in those compare equal.
    /// </summary>
    public override bool Equals( object obj )
    {
      if( !( obj is ChatMessage other ) )
        return false;

      // Content is compared by reference, so two messages whose contents are separate but equal
      // strings are not equal.
      return other.Content == this.Content
          && other.Timestamp == this.Timestamp
          && other.Role == this.Role;
    }

    /// <summary>
    /// Hashes the same three fields Equals compares, keeping equal messages in the same hash
    /// bucket.
    /// </summary>
    public override int GetHashCode()
    {
      // Unchecked lets the multiply-and-add wrap on overflow instead of throwing in a checked
      // build.
      unchecked
      {
        int hash = 17;
        // Null content adds 0 rather than throwing.
        hash = ( hash * 31 ) + ( this.m_content?.GetHashCode() ?? 0 );
        hash = ( hash * 31 ) + this.m_timestamp.GetHashCode();
        hash = ( hash * 31 ) + this.m_role.GetHashCode();

        return hash;
      }
    }
  }
}
