/*
 * Attached AutoTooltip property for InputBase controls: when set to true, the control's Text
 * becomes its tooltip whenever the measured text is wider than the control, and the tooltip is
 * cleared otherwise. Enabling computes once, then re-runs the check on every SizeChanged and every
 * Text value change; disabling detaches both. If the control has no width yet, the check is
 * deferred to the next LayoutUpdated, with a private pending flag keeping at most one deferred
 * handler per control.
 */
using Xceed.Wpf.Toolkit.Primitives;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Utilities
{
  public class InputBaseUtils
  {
    #region Additionnal Tooltip Properties
    public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached( "AutoTooltip", typeof( Boolean ), typeof( InputBaseUtils ), new PropertyMetadata( false, OnAutoTooltipPropertyChanged ) );

    /// <summary>
    /// Per-control flag that is set while a deferred LayoutUpdated check is subscribed.
    /// </summary>
    private static readonly DependencyProperty AutoTooltipPendingProperty = DependencyProperty.RegisterAttached( "AutoTooltipPending", typeof( Boolean ), typeof( InputBaseUtils ), new PropertyMetadata( false ) );

    public static Boolean GetAutoTooltip( DependencyObject obj )
    {
      return ( Boolean )obj.GetValue( AutoTooltipProperty );
    }

    public static void SetAutoTooltip( DependencyObject obj, Boolean value )
    {
      obj.SetValue( AutoTooltipProperty, value );
    }

    /// <summary>
    /// Only InputBase targets react; on other objects the value is stored but does nothing.
    /// </summary>
    private static void OnAutoTooltipPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      InputBase inputBase = d as InputBase;
      if( inputBase == null )
      {
        return;
      }

      if( e.NewValue.Equals( true ) )
      {
        ComputeAutoTooltip( inputBase );
        inputBase.SizeChanged += new SizeChangedEventHandler( InputBase_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( InputBase.TextProperty, typeof( InputBase ) );
        if( textProperty != null )
        {
          textProperty.AddValueChanged( inputBase, InputBase_TextChanged );
        }
      }
      else
      {
        // Removing with a fresh delegate works because delegates to the same static method compare
        // equal.
        inputBase.SizeChanged -= new SizeChangedEventHandler( InputBase_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( InputBase.TextProperty, typeof( InputBase ) );
        if( textProperty != null )
        {
          textProperty.RemoveValueChanged( inputBase, InputBase_TextChanged );
        }
      }
    }

    private static void InputBase_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      ComputeAutoTooltip( sender as InputBase );
    }

    private static void InputBase_TextChanged( object sender, EventArgs e )
    {
      ComputeAutoTooltip( sender as InputBase );
    }

    private static void ComputeAutoTooltip( InputBase inputBase )
    {
      if( inputBase == null )
      {
        return;
      }

      Size textBounds = MeasureString( inputBase );

      // For example, ActualWidth 80 and a measured width of 120 show Text as the tooltip, while
      // ActualWidth 150 clears it.
      if( inputBase.ActualWidth > 0 )
      {
        if( inputBase.ActualWidth < textBounds.Width )
        {
          ToolTipService.SetToolTip( inputBase, inputBase.Text );
        }
        else
        {
          ToolTipService.SetToolTip( inputBase, null );
        }
      }
      else
      {
        // A width of 0 defers the check to the next layout pass; the flag stops repeated calls
        // from queuing more handlers.
        if( ( Boolean )inputBase.GetValue( AutoTooltipPendingProperty ) )
        {
          return;
        }
        inputBase.SetValue( AutoTooltipPendingProperty, true );
        EventHandler computeWhenReadyMethod = null;
        computeWhenReadyMethod = delegate( object ds, EventArgs de )
        {
            // Unsubscribes itself and clears the flag before recomputing, so a still-zero width
            // can queue a fresh handler.
            inputBase.LayoutUpdated -= computeWhenReadyMethod;
          inputBase.ClearValue( AutoTooltipPendingProperty );
          ComputeAutoTooltip( inputBase );
        };
        inputBase.LayoutUpdated += computeWhenReadyMethod;
      }
    }

    private static Size MeasureString( InputBase inputBase )
    {
      // Null Text measures as 0 by 0, which never exceeds a positive ActualWidth, so the tooltip
      // gets cleared.
      if( inputBase == null || inputBase.Text == null )
      {
        return new Size();
      }

      // Measured as one left-to-right line in the control's font family, style, weight, stretch
      // and size; the brush does not affect the size.
      FormattedText ft = new FormattedText( inputBase.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface( inputBase.FontFamily, inputBase.FontStyle, inputBase.FontWeight, inputBase.FontStretch ), inputBase.FontSize, Brushes.Black );

      return new Size( ft.Width, ft.Height );
    }
    #endregion //Additionnal Tooltip Properties
  }
}
