/*
 * Attached AutoTooltip property for TextBlocks: enabling it switches trimming to character
 * ellipsis and, when the text is wider than the block, shows the full Text as the tooltip and, for
 * non-wrapping blocks, fades out the right edge with an opacity mask. The check runs on enable, on
 * SizeChanged and on each Text change. Until the block has an adorner layer and is wider than 35
 * units, the check is deferred to LayoutUpdated, with the pending delegate kept in a private
 * attached property so that a newer deferral replaces the older one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Documents;

namespace Xceed.Wpf.Toolkit.Utilities
{
  public class TextBlockUtils
  {
    #region Additionnal Tooltip Properties
    public static readonly DependencyProperty AutoTooltipProperty = DependencyProperty.RegisterAttached( "AutoTooltip", typeof( Boolean ), typeof( TextBlockUtils ), new PropertyMetadata( false, OnAutoTooltipPropertyChanged ) );

    public static Boolean GetAutoTooltip( DependencyObject obj )
    {
      return ( Boolean )obj.GetValue( AutoTooltipProperty );
    }

    public static void SetAutoTooltip( DependencyObject obj, Boolean value )
    {
      obj.SetValue( AutoTooltipProperty, value );
    }

    private static void OnAutoTooltipPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TextBlock textBlock = d as TextBlock;
      if( textBlock == null )
      {
        return;
      }

      if( e.NewValue.Equals( true ) )
      {
        // Set only on enable; turning the property off leaves trimming and any opacity mask as
        // they are.
        textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
        ComputeAutoTooltip( textBlock );
        textBlock.SizeChanged += new SizeChangedEventHandler( TextBlock_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( TextBlock.TextProperty, typeof( TextBlock ) );
        if( textProperty != null )
        {
          textProperty.AddValueChanged( textBlock, TextBlock_TextChanged );
        }
      }
      else
      {
        textBlock.SizeChanged -= new SizeChangedEventHandler( TextBlock_SizeChanged );
        DependencyPropertyDescriptor textProperty = DependencyPropertyDescriptor.FromProperty( TextBlock.TextProperty, typeof( TextBlock ) );
        if( textProperty != null )
        {
          textProperty.RemoveValueChanged( textBlock, TextBlock_TextChanged );
        }
      }
    }

    private static void TextBlock_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      ComputeAutoTooltip( sender as TextBlock );
    }

    private static void TextBlock_TextChanged( object sender, EventArgs e )
    {
      ComputeAutoTooltip( sender as TextBlock );
    }

    /// <summary>
    /// Holds the LayoutUpdated handler currently waiting to recompute, or null when none is queued.
    /// </summary>
    private static readonly DependencyProperty PendingComputeProperty = DependencyProperty.RegisterAttached( "PendingCompute", typeof( EventHandler ), typeof( TextBlockUtils ), new PropertyMetadata( null ) );

    private static void ComputeAutoTooltip( TextBlock textBlock )
    {
      if( textBlock == null )
      {
        return;
      }

      // If the Text property is null, Empty, or if the TextBlock is not in
      // the visual tree, we shouldn't apply the FadeOutMask.
      if( string.IsNullOrEmpty( textBlock.Text ) )
      {
        // Empty or null text clears both tooltip and mask right away, without waiting for layout.
        ToolTipService.SetToolTip( textBlock, null );
        textBlock.OpacityMask = null;
        return;
      }

      // We check if the TextBlock is in the visual tree.
      if( ( AdornerLayer.GetAdornerLayer( textBlock ) != null ) && (textBlock.ActualWidth>35) )
      {
        // Since the rendered size of the textBlock is not reliable, we compute the approx
        // size of the text, taking into account the properties that might change it.
        Size textBounds = MeasureString( textBlock );

        // For example, ActualWidth 100 and a measured width of 140 show the tooltip; a measured
        // width of 90 clears both tooltip and mask.
        if( textBlock.ActualWidth < textBounds.Width )
        {
          ToolTipService.SetToolTip( textBlock, textBlock.Text );
          // Wrapping text keeps the tooltip but gets no fade mask.
          if (textBlock.TextWrapping == TextWrapping.NoWrap)
          {
            ApplyFadeOutMask(textBlock);
          }
        }
        else
        {
          ToolTipService.SetToolTip( textBlock, null );
          textBlock.OpacityMask = null;
        }
      }
      else
      {
        EventHandler pendingMethod = textBlock.GetValue( PendingComputeProperty ) as EventHandler;
        if( pendingMethod != null )
        {
          textBlock.LayoutUpdated -= pendingMethod;
        }
        EventHandler computeWhenReadyMethod = null;
        computeWhenReadyMethod = delegate( object ds, EventArgs de )
        {
          // Detaches itself and clears the stored handler before recomputing; if the block is
          // still not ready, the recompute queues a new handler.
          textBlock.LayoutUpdated -= computeWhenReadyMethod;
          textBlock.ClearValue( PendingComputeProperty );
          ComputeAutoTooltip( textBlock );
        };
        // The earlier pending delegate, if any, is removed above, so only one stays subscribed.
        textBlock.LayoutUpdated -= computeWhenReadyMethod;
        // Stored so that the next deferral, or the handler itself, can find and detach it.
        textBlock.SetValue( PendingComputeProperty, computeWhenReadyMethod );
        textBlock.LayoutUpdated += computeWhenReadyMethod;
      }
    }

    /// <summary>
    /// Callers reach here only with non-empty Text; it is measured as one left-to-right line in the
    /// block's font settings.
    /// </summary>
    private static Size MeasureString( TextBlock textBlock )
    {
      if( textBlock == null )
      {
        return new Size();
      }

      FormattedText ft = new FormattedText( textBlock.Text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface( textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch ), textBlock.FontSize, Brushes.Black );

      return new Size( ft.Width, ft.Height );
    }

    /// <summary>
    /// The mask is opaque up to 35 units before the right edge and fades to transparent at it; for
    /// example, ActualWidth 200 gives a gradient from x 165 to x 200.
    /// </summary>
    private static void ApplyFadeOutMask( TextBlock textBlock )
    {
      if( textBlock == null )
      {
        return;
      }

      // In anticipation of a fade-out effect, apply the mask to the textBlock
      var brush = new LinearGradientBrush( new GradientStopCollection( new[] { 
                    new GradientStop( Colors.Black, 0 ), 
                    new GradientStop( Colors.Transparent, 1 ) } ),
                    new Point( textBlock.ActualWidth - 35, 0 ),
                    new Point( textBlock.ActualWidth, 0 ) );

      // Absolute mapping makes the gradient points element coordinates rather than fractions of
      // the bounds, so the fade stays 35 units wide at any width.
      brush.MappingMode = BrushMappingMode.Absolute;

      textBlock.OpacityMask = brush;
    }
    #endregion //Additionnal Tooltip Properties
  }
}
