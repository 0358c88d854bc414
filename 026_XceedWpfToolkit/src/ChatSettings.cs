/*
 * Holds a reusable set of appearance values for chat message items: sender name, bubble background
 * and foreground, avatar template, and avatar and sender-name visibility. Each has the same
 * default as the matching ChatMessageItem property. As a Freezable, an instance can be cloned or
 * frozen, and once it is frozen its setters throw.
 */
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  public sealed class ChatSettings : Freezable
  {
    /// <summary>
    /// Freezable requires this factory; Clone and CloneCurrentValue use it to create the empty copy
    /// before property values are copied in.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new ChatSettings();
    }

    #region Dependency Properties

    /// <summary>
    /// Plain PropertyMetadata with no change callbacks, so a change here notifies only bindings and
    /// the Freezable's own change listeners.
    /// </summary>
    public static readonly DependencyProperty SenderNameProperty = DependencyProperty.Register(
      "SenderName",
      typeof( string ),
      typeof( ChatSettings ),
      new PropertyMetadata( null ) );

    public static readonly DependencyProperty BubbleBackgroundProperty = DependencyProperty.Register(
      "BubbleBackground",
      typeof( Brush ),
      typeof( ChatSettings ),
      new PropertyMetadata( null ) );

    public static readonly DependencyProperty BubbleForegroundProperty = DependencyProperty.Register(
     "BubbleForeground",
     typeof( Brush ),
     typeof( ChatSettings ),
     new PropertyMetadata( null ) );

    public static readonly DependencyProperty AvatarTemplateProperty = DependencyProperty.Register(
      "AvatarTemplate",
      typeof( DataTemplate ),
      typeof( ChatSettings ),
      new PropertyMetadata( null ) );

    /// <summary>
    /// False by default, so the avatar and sender name stay hidden unless a settings object turns
    /// them on.
    /// </summary>
    public static readonly DependencyProperty IsAvatarVisibleProperty = DependencyProperty.Register(
      "IsAvatarVisible",
      typeof( bool ),
      typeof( ChatSettings ),
      new PropertyMetadata( false ) );

    public static readonly DependencyProperty IsSenderNameVisibleProperty = DependencyProperty.Register(
      "IsSenderNameVisible",
      typeof( bool ),
      typeof( ChatSettings ),
      new PropertyMetadata( false ) );

    public string SenderName
    {
      get
      {
        return ( string )GetValue( SenderNameProperty );
      }
      set
      {
        SetValue( SenderNameProperty, value );
      }
    }

    public Brush BubbleBackground
    {
      get
      {
        return ( Brush )GetValue( BubbleBackgroundProperty );
      }
      set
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
      set
      {
        SetValue( BubbleForegroundProperty, value );
      }
    }

    public DataTemplate AvatarTemplate
    {
      get
      {
        return ( DataTemplate )GetValue( AvatarTemplateProperty );
      }
      set
      {
        SetValue( AvatarTemplateProperty, value );
      }
    }

    public bool IsAvatarVisible
    {
      get
      {
        return ( bool )GetValue( IsAvatarVisibleProperty );
      }
      set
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
      set
      {
        SetValue( IsSenderNameVisibleProperty, value );
      }
    }
    #endregion
  }
}
