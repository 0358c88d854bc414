/*
 * Defines the visual container for one chat message: a ContentControl whose Content is the message
 * body. Its dependency properties carry alignment, sender name, timestamp and its format, status,
 * an avatar template, bubble brushes and three visibility switches for the template to bind. Every
 * CLR setter is internal, so code outside the assembly sets these through styles, bindings or
 * SetValue on the public property fields. The user and system subclasses change only the default
 * style key and one default value each.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  public class ChatMessageItem : ContentControl
  {
    #region Dependency Properties

    /// <summary>
    /// Default false; ChatUserMessageItem overrides the metadata to true for its own type.
    /// </summary>
    public static readonly DependencyProperty IsRightAlignedProperty = DependencyProperty.Register(
      "IsRightAligned",
      typeof( bool ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( false ) );

    public static readonly DependencyProperty SenderNameProperty = DependencyProperty.Register(
      "SenderName",
      typeof( string ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( null ) );

    /// <summary>
    /// Defaults to DateTime.MinValue until a real time is assigned.
    /// </summary>
    public static readonly DependencyProperty TimestampProperty = DependencyProperty.Register(
      "Timestamp",
      typeof( DateTime ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( default( DateTime ) ) );

    /// <summary>
    /// A .NET custom date format; with an English culture, a 14:05 timestamp shows as 2:05 PM.
    /// </summary>
    public static readonly DependencyProperty TimestampFormatProperty = DependencyProperty.Register(
      "TimestampFormat",
      typeof( string ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( "h:mm tt" ) );

    /// <summary>
    /// Defaults to Sent, the same status the ChatMessage constructors assign.
    /// </summary>
    public static readonly DependencyProperty StatusProperty = DependencyProperty.Register(
      "Status",
      typeof( ChatMessageStatus ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( ChatMessageStatus.Sent ) );

    public static readonly DependencyProperty AvatarTemplateProperty = DependencyProperty.Register(
      "AvatarTemplate",
      typeof( DataTemplate ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( null ) );

    /// <summary>
    /// Of the three visibility switches, only the timestamp is on by default; avatar and sender
    /// name start off.
    /// </summary>
    public static readonly DependencyProperty IsTimestampVisibleProperty = DependencyProperty.Register(
      "IsTimestampVisible",
      typeof( bool ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( true ) );

    public static readonly DependencyProperty IsAvatarVisibleProperty = DependencyProperty.Register(
      "IsAvatarVisible",
      typeof( bool ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( false ) );

    /// <summary>
    /// ChatSystemMessageItem turns this on by default for its own type.
    /// </summary>
    public static readonly DependencyProperty IsSenderNameVisibleProperty = DependencyProperty.Register(
      "IsSenderNameVisible",
      typeof( bool ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( false ) );

    /// <summary>
    /// Null by default, which leaves the brush to the template or style.
    /// </summary>
    public static readonly DependencyProperty BubbleBackgroundProperty = DependencyProperty.Register(
      "BubbleBackground",
      typeof( Brush ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty BubbleForegroundProperty = DependencyProperty.Register(
      "BubbleForeground",
      typeof( Brush ),
      typeof( ChatMessageItem ),
      new UIPropertyMetadata( null ) );

    public bool IsRightAligned
    {
      get
      {
        return ( bool )GetValue( IsRightAlignedProperty );
      }
      // Setting a value through these internal setters creates a local value, which outranks style
      // setters and the per-type default values.
      internal set
      {
        SetValue( IsRightAlignedProperty, value );
      }
    }

    public string SenderName
    {
      get
      {
        return ( string )GetValue( SenderNameProperty );
      }
      internal set
      {
        SetValue( SenderNameProperty, value );
      }
    }

    public DateTime Timestamp
    {
      get
      {
        return ( DateTime )GetValue( TimestampProperty );
      }
      internal set
      {
        SetValue( TimestampProperty, value );
      }
    }

    public string TimestampFormat
    {
      get
      {
        return ( string )GetValue( TimestampFormatProperty );
      }
      internal set
      {
        SetValue( TimestampFormatProperty, value );
      }
    }

    public ChatMessageStatus Status
    {
      get
      {
        return ( ChatMessageStatus )GetValue( StatusProperty );
      }
      internal set
      {
        SetValue( StatusProperty, value );
      }
    }

    public DataTemplate AvatarTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( AvatarTemplateProperty );
      }
      internal set
      {
        SetValue( AvatarTemplateProperty, value );
      }
    }

    public bool IsTimestampVisible
    {
      get
      {
        return ( bool )GetValue( IsTimestampVisibleProperty );
      }
      internal set
      {
        SetValue( IsTimestampVisibleProperty, value );
      }
    }

    public bool IsAvatarVisible
    {
      get
      {
        return ( bool )GetValue( IsAvatarVisibleProperty );
      }
      internal set
      {
        SetValue( IsAvatarVisibleProperty, value );
      }
    }

    public bool IsSenderNameVisible
    {
      get
      {
        return ( bool )GetValue( IsSenderNameVisibleProperty );
      }
      internal set
      {
        SetValue( IsSenderNameVisibleProperty, value );
      }
    }

    public Brush BubbleBackground
    {
      get
      {
        return ( Brush )GetValue( BubbleBackgroundProperty );
      }
      internal set
      {
        SetValue( BubbleBackgroundProperty, value );
      }
    }

    public Brush BubbleForeground
    {
      get
      {
        return ( Brush )GetValue( BubbleForegroundProperty );
      }
      internal set
      {
        SetValue( BubbleForegroundProperty, value );
      }
    }

    #endregion

    public ChatMessageItem()
    {
      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Without this override the item would take ContentControl's default style; each subclass
    /// repeats the override with its own type.
    /// </summary>
    static ChatMessageItem()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( ChatMessageItem ), new FrameworkPropertyMetadata( typeof( ChatMessageItem ) ) );
    }
  }
}
