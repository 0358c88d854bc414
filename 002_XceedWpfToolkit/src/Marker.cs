/*
 * A templated content control that marks a value on a gauge with an angle and a position. Angle
 * and Position have internal setters, so only code in this assembly places a marker, while Value
 * is public. Each change to Value goes through the static callback to the overridable instance
 * handler, which raises the bubbling ValueChanged routed event. The static constructor registers
 * the properties and the event, and points the default style key at Marker so that its theme style
 * applies.
 */
using System.Windows.Controls;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
  public class Marker : ContentControl
  {
    public static readonly DependencyProperty AngleProperty;

    public static readonly DependencyProperty PositionProperty;

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(double), typeof(Marker), 
        new FrameworkPropertyMetadata(0.0, OnValueChanged));

    public static readonly RoutedEvent ValueChangedEvent;


    static Marker()
    {
      AngleProperty = DependencyProperty.Register(
        "Angle", typeof(double), typeof(Marker), new FrameworkPropertyMetadata(0.0D));

      PositionProperty = DependencyProperty.Register(
        "Position", typeof(Point), typeof(Marker)
      );


      ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Marker));
      DefaultStyleKeyProperty.OverrideMetadata(typeof(Marker), new FrameworkPropertyMetadata(typeof(Marker)));
    }

    public Marker()
      :base()
    {
        Licenser.VerifyLicense();
    }

    public double Angle
    {
      get { return (double)GetValue(AngleProperty); }
      internal set { SetValue(AngleProperty, value); }
    }

    public Point Position
    {
      get { return (Point)GetValue(PositionProperty); }
      internal set { SetValue(PositionProperty, value); }
    }

    public double Value
    {
      get { return (double)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// WPF calls this only when the effective value really changes, so setting the same Value again
    /// raises no event.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((Marker)d).OnValueChanged(e);
    }

    /// <summary>
    /// A subclass can override this to react to a new value, but it must call the base method to
    /// keep the routed event.
    /// </summary>
    protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs e)
    {
      this.RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
    }

    // Provide CLR accessors for the event
    public event RoutedEventHandler ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }
  }
}
