/*
 * Extends ListBox into a material-styled list whose generated containers are MaterialListBoxItem,
 * and holds ink-effect and accent settings that are pushed out to items when they change. Each
 * property change goes from a static callback to a virtual overload. That overload walks Items and
 * calls an update method on the matching MaterialListBoxItem entries. Ink changes reach only
 * selected entries, while accent-brush changes reach all of them. As in the other material
 * controls, MaterialAccent drives MaterialAccentBrush, which drives MaterialForeground, through
 * SetCurrentValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.Core.Input;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xceed.Wpf.Toolkit.MaterialControls;
using Xceed.Wpf.Toolkit.MvvmGalaSoft.Messaging;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialListBox : ListBox, IMaterialBrushes
  {
    #region Constructors

    static MaterialListBox()
    {
      // The defaults here are no ink brush, full opacity 1.0 and ink active. Unlike the drop-down,
      // each ink property has a change callback that refreshes items.
      InkEffectBrushProperty = MaterialButton.InkEffectBrushProperty.AddOwner( typeof( MaterialListBox ), new UIPropertyMetadata( default( Brush ), OnInkEffectBrushChanged ) );
      InkEffectOpacityProperty = MaterialButton.InkEffectOpacityProperty.AddOwner( typeof( MaterialListBox ), new UIPropertyMetadata( 1.0D, OnInkEffectOpacityChanged ) );
      IsInkEffectActiveProperty = MaterialButton.IsInkEffectActiveProperty.AddOwner( typeof( MaterialListBox ), new UIPropertyMetadata( true, OnIsInkEffectActiveChanged ) );

      MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner(
        typeof( MaterialListBox ),
        new UIPropertyMetadata( DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged ) );

      MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner(
        typeof( MaterialListBox ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ), OnMaterialAccentBrushChanged ) );

      MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner(
        typeof( MaterialListBox ),
        new UIPropertyMetadata( DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

      // Makes the theme style keyed on MaterialListBox apply instead of the plain ListBox style.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialListBox ), new FrameworkPropertyMetadata( typeof( MaterialListBox ) ) );
    }

    public MaterialListBox()
    {
      Licenser.VerifyLicense();
    }

    #endregion

    #region InkEffectBrush

    public static readonly DependencyProperty InkEffectBrushProperty;

    public System.Windows.Media.Brush InkEffectBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )GetValue( InkEffectBrushProperty );
      }
      set
      {
        SetValue( InkEffectBrushProperty, value );
      }
    }

    private static void OnInkEffectBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBox ).OnInkEffectBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// Walks Items rather than the generated containers, so only entries added directly as
    /// MaterialListBoxItem are reached, and unselected ones are skipped. Example: with three such
    /// entries of which one is selected, UpdateEllipseBrush runs once.
    /// </summary>
    protected virtual void OnInkEffectBrushChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
      foreach( var item in this.Items )
      {
        if( item is MaterialListBoxItem )
        {
          var listBoxItem = ( MaterialListBoxItem )item;
          if( listBoxItem.IsSelected )
            listBoxItem.UpdateEllipseBrush();
        }
      }
    }

    #endregion //InkEffectBrush

    #region InkEffectOpacity

    public static readonly DependencyProperty InkEffectOpacityProperty;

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
      ( d as MaterialListBox ).OnInkEffectOpacityChanged( ( double )e.OldValue, ( double )e.NewValue );
    }

    /// <summary>
    /// Uses the same filter as the brush handler, selected MaterialListBoxItem entries of Items,
    /// and refreshes only their ellipse opacity.
    /// </summary>
    protected virtual void OnInkEffectOpacityChanged( double oldValue, double newValue )
    {
      foreach( var item in this.Items )
      {
        if( item is MaterialListBoxItem )
        {
          var listBoxItem = ( MaterialListBoxItem )item;
          if( listBoxItem.IsSelected )
            listBoxItem.UpdateEllipseOpacity();
        }
      }
    }

    #endregion //InkEffectOpacity

    #region IsInkEffectActive

    public static readonly DependencyProperty IsInkEffectActiveProperty;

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
      ( d as MaterialListBox ).OnIsInkEffectActiveChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    /// <summary>
    /// Uses the same selected-only filter; each matching item re-reads the ink-active setting
    /// through UpdateIsInkEffectActive.
    /// </summary>
    protected virtual void OnIsInkEffectActiveChanged( bool oldValue, bool newValue )
    {
      foreach( var item in this.Items )
      {
        if( item is MaterialListBoxItem )
        {
          var listBoxItem = ( MaterialListBoxItem )item;

          if( listBoxItem.IsSelected )
            listBoxItem.UpdateIsInkEffectActive();
        }
      }
    }

    #endregion //IsInkEffectActive

    #region Overrides

    /// <summary>
    /// Every data item that is not already a container gets wrapped in a new MaterialListBoxItem,
    /// so items can use the material item behaviour.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new MaterialListBoxItem();
    }

    /// <summary>
    /// An item that already is a MaterialListBoxItem serves as its own container and is not
    /// wrapped; these are the entries the handlers above find directly in Items.
    /// </summary>
    protected override Boolean IsItemItsOwnContainerOverride( Object item )
    {
      return item is MaterialListBoxItem;
    }

    /// <summary>
    /// Supplies the toolkit's own ListBoxAutomationPeer from Core.UIAutomation in place of the
    /// default WPF peer.
    /// </summary>
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Core.UIAutomation.ListBoxAutomationPeer( this );
    }

    #endregion //Overrides

    #region MaterialAccent

    public static readonly DependencyProperty MaterialAccentProperty;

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
      ( d as MaterialListBox ).OnMaterialAccentChanged( ( MaterialAccentEnum )e.OldValue, ( MaterialAccentEnum )e.NewValue );
    }

    /// <summary>
    /// Setting MaterialAccent stores the matching accent brush as the current value, which fires
    /// OnMaterialAccentBrushChanged and so reaches the items as well.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      this.SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    #endregion //MaterialAccent

    #region MaterialAccentBrush

    public static readonly DependencyProperty MaterialAccentBrushProperty;

    public System.Windows.Media.Brush MaterialAccentBrush
    {
      get
      {
        return ( System.Windows.Media.Brush )GetValue( MaterialAccentBrushProperty );
      }
      set
      {
        SetValue( MaterialAccentBrushProperty, value );
      }
    }

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialListBox ).OnMaterialAccentBrushChanged( ( System.Windows.Media.Brush )e.OldValue, ( System.Windows.Media.Brush )e.NewValue );
    }

    /// <summary>
    /// MaterialForeground is recomputed first. Then every MaterialListBoxItem entry in Items,
    /// selected or not, gets UpdateForeground(0).
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( System.Windows.Media.Brush oldValue, System.Windows.Media.Brush newValue )
    {
      this.SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );

      foreach( var item in this.Items )
      {
        var listBoxItem = item as MaterialListBoxItem;

        if( listBoxItem != null )
          listBoxItem.UpdateForeground( 0 );
      }
    }

    #endregion //MaterialAccentBrush

    #region MaterialForeground

    public static readonly DependencyProperty MaterialForegroundProperty;

    public System.Windows.Media.Brush MaterialForeground
    {
      get
      {
        return ( System.Windows.Media.Brush )GetValue( MaterialForegroundProperty );
      }
      set
      {
        SetValue( MaterialForegroundProperty, value );
      }
    }

    #endregion //MaterialForeground
  }
}
