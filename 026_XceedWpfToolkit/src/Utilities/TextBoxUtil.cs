/*
 * Attached AutoTooltip property for TextBoxes: when true, the box's Text becomes its tooltip while
 * its measured width exceeds the box's ActualWidth, and the tooltip is removed otherwise. The
 * check runs on enable, on SizeChanged and on each Text value change, and disabling detaches both
 * handlers; a box with no width yet defers the check to LayoutUpdated, guarded by a private
 * pending flag.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.Utilities
{
  public class TextBoxUtil
  {
    #region Additionnal Tooltip Properties

    public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached( "AutoTooltip", typeof( Boolean ), typeof( TextBoxUtil ), new PropertyMetadata( false, OnAutoTooltipPropertyChanged ) );

    private static readonly DependencyProperty AutoTooltipPendingProperty = DependencyProperty.RegisterAttached( "AutoTooltipPending", typeof( Boolean ), typeof( TextBoxUtil ), new PropertyMetadata( false ) );

    public static Boolean GetAutoTooltip( DependencyObject obj )
    {
      return ( Boolean )obj.GetValue( AutoTooltipProperty );
    }

    public static void SetAutoTooltip( DependencyObject obj, Boolean value )
    {
      obj.SetValue( AutoTooltipProperty, value );
    }

    /// <summary>
    /// Non-TextBox targets are ignored; the callback only runs when the value actually changes, so
    /// enabling twice does not subscribe twice.
    /// </summary>
    private static void OnAutoTooltipPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TextBox textBox = d as TextBox;
      if( textBox == null )
      {
        return;
      }

      if( e.NewValue.Equals( true ) )
      {
        ComputeAutoTooltip( textBox );
        textBox.SizeChanged += new SizeChangedEventHandler( TextBox_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( TextBox.TextProperty, typeof( TextBox ) );
        if( textProperty != null )
        {
          textProperty.AddValueChanged( textBox, TextBox_TextChanged );
        }
      }
      else
      {
        // A new delegate to the same static handler compares equal, so this removal finds the one
        // added on enable.
        textBox.SizeChanged -= new SizeChangedEventHandler( TextBox_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( TextBox.TextProperty, typeof( TextBox ) );
        if( textProperty != null )
        {
          textProperty.RemoveValueChanged( textBox, TextBox_TextChanged );
        }
      }
    }

    private static void TextBox_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      ComputeAutoTooltip( sender as TextBox );
    }

    private static void TextBox_TextChanged( object sender, EventArgs e )
    {
      ComputeAutoTooltip( sender as TextBox );
    }

    /// <summary>
    /// Measures first, then compares against ActualWidth, or waits for layout when the box has no
    /// width.
    /// </summary>
    private static void ComputeAutoTooltip( TextBox textBox )
    {
      if( textBox == null )
      {
        return;
      }

      Size textBounds = MeasureString( textBox );

      if( textBox.ActualWidth > 0 )
      {
        // For example, a 60-wide box holding text that measures 95 gets the tooltip; at 120 wide
        // the tooltip is set to null.
        if( textBox.ActualWidth < textBounds.Width )
        {
          ToolTipService.SetToolTip( textBox, textBox.Text );
        }
        else
        {
          ToolTipService.SetToolTip( textBox, null );
        }
      }
      else
      {
        // Self-removing one-shot handler, one pending at a time; if the width is still 0 it
        // re-subscribes for the next pass.
        if( ( Boolean )textBox.GetValue( AutoTooltipPendingProperty ) )
        {
          return;
        }
        // Set before subscribing, so calls that arrive before the next layout pass return early.
        textBox.SetValue( AutoTooltipPendingProperty, true );
        EventHandler computeWhenReadyMethod = null;
        computeWhenReadyMethod = delegate( object ds, EventArgs de )
        {
          textBox.LayoutUpdated -= computeWhenReadyMethod;
          textBox.ClearValue( AutoTooltipPendingProperty );
          ComputeAutoTooltip( textBox );
        };
        textBox.LayoutUpdated += computeWhenReadyMethod;
      }
    }

    private static Size MeasureString( TextBox textBox )
    {
      if( textBox == null )
      {
        return new Size();
      }

      // One left-to-right line in the box's font family, style, weight, stretch and size, measured
      // without regard to wrapping.
      FormattedText ft = new FormattedText( textBox.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface( textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch ), textBox.FontSize, Brushes.Black );

      return new Size( ft.Width, ft.Height );
    }

    #endregion //Additionnal Tooltip Properties
  }
}
