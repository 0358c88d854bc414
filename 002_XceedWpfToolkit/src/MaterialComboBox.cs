/*
 * Extends the WPF ComboBox so that each item container it generates is a MaterialComboBoxItem, and
 * it coordinates the ink ellipse effect shown on those containers. Changes to the ink brush,
 * opacity or active flag are passed to the selected, already generated containers. The containers
 * call back into the internal helpers to clear the ellipse or change focusability on their
 * siblings. Keyboard input is held back while any container is animating. Changing the accent
 * resets the accent brush, and changing the accent brush resets the foreground, through
 * SetCurrentValue.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Core.UIAutomation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Implements IMaterialBrushes through the MaterialAccent, MaterialAccentBrush and
    /// MaterialForeground properties declared below.
    /// </summary>
    public class MaterialComboBox : ComboBox, IMaterialBrushes
    {
        /// <summary>
        /// Null default and no change callback, so this control only stores the value and hands it
        /// back through its wrapper.
        /// </summary>
        public static readonly DependencyProperty DropDownContentBackgroundProperty = DependencyProperty.Register( "DropDownContentBackground", typeof( Brush ), typeof( MaterialComboBox ), new UIPropertyMetadata( null ) );
        /// <summary>
        /// AddOwner reuses MaterialButton's property identifier, so the name and type are shared,
        /// while this owner gets its own default and a callback that refreshes the selected
        /// containers.
        /// </summary>
        public static readonly DependencyProperty InkEffectBrushProperty = MaterialButton.InkEffectBrushProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( null, new PropertyChangedCallback( OnInkEffectBrushChanged ) ) );
        /// <summary>
        /// Defaults to 1.0; the callback passes new values on to the selected containers.
        /// </summary>
        public static readonly DependencyProperty InkEffectOpacityProperty = MaterialButton.InkEffectOpacityProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( 1.0, new PropertyChangedCallback( OnInkEffectOpacityChanged ) ) );
        public static readonly DependencyProperty IsInkEffectActiveProperty = MaterialButton.IsInkEffectActiveProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( true, new PropertyChangedCallback( OnIsInkEffectActiveChanged ) ) );
        /// <summary>
        /// Defaults to true and has no callback, so changing it triggers nothing in this class.
        /// </summary>
        public static readonly DependencyProperty IsUsingFadeAnimationProperty = DependencyProperty.Register( "IsUsingFadeAnimation", typeof( bool ), typeof( MaterialComboBox ), new UIPropertyMetadata( true ) );
        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register( "LineBrush", typeof( Brush ), typeof( MaterialComboBox ), new UIPropertyMetadata( null ) );
        public static readonly DependencyProperty LineFocusBrushProperty = DependencyProperty.Register( "LineFocusBrush", typeof( Brush ), typeof( MaterialComboBox ), new UIPropertyMetadata( null ) );
        /// <summary>
        /// The default accent and the two defaults below all come from
        /// DefaultMaterialBrushes.DefaultMaterialAccent, so the initial accent, brush and
        /// foreground agree without any callback. WPF does not raise change callbacks for default
        /// values.
        /// </summary>
        public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, new PropertyChangedCallback( OnMaterialAccentChanged ) ) );
        public static readonly DependencyProperty MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), new PropertyChangedCallback( OnMaterialAccentBrushChanged ) ) );
        public static readonly DependencyProperty MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialComboBox ), new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

        static MaterialComboBox()
        {
            // Makes WPF look up a theme style keyed on MaterialComboBox rather than reusing the
            // ComboBox style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialComboBox), new FrameworkPropertyMetadata(typeof(MaterialComboBox)));
        }

        public MaterialComboBox()
        {
            Licenser.VerifyLicense();
        }

        public Brush DropDownContentBackground
        {
            get
            {
                return (Brush)GetValue( DropDownContentBackgroundProperty );
            }
            set
            {
                SetValue( DropDownContentBackgroundProperty, value );
            }
        }

        public Brush InkEffectBrush
        {
            get 
            {
                return (Brush)GetValue(InkEffectBrushProperty);
            }
            set 
            {
                SetValue(InkEffectBrushProperty, value);
            }
        }

        private static void OnInkEffectBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBox ).OnInkEffectBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// The old and new values are not used here. Each selected container is told to refresh its
        /// ellipse brush. ContainerFromItem returns null for items whose container has not been
        /// generated yet, for example before the drop-down has ever opened, and the null check
        /// skips those items.
        /// </summary>
        protected virtual void OnInkEffectBrushChanged( Brush oldValue, Brush newValue )
        {
            foreach( var itemObject in Items )
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;
                if( comboBoxItem != null && comboBoxItem.IsSelected )
                {
                    comboBoxItem.UpdateEllipseBrush();
                }
            }
        }

        public double InkEffectOpacity
        {
            get
            {
                return ( double )GetValue( InkEffectOpacityProperty );
            }
            set
            {
                SetValue( InkEffectOpacityProperty, value );
            }
        }

        private static void OnInkEffectOpacityChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBox ).OnInkEffectOpacityChanged( ( double )e.OldValue, ( double )e.NewValue );
        }

        /// <summary>
        /// Uses the same scan as the brush handler, but refreshes only the ellipse opacity of the
        /// selected containers.
        /// </summary>
        protected virtual void OnInkEffectOpacityChanged( double oldValue, double newValue )
        {
            foreach( var itemObject in Items )
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;
                if( comboBoxItem != null && comboBoxItem.IsSelected )
                {
                    comboBoxItem.UpdateEllipseOpacity();
                }
            }
        }

        public bool IsInkEffectActive
        {
            get
            {
                return ( bool )GetValue( IsInkEffectActiveProperty );
            }
            set
            {
                SetValue( IsInkEffectActiveProperty, value );
            }
        }

        private static void OnIsInkEffectActiveChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBox ).OnIsInkEffectActiveChanged( ( bool )e.OldValue, ( bool )e.NewValue );
        }

        /// <summary>
        /// Uses the same scan again, so only generated, selected containers are told to update
        /// their active state.
        /// </summary>
        protected virtual void OnIsInkEffectActiveChanged( bool oldValue, bool newValue )
        {
            foreach( var itemObject in Items )
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;
                if( comboBoxItem != null && comboBoxItem.IsSelected )
                {
                    comboBoxItem.UpdateIsInkEffectActive();
                }
            }
        }

        public bool IsUsingFadeAnimation
        {
            get
            {
                return (bool)GetValue(IsUsingFadeAnimationProperty);
            }
            set
            {
                SetValue(IsUsingFadeAnimationProperty, value);
            }
        }

        public Brush LineBrush
        {
            get
            {
                return (Brush)GetValue(LineBrushProperty);
            }
            set
            {
                SetValue(LineBrushProperty, value);
            }
        }

        public Brush LineFocusBrush
        {
            get
            {
                return (Brush)GetValue(LineFocusBrushProperty);
            }
            set
            {
                SetValue(LineFocusBrushProperty, value);
            }
        }

        /// <summary>
        /// Only Enter in an editable combo box is intercepted. If a container is animating, the key
        /// is dropped and base handling never runs. Otherwise the first selected container that can
        /// start its ellipse gets the key event, and the method returns before base, so ComboBox's
        /// own Enter handling is skipped. Any other key, or a non-editable box, goes straight to
        /// base.
        /// </summary>
        protected override void OnPreviewKeyDown( KeyEventArgs e )
        {
            if( IsEditable && e.Key == Key.Enter )
            {
                // Prevent KeyDown to run if there is a ComboBoxItem animating
                if( IsAnyComboBoxItemAnimating() )
                {
                    return;
                }

                foreach( var itemObject in Items )
                {
                    var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;

                    if( comboBoxItem != null && comboBoxItem.IsSelected && comboBoxItem.CanStartEllipseAnimation() )
                    {
                        comboBoxItem.StartEllipseAnimationFromKeyboard( e ); 
                        return;
                    }
                }
            }

            base.OnPreviewKeyDown( e );
        }

        /// <summary>
        /// Every key, not only Enter, is dropped while any generated container is animating, so
        /// selection cannot move during an ellipse animation.
        /// </summary>
        protected override void OnKeyDown( KeyEventArgs e )
        {
            // Prevent KeyDown to run if there is a ComboBoxItem animating
            if( IsAnyComboBoxItemAnimating() )
            {
                return;
            }

            base.OnKeyDown( e );
        }

        /// <summary>
        /// Each container generated for a plain item is a MaterialComboBoxItem, so the casts in the
        /// scanning loops succeed for generated containers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MaterialComboBoxItem();
        }

        /// <summary>
        /// A MaterialComboBoxItem added directly to Items is used as its own container. Any other
        /// item, for example the string "A", is wrapped in a new MaterialComboBoxItem from
        /// GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride( object item )
        {
            return item is MaterialComboBoxItem;
        }
        
        /// <summary>
        /// Gives UI automation clients a ComboBoxAutomationPeer built on this control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ComboBoxAutomationPeer( this );
        }

        /// <summary>
        /// A linear scan that stops at the first generated container reporting IsAnimating. It
        /// returns false when Items is empty or when no container has been generated yet. It is
        /// called on every key press, so its cost grows with the item count.
        /// </summary>
        internal bool IsAnyComboBoxItemAnimating()
        {
            foreach( var itemObject in this.Items )
            {
                MaterialComboBoxItem comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;

                if( comboBoxItem != null && comboBoxItem.IsAnimating() )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calls RemoveEllipse on every generated container except the one passed in. Passing null
        /// matches no container, so the ellipse is removed from all of them. Items without a
        /// generated container are skipped.
        /// </summary>
        internal void RemoveEllipseOnOtherItems( MaterialComboBoxItem currentComboBoxItem )
        {
            foreach( var itemObject in Items )
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;

                if( comboBoxItem != null && comboBoxItem != currentComboBoxItem )
                {
                    comboBoxItem.RemoveEllipse();
                }
            }
        }

        /// <summary>
        /// Sets Focusable on every generated container except the given one, using the same rules
        /// as RemoveEllipseOnOtherItems. A container generated after this call does not get the
        /// value.
        /// </summary>
        internal void SetOtherItemsFocusable( bool isFocusable, MaterialComboBoxItem currentComboBoxItem )
        {
            foreach( var itemObject in Items )
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromItem( itemObject ) as MaterialComboBoxItem;

                if( comboBoxItem != null && comboBoxItem != currentComboBoxItem )
                {
                    comboBoxItem.Focusable = isFocusable;
                }
            }
        }

        public MaterialAccentEnum MaterialAccent
        {
            get
            {
                return ( MaterialAccentEnum )GetValue( MaterialAccentProperty );
            }
            set
            {
                SetValue( MaterialAccentProperty, value );
            }
        }

        private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBox ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
        }

        /// <summary>
        /// Maps the new accent to a brush through DefaultMaterialBrushes and applies it with
        /// SetCurrentValue. Unlike SetValue, this leaves any binding or style setter on that
        /// property in place. The old value is ignored.
        /// </summary>
        protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
        {
            SetCurrentValue( MaterialListBox.MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
        }

        public Brush MaterialAccentBrush
        {
            get
            {
                return ( Brush )GetValue( MaterialAccentBrushProperty );
            }
            set
            {
                SetValue( MaterialAccentBrushProperty, value );
            }
        }

        private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( d as MaterialComboBox ).OnMaterialAccentBrushChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
        }

        /// <summary>
        /// Derives the foreground from the new accent brush through
        /// DefaultMaterialBrushes.GetMaterialForeground and applies it with SetCurrentValue. An
        /// explicitly set MaterialForeground is therefore overwritten whenever the accent brush
        /// changes.
        /// </summary>
        protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
        {
            SetCurrentValue( MaterialListBoxItem.MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
        }

        public Brush MaterialForeground
        {
            get
            {
                return ( Brush )GetValue( MaterialForegroundProperty );
            }
            set
            {
                SetValue( MaterialForegroundProperty, value );
            }
        }
    }
}
