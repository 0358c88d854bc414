/*
 * Displays chat messages as role-specific bubble containers, with an optional input area for
 * sending new ones. Each ChatMessage item gets a user, assistant or system container chosen from
 * its Role. The container is filled from the matching ChatSettings object, whose empty bubble
 * brushes are filled from theme resources once the template is applied. Replacing a settings
 * object, or its Changed event, re-pushes values onto the containers already generated. Sending
 * goes through a routed command: the text becomes a user message and passes a cancellable
 * MessageSending event. It is then appended to Items or to an IList ItemsSource, after which
 * SendCommand runs and MessageSent is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.Utilities;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Themes;
using System.Windows.Threading;
using System.Collections.Specialized;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// The template is expected to supply a ScrollViewer under this name; without it, auto-scroll and
  /// ScrollToBottom do nothing.
  /// </summary>
  [TemplatePart(Name = PART_ScrollViewer, Type = typeof(ScrollViewer))]
  public class ChatControl : ItemsControl
  {
    #region Private Fields

    private const string PART_ScrollViewer = "PART_ScrollViewer";
    /// <summary>
    /// Set in OnApplyTemplate from the template part and left null when the template has none, so
    /// every use checks for null first.
    /// </summary>
    private ScrollViewer m_scrollViewer;
    /// <summary>
    /// Hand-off from IsItemItsOwnContainerOverride, which records the Role of the item being
    /// generated, to GetContainerForItemOverride, which reads it to choose the container class;
    /// container generation calls them per item in that order.
    /// </summary>
    private ChatMessageRole _pendingRole;

    #endregion //Private Fields

    #region Public Properties

    #region UserSettings

    /// <summary>
    /// Appearance and visibility settings applied to containers of user messages.
    /// </summary>
    public ChatSettings UserSettings
    {
      get { return (ChatSettings)GetValue(UserProperty); }
      set { SetValue(UserProperty, value); }
    }

    public static readonly DependencyProperty UserProperty = DependencyProperty.Register("UserSettings",
      typeof(ChatSettings),
      typeof(ChatControl),
      new UIPropertyMetadata(null, new PropertyChangedCallback(OnUserChanged)));

    private static void OnUserChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnUserChanged( ( ChatSettings )e.OldValue, ( ChatSettings )e.NewValue );
    }

    /// <summary>
    /// Moves the Changed subscription from the old settings object to the new one, so later edits
    /// to it refresh containers, then refreshes all realized containers. Theme colors are filled in
    /// here only when already loaded; otherwise OnApplyTemplate fills them.
    /// </summary>
    protected virtual void OnUserChanged( ChatSettings oldValue, ChatSettings newValue )
    {
      if (oldValue != null)
        oldValue.Changed -= Settings_Changed;

      if (newValue != null)
      {
        newValue.Changed += Settings_Changed;

        // Wire up control-managed values if the control has already loaded
        if( IsLoaded )
          InitializeSettingsColors( newValue, ResourceKeys.ChatUserBubbleBackgroundKey, ResourceKeys.ChatUserBubbleForegroundKey );
      }

      RefreshAllContainers();
    }

    #endregion //UserSettings

    #region AssistantSettings

    public ChatSettings AssistantSettings
    {
      get { return (ChatSettings)GetValue(AssistantProperty); }
      set { SetValue(AssistantProperty, value); }
    }

    public static readonly DependencyProperty AssistantProperty = DependencyProperty.Register("AssistantSettings",
      typeof(ChatSettings),
      typeof(ChatControl),
      new UIPropertyMetadata(null, new PropertyChangedCallback(OnAssistantChanged)));

    private static void OnAssistantChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnAssistantChanged( ( ChatSettings )e.OldValue, ( ChatSettings )e.NewValue );
    }

    /// <summary>
    /// Same pattern as the user settings handler, using the assistant theme resource keys.
    /// </summary>
    protected virtual void OnAssistantChanged( ChatSettings oldValue, ChatSettings newValue )
    {
      if (oldValue != null)
        oldValue.Changed -= Settings_Changed;

      if (newValue != null)
      {
        newValue.Changed += Settings_Changed;

        // Wire up control-managed values if the control has already loaded
        if( IsLoaded )
          InitializeSettingsColors( newValue, ResourceKeys.ChatAssistantBubbleBackgroundKey, ResourceKeys.ChatAssistantBubbleForegroundKey );
      }

      RefreshAllContainers();
    }

    #endregion //AssistantSettings

    #region SystemSettings

    public ChatSettings SystemSettings
    {
      get { return (ChatSettings)GetValue( SystemProperty ); }
      set { SetValue( SystemProperty, value ); }
    }

    public static readonly DependencyProperty SystemProperty = DependencyProperty.Register( "SystemSettings",
      typeof( ChatSettings ),
      typeof( ChatControl ),
      new UIPropertyMetadata( null, new PropertyChangedCallback( OnSystemChanged ) ) );

    private static void OnSystemChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnSystemChanged( ( ChatSettings )e.OldValue, ( ChatSettings )e.NewValue );
    }

    /// <summary>
    /// Same pattern as the user settings handler, using the system theme resource keys.
    /// </summary>
    protected virtual void OnSystemChanged( ChatSettings oldValue, ChatSettings newValue )
    {
      if( oldValue != null )
        oldValue.Changed -= Settings_Changed;

      if( newValue != null )
      {
        newValue.Changed += Settings_Changed;

        // Wire up control-managed values if the control has already loaded
        if( IsLoaded )
          InitializeSettingsColors( newValue, ResourceKeys.ChatSystemBubbleBackgroundKey, ResourceKeys.ChatSystemBubbleForegroundKey );
      }

      RefreshAllContainers();
    }

    #endregion //SystemSettings

    #region BubbleCornerRadius

    /// <summary>
    /// Radius for message bubbles, 8 on each corner by default; separate from CornerRadius, which
    /// defaults to 0.
    /// </summary>
    public CornerRadius BubbleCornerRadius
    {
      get { return (CornerRadius)GetValue(BubbleCornerRadiusProperty); }
      set { SetValue(BubbleCornerRadiusProperty, value); }
    }

    public static readonly DependencyProperty BubbleCornerRadiusProperty = DependencyProperty.Register("BubbleCornerRadius",
      typeof(CornerRadius),
      typeof(ChatControl),
      new UIPropertyMetadata(new CornerRadius(8)));

    #endregion //BubbleCornerRadius

    #region BubbleMaxWidth

    /// <summary>
    /// Maximum bubble width, 400 device-independent units by default.
    /// </summary>
    public double BubbleMaxWidth
    {
      get { return (double)GetValue(BubbleMaxWidthProperty); }
      set { SetValue(BubbleMaxWidthProperty, value); }
    }

    public static readonly DependencyProperty BubbleMaxWidthProperty = DependencyProperty.Register("BubbleMaxWidth",
      typeof(double),
      typeof(ChatControl),
      new UIPropertyMetadata(400.0));

    #endregion //BubbleMaxWidth

    #region InputText

    /// <summary>
    /// Text of the input box. It binds two-way by default, and SendCurrentMessage clears it with
    /// SetCurrentValue so an existing binding stays in place.
    /// </summary>
    public string InputText
    {
      get { return (string)GetValue(InputTextProperty); }
      set { SetValue(InputTextProperty, value); }
    }

    public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register("InputText",
      typeof(string),
      typeof(ChatControl),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnInputTextChanged)));

    private static void OnInputTextChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnInputTextChanged( ( string )e.OldValue, ( string )e.NewValue );
    }

    /// <summary>
    /// Empty hook for subclasses; the send command's CanExecute reads InputText directly.
    /// </summary>
    protected virtual void OnInputTextChanged( string oldValue, string newValue )
    {
    }

    #endregion //InputText

    #region InputWatermark

    /// <summary>
    /// Placeholder shown in the empty input box, "Type a message..." by default.
    /// </summary>
    public object InputWatermark
    {
      get { return GetValue(InputWatermarkProperty); }
      set { SetValue(InputWatermarkProperty, value); }
    }

    public static readonly DependencyProperty InputWatermarkProperty = DependencyProperty.Register("InputWatermark",
      typeof(object),
      typeof(ChatControl),
      new UIPropertyMetadata("Type a message..."));

    #endregion //InputWatermark

    #region IsInputAreaVisible

    public bool IsInputAreaVisible
    {
      get { return (bool)GetValue(IsInputAreaVisibleProperty); }
      set { SetValue(IsInputAreaVisibleProperty, value); }
    }

    public static readonly DependencyProperty IsInputAreaVisibleProperty = DependencyProperty.Register("IsInputAreaVisible",
      typeof(bool),
      typeof(ChatControl),
      new UIPropertyMetadata(true));

    #endregion //IsInputAreaVisible

    #region IsTypingIndicatorVisible

    public bool IsTypingIndicatorVisible
    {
      get { return (bool)GetValue(IsTypingIndicatorVisibleProperty); }
      set { SetValue(IsTypingIndicatorVisibleProperty, value); }
    }

    public static readonly DependencyProperty IsTypingIndicatorVisibleProperty = DependencyProperty.Register("IsTypingIndicatorVisible",
      typeof(bool),
      typeof(ChatControl),
      new UIPropertyMetadata(false));

    #endregion //IsTypingIndicatorVisible

    #region TypingIndicatorContent

    public object TypingIndicatorContent
    {
      get { return GetValue(TypingIndicatorContentProperty); }
      set { SetValue(TypingIndicatorContentProperty, value); }
    }

    public static readonly DependencyProperty TypingIndicatorContentProperty = DependencyProperty.Register("TypingIndicatorContent",
      typeof(object),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //TypingIndicatorContent

    #region TypingIndicatorContentTemplate

    public DataTemplate TypingIndicatorContentTemplate
    {
      get { return (DataTemplate)GetValue(TypingIndicatorContentTemplateProperty); }
      set { SetValue(TypingIndicatorContentTemplateProperty, value); }
    }

    public static readonly DependencyProperty TypingIndicatorContentTemplateProperty = DependencyProperty.Register("TypingIndicatorContentTemplate",
      typeof(DataTemplate),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //TypingIndicatorContentTemplate

    #region IsTimestampVisible

    /// <summary>
    /// Copied onto each container when it is prepared; a later change reaches realized containers
    /// through RefreshContainerVisibility.
    /// </summary>
    public bool IsTimestampVisible
    {
      get { return (bool)GetValue(IsTimestampVisibleProperty); }
      set { SetValue(IsTimestampVisibleProperty, value); }
    }

    public static readonly DependencyProperty IsTimestampVisibleProperty = DependencyProperty.Register("IsTimestampVisible",
      typeof(bool),
      typeof(ChatControl),
      new UIPropertyMetadata(true, OnVisibilityPropertyChanged));

    /// <summary>
    /// Named generally, but only IsTimestampVisible registers this callback.
    /// </summary>
    private static void OnVisibilityPropertyChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnVisibilityPropertyChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    protected virtual void OnVisibilityPropertyChanged( bool oldValue, bool newValue )
    {
      RefreshContainerVisibility();
    }

    #endregion //IsTimestampVisible

    #region TimestampFormat

    /// <summary>
    /// .NET date and time format string copied to each container when it is prepared; the default
    /// "h:mm tt" renders 15:05 as "3:05 PM" under an English culture.
    /// </summary>
    public string TimestampFormat
    {
      get { return (string)GetValue(TimestampFormatProperty); }
      set { SetValue(TimestampFormatProperty, value); }
    }

    public static readonly DependencyProperty TimestampFormatProperty = DependencyProperty.Register("TimestampFormat",
      typeof(string),
      typeof(ChatControl),
      new UIPropertyMetadata("h:mm tt"));

    #endregion //TimestampFormat

    #region IsAutoScrollEnabled

    /// <summary>
    /// Besides callers, ScrollViewer_ScrollChanged rewrites this whenever the user scrolls, so it
    /// tracks whether the view sits at the bottom.
    /// </summary>
    public bool IsAutoScrollEnabled
    {
      get { return (bool)GetValue(IsAutoScrollEnabledProperty); }
      set { SetValue(IsAutoScrollEnabledProperty, value); }
    }

    public static readonly DependencyProperty IsAutoScrollEnabledProperty = DependencyProperty.Register("IsAutoScrollEnabled",
      typeof(bool),
      typeof(ChatControl),
      new UIPropertyMetadata(true, OnIsAutoScrollEnabledChanged));

    private static void OnIsAutoScrollEnabledChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
    {
      var control = o as ChatControl;
      if( control != null )
        control.OnIsAutoScrollEnabledChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Empty hook; OnItemsChanged reads the property each time the items change.
    /// </summary>
    protected virtual void OnIsAutoScrollEnabledChanged( bool oldValue, bool newValue )
    {
    }

    #endregion //IsAutoScrollEnabled

    #region SendButtonContent

    public object SendButtonContent
    {
      get { return GetValue(SendButtonContentProperty); }
      set { SetValue(SendButtonContentProperty, value); }
    }

    public static readonly DependencyProperty SendButtonContentProperty = DependencyProperty.Register("SendButtonContent",
      typeof(object),
      typeof(ChatControl),
      new UIPropertyMetadata("Send"));

    #endregion //SendButtonContent

    #region SendButtonContentTemplate

    public DataTemplate SendButtonContentTemplate
    {
      get { return (DataTemplate)GetValue(SendButtonContentTemplateProperty); }
      set { SetValue(SendButtonContentTemplateProperty, value); }
    }

    public static readonly DependencyProperty SendButtonContentTemplateProperty = DependencyProperty.Register("SendButtonContentTemplate",
      typeof(DataTemplate),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //SendButtonContentTemplate

    #region SeparatorBrush

    public Brush SeparatorBrush
    {
      get { return (Brush)GetValue(SeparatorBrushProperty); }
      set { SetValue(SeparatorBrushProperty, value); }
    }

    public static readonly DependencyProperty SeparatorBrushProperty = DependencyProperty.Register("SeparatorBrush",
      typeof(Brush),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //SeparatorBrush

    #region SeparatorThickness

    public double SeparatorThickness
    {
      get { return (double)GetValue(SeparatorThicknessProperty); }
      set { SetValue(SeparatorThicknessProperty, value); }
    }

    public static readonly DependencyProperty SeparatorThicknessProperty = DependencyProperty.Register("SeparatorThickness",
      typeof(double),
      typeof(ChatControl),
      new UIPropertyMetadata(1.0));

    #endregion //SeparatorThickness

    #region CornerRadius

    public CornerRadius CornerRadius
    {
      get { return (CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
      typeof(CornerRadius),
      typeof(ChatControl),
      new UIPropertyMetadata(new CornerRadius(0)));

    #endregion //CornerRadius

    #region InputAreaBackground

    public Brush InputAreaBackground
    {
      get { return (Brush)GetValue(InputAreaBackgroundProperty); }
      set { SetValue(InputAreaBackgroundProperty, value); }
    }

    public static readonly DependencyProperty InputAreaBackgroundProperty = DependencyProperty.Register("InputAreaBackground",
      typeof(Brush),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //InputAreaBackground

    #region InputAreaCornerRadius

    public CornerRadius InputAreaCornerRadius
    {
      get { return (CornerRadius)GetValue(InputAreaCornerRadiusProperty); }
      set { SetValue(InputAreaCornerRadiusProperty, value); }
    }

    /// <summary>
    /// Rounding of the input area, 20 on each corner by default.
    /// </summary>
    public static readonly DependencyProperty InputAreaCornerRadiusProperty = DependencyProperty.Register("InputAreaCornerRadius",
      typeof(CornerRadius),
      typeof(ChatControl),
      new UIPropertyMetadata(new CornerRadius(20)));

    #endregion //InputAreaCornerRadius

    #region SendCommand

    /// <summary>
    /// Optional command run after a message has been added and the input cleared. It receives
    /// SendCommandParameter, or the new ChatMessage when that is null, and runs only if CanExecute
    /// for that argument is true.
    /// </summary>
    public ICommand SendCommand
    {
      get { return (ICommand)GetValue(SendCommandProperty); }
      set { SetValue(SendCommandProperty, value); }
    }

    public static readonly DependencyProperty SendCommandProperty = DependencyProperty.Register("SendCommand",
      typeof(ICommand),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //SendCommand

    #region SendCommandParameter

    public object SendCommandParameter
    {
      get { return GetValue(SendCommandParameterProperty); }
      set { SetValue(SendCommandParameterProperty, value); }
    }

    public static readonly DependencyProperty SendCommandParameterProperty = DependencyProperty.Register("SendCommandParameter",
      typeof(object),
      typeof(ChatControl),
      new UIPropertyMetadata(null));

    #endregion //SendCommandParameter

    #endregion //Public Properties

    #region Constructors

    /// <summary>
    /// Points the default style key at this type so the theme style for ChatControl supplies its
    /// template.
    /// </summary>
    static ChatControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ChatControl), new FrameworkPropertyMetadata(typeof(ChatControl)));
    }

    /// <summary>
    /// Binds the two routed commands on the control itself, so when they are raised from elements
    /// inside it they reach these handlers as they route upward. SendMessage is enabled only while
    /// InputText holds non-whitespace text.
    /// </summary>
    public ChatControl()
    {
      Licenser.VerifyLicense();
      CommandBindings.Add( new CommandBinding( ChatControlCommands.SendMessage, OnSendMessageExecuted, OnCanSendMessage ) );
      CommandBindings.Add( new CommandBinding( ChatControlCommands.ScrollToBottom, OnScrollToBottomExecuted ) );
    }


    #endregion //Constructors

    #region Base Class Overrides

    /// <summary>
    /// Swaps the ScrollChanged subscription to the new template's ScrollViewer, unsubscribing from
    /// the previous one so that re-applying a template leaves no handler on a discarded viewer. It
    /// then ensures each role has a settings object and fills empty bubble brushes from theme
    /// resources, which are looked up from this control's place in the tree.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( m_scrollViewer != null )
      {
        m_scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
      }

      m_scrollViewer = GetTemplateChild(PART_ScrollViewer) as ScrollViewer;

      if( m_scrollViewer != null )
      {
        m_scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
      }

      // Ensure default settings with colors
      if (ReadLocalValue(UserProperty) == DependencyProperty.UnsetValue)
        UserSettings = ( UserSettings?.Clone() as ChatSettings ) ?? new ChatSettings();

      // As for the user settings above, a settings object that is unset or comes only from a style
      // is replaced by a local value. That value is the result of Clone when it yields
      // ChatSettings, or else a new instance. Setting it locally runs the change handler, which
      // subscribes to its Changed event.
      if (ReadLocalValue(AssistantProperty) == DependencyProperty.UnsetValue)
        AssistantSettings = ( AssistantSettings?.Clone() as ChatSettings ) ?? new ChatSettings();

      if (ReadLocalValue(SystemProperty) == DependencyProperty.UnsetValue)
        SystemSettings = (SystemSettings?.Clone() as ChatSettings) ?? new ChatSettings();

      // Initialize colors from theme
      InitializeSettingsColors( UserSettings, ResourceKeys.ChatUserBubbleBackgroundKey, ResourceKeys.ChatUserBubbleForegroundKey );
      InitializeSettingsColors( AssistantSettings, ResourceKeys.ChatAssistantBubbleBackgroundKey, ResourceKeys.ChatAssistantBubbleForegroundKey);
      InitializeSettingsColors( SystemSettings, ResourceKeys.ChatSystemBubbleBackgroundKey, ResourceKeys.ChatSystemBubbleForegroundKey );
    }

    /// <summary>
    /// Items that are already ChatMessageItem serve as their own containers; for every other item
    /// false is returned so a container is generated. A ChatMessage first records its Role in
    /// _pendingRole, while any other item leaves the role set by the previous item.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride( object item )
    {
      // Check if item is a ChatMessageItem (already a container)
      if (item is ChatMessageItem)
        return true;

      // If it is a data object (ChatMessage), remember its Role
      var message = item as ChatMessage;
      if (message != null)
      {
        // Set pending role for GetContainerForItemOverride
        _pendingRole = message.Role;
      }

      // Every data item gets a ChatMessageItem container
      return false;
    }

    /// <summary>
    /// Picks the container class from the role recorded for the item just checked. Assistant yields
    /// ChatAssistantMessageItem, System yields ChatSystemMessageItem, and any other role yields
    /// ChatUserMessageItem.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      // We rely on IsItemItsOwnContainerOverride to have set _pendingRole before this is called.
      
      // Default to User if not set
      if (_pendingRole == ChatMessageRole.Assistant)
        return new ChatAssistantMessageItem();
      
      if (_pendingRole == ChatMessageRole.System)
        return new ChatSystemMessageItem();

      return new ChatUserMessageItem();
    }

    /// <summary>
    /// Copies message data and the control-wide timestamp settings onto the container, then the
    /// settings for its role. For ChatMessage items SenderName comes from the settings and may be
    /// null, while other items keep the container's existing SenderName. When settings are null,
    /// user avatar and name are hidden, assistant avatar and name are shown, and system name is
    /// shown.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);

      var messageItem = element as ChatMessageItem;
      if (messageItem == null)
        return;

      // Only ChatMessage items supply Content, Timestamp and Status; for other items the container
      // keeps what base preparation gave it.
      var message = item as ChatMessage;
      if (message != null)
      {
        messageItem.Content = message.Content;
        messageItem.Timestamp = message.Timestamp;
        messageItem.Status = message.Status;
      }

      messageItem.IsTimestampVisible = this.IsTimestampVisible;
      messageItem.TimestampFormat = this.TimestampFormat;

      // Apply settings based on message type
      if (messageItem is ChatUserMessageItem userItem)
      {
        userItem.SenderName = message != null ? ( UserSettings?.SenderName ) : userItem.SenderName;
        userItem.IsAvatarVisible = UserSettings?.IsAvatarVisible ?? false;
        userItem.IsSenderNameVisible = UserSettings?.IsSenderNameVisible ?? false;
        userItem.BubbleBackground = UserSettings?.BubbleBackground;
        userItem.BubbleForeground = UserSettings?.BubbleForeground;
      }
      else if (messageItem is ChatAssistantMessageItem assistantItem)
      {
        assistantItem.SenderName = message != null ? (AssistantSettings?.SenderName) : assistantItem.SenderName;
        assistantItem.IsAvatarVisible = AssistantSettings?.IsAvatarVisible ?? true;
        assistantItem.IsSenderNameVisible = AssistantSettings?.IsSenderNameVisible ?? true;
        assistantItem.BubbleBackground = AssistantSettings?.BubbleBackground;
        assistantItem.BubbleForeground = AssistantSettings?.BubbleForeground;
      }
      else if (messageItem is ChatSystemMessageItem systemItem)
      {
        systemItem.SenderName = message != null ? (SystemSettings?.SenderName) : systemItem.SenderName;
        systemItem.IsSenderNameVisible = SystemSettings?.IsSenderNameVisible ?? true;
        systemItem.BubbleBackground = SystemSettings?.BubbleBackground;
        systemItem.BubbleForeground = SystemSettings?.BubbleForeground;
      }

      // Apply default avatar from settings if no specific template was set
      ApplyAvatarTemplate(messageItem);
    }

    /// <summary>
    /// Runs base handling first, then schedules auto-scroll and raises MessageReceived for added
    /// messages.
    /// </summary>
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
      base.OnItemsChanged(e);

      if (this.IsAutoScrollEnabled && m_scrollViewer != null)
      {
        if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Reset)
        {
          // Deferred to Loaded priority so the scroll runs after layout has measured the new
          // items; scrolling at once would use the old extent and stop short of the newest
          // message.
          Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => 
          {
            m_scrollViewer.ScrollToEnd();
          }));
        }
      }

      // Raise MessageReceived event for new Assistant or System messages
      if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
      {
        foreach (var item in e.NewItems)
        {
          // Check if the item is a ChatMessage
          // The ItemsSource usually contains raw objects.
          var message = item as ChatMessage;
          // Only ChatMessage items whose Role is not User raise MessageReceived, so the user
          // messages added by SendCurrentMessage never trigger it. Reset and other actions raise
          // nothing.
          if (message != null && message.Role != ChatMessageRole.User)
          {
            RaiseMessageReceivedEvent(message);
          }
        }
      }
    }

    /// <summary>
    /// Handles Changed for all three settings objects; it cannot tell which one changed, so it
    /// refreshes every realized container.
    /// </summary>
    private void Settings_Changed( object sender, EventArgs e )
    {
      RefreshAllContainers();
    }

    #endregion //Base Class Overrides

    #region Event Handlers

    /// <summary>
    /// When the extent height is unchanged, the change came from scrolling or a viewport resize
    /// rather than new content, so auto-scroll is set from whether the view is at the bottom. One
    /// pixel of slack is allowed: with ScrollableHeight 500, an offset of 499.2 counts as at bottom
    /// and 498 does not. Changes caused by growing content are skipped so that arriving items don't
    /// turn auto-scroll off.
    /// </summary>
    private void ScrollViewer_ScrollChanged( object sender, ScrollChangedEventArgs e )
    {
      // Update IsAutoScrollEnabled based on whether the user is at the bottom
      if (e.ExtentHeightChange == 0)
      {
        // Check if we are at the bottom
        bool atBottom = m_scrollViewer.VerticalOffset >= m_scrollViewer.ScrollableHeight - 1;
        // SetCurrentValue changes the effective value without replacing a binding or local value
        // set by the owner.
        SetCurrentValue(IsAutoScrollEnabledProperty, atBottom);
      }
    }

    #endregion

    #region Command Handlers

    private void OnSendMessageExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      SendCurrentMessage();
    }

    private void OnScrollToBottomExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      ScrollToBottom();
    }

    /// <summary>
    /// SendCurrentMessage repeats this whitespace check, so a send that bypasses CanExecute still
    /// does nothing on empty text.
    /// </summary>
    private void OnCanSendMessage( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = !string.IsNullOrWhiteSpace(InputText);
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised before a user message is added; a handler that sets Cancel on the args stops the send
    /// entirely.
    /// </summary>
    public static readonly RoutedEvent MessageSendingEvent = EventManager.RegisterRoutedEvent(
      "MessageSending", RoutingStrategy.Bubble, typeof( EventHandler<ChatMessageEventArgs> ), typeof( ChatControl ) );

    public event EventHandler<ChatMessageEventArgs> MessageSending
    {
      add { AddHandler( MessageSendingEvent, value ); }
      remove { RemoveHandler( MessageSendingEvent, value ); }
    }

    /// <summary>
    /// Raised last in SendCurrentMessage, after the message is added, the input is cleared and
    /// SendCommand has run.
    /// </summary>
    public static readonly RoutedEvent MessageSentEvent = EventManager.RegisterRoutedEvent(
      "MessageSent", RoutingStrategy.Bubble, typeof( EventHandler<ChatMessageEventArgs> ), typeof( ChatControl ) );

    public event EventHandler<ChatMessageEventArgs> MessageSent
    {
      add { AddHandler( MessageSentEvent, value ); }
      remove { RemoveHandler( MessageSentEvent, value ); }
    }

    /// <summary>
    /// Raised from OnItemsChanged for each added ChatMessage whose Role is not User.
    /// </summary>
    public static readonly RoutedEvent MessageReceivedEvent = EventManager.RegisterRoutedEvent(
      "MessageReceived", RoutingStrategy.Bubble, typeof( EventHandler<ChatMessageEventArgs> ), typeof( ChatControl ) );

    public event EventHandler<ChatMessageEventArgs> MessageReceived
    {
      add { AddHandler( MessageReceivedEvent, value ); }
      remove { RemoveHandler( MessageReceivedEvent, value ); }
    }

    #endregion //Events

    #region Private Methods

    /// <summary>
    /// Fills only brushes that are still null, so brushes set explicitly on the settings object
    /// survive. A key that is missing, or that maps to something other than a Brush, leaves the
    /// brush null.
    /// </summary>
    private void InitializeSettingsColors( ChatSettings settings, object backgroundKey, object foregroundKey )
    {
      if( settings == null )
        return;

      if (settings.BubbleBackground == null)
        settings.BubbleBackground = TryFindResource(backgroundKey) as Brush;

      if (settings.BubbleForeground == null)
        settings.BubbleForeground = TryFindResource(foregroundKey) as Brush;
    }

    /// <summary>
    /// Chooses settings by container type; any container that is neither a user nor an assistant
    /// item uses SystemSettings.
    /// </summary>
    private void ApplyAvatarTemplate(ChatMessageItem container)
    {
      ChatSettings settings = container is ChatUserMessageItem
        ? UserSettings
        : container is ChatAssistantMessageItem
          ? AssistantSettings
          : SystemSettings;

      var template = settings?.AvatarTemplate;
      
      if (template != null)
      {
        container.AvatarTemplate = template;
      }
      else
      {
        // Clear the value so style triggers take over if no template is set in settings
        container.ClearValue(ChatMessageItem.AvatarTemplateProperty);
      }
    }

    /// <summary>
    /// Re-applies role settings to each currently generated container. ContainerFromIndex returns
    /// null for items without a realized container, for example under virtualization, and those get
    /// their values in PrepareContainerForItemOverride when generated. Unlike preparation, a null
    /// SenderName falls back to "User", "Assistant" or "System" here.
    /// </summary>
    private void RefreshAllContainers()
    {
      for ( int i = 0; i < Items.Count; i++ )
      {
        var container = ItemContainerGenerator.ContainerFromIndex(i) as ChatMessageItem;
        if (container != null)
        {
          if (container is ChatUserMessageItem userItem)
          {
            userItem.IsAvatarVisible = UserSettings?.IsAvatarVisible ?? false;
            userItem.IsSenderNameVisible = UserSettings?.IsSenderNameVisible ?? false;
            userItem.BubbleBackground = UserSettings?.BubbleBackground;
            userItem.BubbleForeground = UserSettings?.BubbleForeground;
            userItem.SenderName = UserSettings?.SenderName ?? "User";
          }
          else if (container is ChatAssistantMessageItem assistantItem)
          {
            assistantItem.IsAvatarVisible = AssistantSettings?.IsAvatarVisible ?? true;
            assistantItem.IsSenderNameVisible = AssistantSettings?.IsSenderNameVisible ?? true;
            assistantItem.BubbleBackground = AssistantSettings?.BubbleBackground;
            assistantItem.BubbleForeground = AssistantSettings?.BubbleForeground;
            assistantItem.SenderName = AssistantSettings?.SenderName ?? "Assistant";
          }
          else if (container is ChatSystemMessageItem systemItem)
          {
            systemItem.IsSenderNameVisible = SystemSettings?.IsSenderNameVisible ?? true;
            systemItem.BubbleBackground = SystemSettings?.BubbleBackground;
            systemItem.BubbleForeground = SystemSettings?.BubbleForeground;
            systemItem.SenderName = SystemSettings?.SenderName ?? "System";
          }

          ApplyAvatarTemplate(container);
        }
      }
    }

    /// <summary>
    /// Pushes IsTimestampVisible to each realized container and re-applies avatar and sender-name
    /// visibility for user and assistant containers; system containers receive only the timestamp
    /// flag.
    /// </summary>
    private void RefreshContainerVisibility()
    {
      for ( int i = 0; i < Items.Count; i++ )
      {
        var container = ItemContainerGenerator.ContainerFromIndex(i) as ChatMessageItem;
        if (container != null)
        {
          container.IsTimestampVisible = IsTimestampVisible;

          if (container is ChatUserMessageItem userItem)
          {
            userItem.IsAvatarVisible = UserSettings?.IsAvatarVisible ?? false;
            userItem.IsSenderNameVisible = UserSettings?.IsSenderNameVisible ?? false;
          }
          else if (container is ChatAssistantMessageItem assistantItem)
          {
            assistantItem.IsAvatarVisible = AssistantSettings?.IsAvatarVisible ?? true;
            assistantItem.IsSenderNameVisible = AssistantSettings?.IsSenderNameVisible ?? true;
          }
        }
      }
    }

    /// <summary>
    /// Sends InputText as a new user message, returning at once for null or whitespace text.
    /// MessageSending comes first so that a cancel leaves the list and the input untouched. The
    /// message is then added and the input cleared, SendCommand executes, and MessageSent is
    /// raised.
    /// </summary>
    private void SendCurrentMessage()
    {
      var messageText = InputText;
      if (string.IsNullOrWhiteSpace(messageText))
        return;

      var message = ChatMessage.CreateUser(messageText);
      
      // Raise MessageSending
      var args = new ChatMessageEventArgs(MessageSendingEvent, this, message);
      RaiseEvent(args);

      // If canceled, stop
      if( args.Cancel )
        return;

      // Add to collection
      // Note: If ItemsSource is set, this modifies the source collection.
      if (this.ItemsSource != null)
      {
        // If ItemsSource is set, we cannot directly add to Items,
        // so try to add to the source.
        var source = this.ItemsSource as System.Collections.IList;
        // When ItemsSource is not an IList, the message is added nowhere, but the remaining steps
        // still run.
        if (source != null)
        {
          source.Add(message);
        }
      }
      else
      {
        Items.Add(message);
      }

      // Clear input
      SetCurrentValue(InputTextProperty, string.Empty);

      // Execute Command
      if( SendCommand != null )
      {
        // A non-null SendCommandParameter replaces the message as the argument for both CanExecute
        // and Execute.
        var parameter = SendCommandParameter ?? message;
        if( SendCommand.CanExecute( parameter ) )
          SendCommand.Execute( parameter );
      }

      // Raise MessageSent
      RaiseEvent( new ChatMessageEventArgs( MessageSentEvent, this, message ) );
    }

    private void RaiseMessageReceivedEvent(ChatMessage message)
    {
      RaiseEvent( new ChatMessageEventArgs( MessageReceivedEvent, this, message ) );
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Public counterpart of the ScrollToBottom command. It scrolls at once without waiting for
    /// layout, and does nothing until a template containing the scroll viewer part has been
    /// applied.
    /// </summary>
    public void ScrollToBottom()
    {
      if (m_scrollViewer != null)
      {
        m_scrollViewer.ScrollToEnd();
      }
    }

    #endregion //Public Methods
  }
}
