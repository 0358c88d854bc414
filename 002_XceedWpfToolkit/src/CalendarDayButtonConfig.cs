/*
 * Keeps a CalendarDayButton's look in step with the CalendarConfig attached to its parent
 * Calendar. Setting the attached ConfigObject on a button stores that button in the config
 * instance's private CalendarDayButton property. That property's change callback hooks the
 * button's Loaded and Unloaded events. On load the config finds the Calendar's CalendarConfig and
 * subscribes to its change events and to the button's mouse and focus events. Each event
 * recomputes a brush or the blackout template and writes it back onto the button as the attached
 * Background, Foreground, BorderBrush or BlackoutDataTemplate value, and unloading removes those
 * subscriptions again.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// One instance drives one button at a time, because _calendarConfig and the CalendarDayButton
    /// property each hold a single reference. Attaching the same instance to a second button
    /// therefore unhooks it from the first: the change callback receives the first button as the
    /// old value.
    /// </summary>
    internal class CalendarDayButtonConfig : DependencyObject
    {
        /// <summary>
        /// Assigned on each InitHandlers call from the parent Calendar and read by every Update
        /// method. RemoveHandlers detaches from it but leaves the reference in place.
        /// </summary>
        private CalendarConfig _calendarConfig;

        #region Attached
        /// <summary>
        /// Attached entry point: the value set here on a CalendarDayButton decides which config
        /// instance drives that button.
        /// </summary>
        internal static readonly DependencyProperty ConfigObjectProperty = DependencyProperty.RegisterAttached(
          "ConfigObject",
          typeof( CalendarDayButtonConfig ),
          typeof( CalendarDayButtonConfig ),
          new PropertyMetadata( OnConfigObjectChanged ) );
        internal static void SetConfigObject( DependencyObject obj, CalendarDayButtonConfig calendarDayButtonConfig )
        {
            obj.SetValue( ConfigObjectProperty, calendarDayButtonConfig );
        }

        internal static CalendarDayButtonConfig GetConfigObject( DependencyObject obj )
        {
            return ( CalendarDayButtonConfig )obj.GetValue( ConfigObjectProperty );
        }

        /// <summary>
        /// Only CalendarDayButton targets are wired. On any other element the value is stored and
        /// nothing else happens.
        /// </summary>
        private static void OnConfigObjectChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            var button = d as CalendarDayButton;
            if( button == null )
            {
                return;
            }

            var oldConfig = e.OldValue as CalendarDayButtonConfig;
            if( oldConfig != null )
            {
                // The old config is detached only if it still points at this button. If it has
                // already moved to another button, clearing it here would unhook that other button
                // instead.
                if( oldConfig.CalendarDayButton == button )
                {
                    oldConfig.CalendarDayButton = null;
                }
            }

            var newConfig = e.NewValue as CalendarDayButtonConfig;
            if( newConfig != null )
            {
                // This assignment raises OnCalendarDayButtonChanged, which does all the event
                // wiring.
                newConfig.CalendarDayButton = button;
            }

        }

        /// <summary>
        /// The four brush and template properties are written onto the button itself by the Update
        /// methods, not onto the config instance. The null default means no value has been
        /// computed.
        /// </summary>
        internal static readonly DependencyProperty BackgroundProperty = DependencyProperty.RegisterAttached(
          "Background",
          typeof( Brush ),
          typeof( CalendarDayButtonConfig ),
          new PropertyMetadata( null ) );
        internal static void SetBackground( DependencyObject obj, Brush background )
        {
            obj.SetValue( BackgroundProperty, background );
        }

        internal static Brush GetBackground( DependencyObject obj )
        {
            return ( Brush )obj.GetValue( BackgroundProperty );
        }

        internal static readonly DependencyProperty BorderBrushProperty = DependencyProperty.RegisterAttached(
          "BorderBrush",
           typeof( Brush ),
           typeof( CalendarDayButtonConfig ),
          new PropertyMetadata( null ) );
        internal static void SetBorderBrush( DependencyObject obj, Brush borderBrush )
        {
            obj.SetValue( BorderBrushProperty, borderBrush );
        }

        internal static Brush GetBorderBrush( DependencyObject obj )
        {
            return ( Brush )obj.GetValue( BorderBrushProperty );
        }

        internal static readonly DependencyProperty ForegroundProperty = DependencyProperty.RegisterAttached(
         "Foreground",
          typeof( Brush ),
          typeof( CalendarDayButtonConfig ),
         new PropertyMetadata( null ) );
        internal static void SetForeground( DependencyObject obj, Brush foreground )
        {
            obj.SetValue( ForegroundProperty, foreground );
        }

        internal static Brush GetForeground( DependencyObject obj )
        {
            return ( Brush )obj.GetValue( ForegroundProperty );
        }

        internal static readonly DependencyProperty BlackoutDataTemplateProperty = DependencyProperty.RegisterAttached(
         "BlackoutDataTemplate",
          typeof( DataTemplate ),
          typeof( CalendarDayButtonConfig ),
         new PropertyMetadata( null ) );

        internal static void SetBlackoutDataTemplate( DependencyObject obj, DataTemplate blackoutDataTemplate )
        {
            obj.SetValue( BlackoutDataTemplateProperty, blackoutDataTemplate );
        }

        internal static DataTemplate GetBlackoutDataTemplate( DependencyObject obj )
        {
            return ( DataTemplate )obj.GetValue( BlackoutDataTemplateProperty );
        }

        #endregion

        /// <summary>
        /// Back-reference to the driven button. Every Update method reads it, so they may only run
        /// while it is non-null.
        /// </summary>
        private CalendarDayButton CalendarDayButton
        {
            get
            {
                return ( CalendarDayButton )this.GetValue( CalendarDayButtonProperty );
            }
            set
            {
                this.SetValue( CalendarDayButtonProperty, value );
            }
        }

        private static readonly DependencyProperty CalendarDayButtonProperty = DependencyProperty.Register(
          "CalendarDayButton",
          typeof( CalendarDayButton ),
          typeof( CalendarDayButtonConfig ),
          new PropertyMetadata( null, new PropertyChangedCallback( OnCalendarDayButtonChanged ) ) );

        private static void OnCalendarDayButtonChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            var c = o as CalendarDayButtonConfig;
            if( c != null )
                c.OnCalendarDayButtonChanged( ( CalendarDayButton )e.OldValue, ( CalendarDayButton )e.NewValue );
        }

        /// <summary>
        /// Moves the Loaded and Unloaded subscriptions from the old button to the new one. A button
        /// that is already loaded will not raise Loaded again, so in that case InitHandlers runs at
        /// once; otherwise it waits for Button_Loaded.
        /// </summary>
        protected virtual void OnCalendarDayButtonChanged( CalendarDayButton oldValue, CalendarDayButton newValue )
        {
            if( oldValue != null )
            {
                // By the time this callback runs the property already holds the new button.
                // Without this call, hovering or focusing the old button would still run the
                // Update methods, and those would now change the new button.
                RemoveHandlers( oldValue );
                oldValue.Loaded -= Button_Loaded;
                oldValue.Unloaded -= Button_Unloaded;
            }

            if( newValue != null )
            {
                newValue.Loaded += Button_Loaded;
                newValue.Unloaded += Button_Unloaded;

                if( newValue.IsLoaded )
                {
                    InitHandlers( newValue ); 
                }
            }
        }

        private void InitHandlers( CalendarDayButton button )
        {
            // Get the Calendar control
            var parentCalendar = Xceed.Wpf.Toolkit.Core.Utilities.TreeHelper.FindParent<System.Windows.Controls.Calendar>( button );

            // Read again on every call, so after an Unloaded and Loaded cycle the button follows
            // whatever config the Calendar holds at that time.
            _calendarConfig = parentCalendar.GetValue( CalendarConfig.ConfigObjectProperty ) as CalendarConfig;

            if( _calendarConfig != null )
            {
                _calendarConfig.SelectionChanged += CalendarConfig_SelectionChanged;
                _calendarConfig.HighlightedChanged += CalendarConfig_HighlightedChanged;
                _calendarConfig.DraggingChanged += CalendarConfig_DraggingChanged;
                _calendarConfig.BlackoutChanged += CalendarConfig_BlackoutChanged;
                _calendarConfig.CalendarDisplayDateChanged += CalendarConfig_CalendarDisplayDateChanged;
                _calendarConfig.TodayDateChanged += CalendarConfig_TodayDateChanged;
            }
            // The button events are hooked only when a config was found, because the Update methods
            // called below dereference _calendarConfig unconditionally.
            if( _calendarConfig == null )
            {
                return;
            }
            button.MouseEnter += Button_MouseEnter;
            button.MouseLeave += Button_MouseLeave;

            button.GotFocus += Button_GotFocus;
            button.LostFocus += Button_LostFocus;
            // Brings the button up to date at once instead of waiting for the first config or
            // mouse event. The border brush is left to the focus handlers.
            UpdateBackground();
            UpdateForeground();
            UpdateBlackoutTemplate();
        }

        /// <summary>
        /// Reverses InitHandlers. Removing a routed-event handler that was never added has no
        /// effect, so calling this after InitHandlers returned early does no harm.
        /// </summary>
        private void RemoveHandlers( CalendarDayButton button )
        {
            if( _calendarConfig != null )
            {
                _calendarConfig.SelectionChanged -= CalendarConfig_SelectionChanged;
                _calendarConfig.HighlightedChanged -= CalendarConfig_HighlightedChanged;
                _calendarConfig.DraggingChanged -= CalendarConfig_DraggingChanged;
                _calendarConfig.BlackoutChanged -= CalendarConfig_BlackoutChanged;
                _calendarConfig.CalendarDisplayDateChanged -= CalendarConfig_CalendarDisplayDateChanged;
                _calendarConfig.TodayDateChanged -= CalendarConfig_TodayDateChanged;
            }

            button.MouseEnter -= Button_MouseEnter;
            button.MouseLeave -= Button_MouseLeave;

            button.GotFocus -= Button_GotFocus;
            button.LostFocus -= Button_LostFocus;
        }

        /// <summary>
        /// Asks the CalendarConfig to compute the brush for this particular button. A null result
        /// clears the local value, so the attached property falls back to a lower-precedence value
        /// or its null default rather than keeping a stale brush.
        /// </summary>
        private void UpdateBackground()
        {
            Brush calendarBackground = _calendarConfig.GetCalculatedBackground( CalendarDayButton );
            if( calendarBackground != null )
            {
                CalendarDayButton.SetValue( BackgroundProperty, calendarBackground );
            }
            else
            {
                CalendarDayButton.ClearValue( BackgroundProperty );
            }
        }

        /// <summary>
        /// Same set-or-clear pattern as UpdateBackground, applied to the foreground brush.
        /// </summary>
        private void UpdateForeground()
        {
            Brush calendarForeground = _calendarConfig.GetCalculatedForeground( CalendarDayButton );
            if( calendarForeground != null )
            {
                CalendarDayButton.SetValue( ForegroundProperty, calendarForeground );
            }
            else
            {
                CalendarDayButton.ClearValue( ForegroundProperty );
            }
        }

        /// <summary>
        /// Same set-or-clear pattern. Only the focus handlers call this.
        /// </summary>
        private void UpdateBorderBrush()
        {
            Brush calendarBorderBrush = _calendarConfig.GetCalculatedBorderBrush( CalendarDayButton );
            if( calendarBorderBrush != null )
            {
                CalendarDayButton.SetValue( BorderBrushProperty, calendarBorderBrush );
            }
            else
            {
                CalendarDayButton.ClearValue( BorderBrushProperty );
            }
        }

        /// <summary>
        /// Same pattern for the blackout template. It runs on init, on blackout changes and when
        /// the display date changes.
        /// </summary>
        private void UpdateBlackoutTemplate()
        {
            DataTemplate dataTemplate = _calendarConfig.GetCalculatedBlackoutDataTemplate( CalendarDayButton );
            if( dataTemplate != null )
            {
                CalendarDayButton.SetValue( CalendarDayButtonConfig.BlackoutDataTemplateProperty, dataTemplate );
            }
            else
            {
                CalendarDayButton.ClearValue( CalendarDayButtonConfig.BlackoutDataTemplateProperty );
            }
        }

        /// <summary>
        /// Loaded can be raised again after Unloaded, so each load looks up the calendar config
        /// again and re-subscribes.
        /// </summary>
        private void Button_Loaded( object sender, RoutedEventArgs e )
        {
            var button = sender as CalendarDayButton;
            if( button == null )
            {
                return;
            }

            InitHandlers( button );
        }

        /// <summary>
        /// Unsubscribing here stops the CalendarConfig's events from holding references to this
        /// config and its button while the button is out of the tree.
        /// </summary>
        private void Button_Unloaded( object sender, RoutedEventArgs e )
        {
            var button = sender as CalendarDayButton;
            if( button == null )
            {
                return;
            }
            RemoveHandlers( button );
        }

        /// <summary>
        /// Gaining and losing focus both trigger the same recompute. The choice of border brush is
        /// left entirely to CalendarConfig.
        /// </summary>
        private void Button_GotFocus( object sender, RoutedEventArgs e )
        {
            UpdateBorderBrush();
        }

        private void Button_LostFocus( object sender, RoutedEventArgs e )
        {
            UpdateBorderBrush();
        }

        private void Button_MouseLeave( object sender, System.Windows.Input.MouseEventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }

        /// <summary>
        /// Enter and leave run the same recompute. Nothing about the mouse is passed along, only
        /// the button.
        /// </summary>
        private void Button_MouseEnter( object sender, System.Windows.Input.MouseEventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }

        /// <summary>
        /// Selection, highlight, dragging and today-date changes refresh only the background and
        /// foreground and leave the blackout template alone.
        /// </summary>
        private void CalendarConfig_SelectionChanged( object sender, EventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }

        private void CalendarConfig_HighlightedChanged( object sender, EventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }
        private void CalendarConfig_DraggingChanged( object sender, EventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }
        private void CalendarConfig_BlackoutChanged( object sender, EventArgs e )
        {
            UpdateBlackoutTemplate();
        }

        private void CalendarConfig_TodayDateChanged( object sender, EventArgs e )
        {
            UpdateBackground();
            UpdateForeground();
        }

        /// <summary>
        /// A new display date can change which dates the buttons show. This is the only handler
        /// that refreshes both the colours and the blackout template.
        /// </summary>
        private void CalendarConfig_CalendarDisplayDateChanged(object sender, EventArgs e)
        {
            UpdateBackground();
            UpdateForeground();
            UpdateBlackoutTemplate();
        }
    }
}
