/*
 * Shows a caller-supplied ContentControl inside a MessageBox-style dialog that opens in its own
 * container window without blocking the caller. Each static Show overload creates an instance and
 * stores the content and its size through InitializeFloatingMessageBox. It then creates and shows
 * the container and returns the instance so the caller can later call Hide. When the template is
 * applied, OnApplyTemplate moves the stored content into the ContentArea presenter and hooks the
 * Yes button so that a button labelled "Apply" runs NotifyApply. _bWindowIsShowing is set by Show
 * and cleared by Hide.
 */
namespace Xceed.Wpf.Toolkit
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  public class FloatingMessageBox : MessageBox
  {
    /// <summary>
    /// Name of the template part that receives the hosted content.
    /// </summary>
    private const string PART_ContentArea = "ContentArea";
    /// <summary>
    /// True from Show until Hide; IsWindowShowing reports it and Hide uses it to ignore repeated
    /// calls.
    /// </summary>
    private bool _bWindowIsShowing;
    /// <summary>
    /// Kept until OnApplyTemplate can hand it to the presenter, because the template is usually
    /// applied only after initialization.
    /// </summary>
    ContentControl _content;
    ContentPresenter _contentArea;

    static FloatingMessageBox()
    {
      // Makes WPF look up a default style keyed by this type instead of the base MessageBox style.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
        typeof(FloatingMessageBox),
        new FrameworkPropertyMetadata(typeof(FloatingMessageBox)));
    }

    public bool IsWindowShowing
    {
      get
      {
        return _bWindowIsShowing;
      }
    }

    private Button GetMessageBoxButton(string name)
    {
      return this.GetTemplateChild(name) as Button;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // If the template has no ContentPresenter with this name, the content is simply not shown
      // and no exception is thrown.
      _contentArea = this.GetTemplateChild(PART_ContentArea) as ContentPresenter;
      if (_contentArea != null)
      {
        _contentArea.Content = _content;
      }

      // Hook up the apply button to an action the client provides
      Button YesAsApplyBtn = GetMessageBoxButton(PART_YesButton);
      // The handler is attached each time the template is applied; if the template lacks this
      // part, the Apply behaviour is absent.
      if (YesAsApplyBtn != null)
      {
        YesAsApplyBtn.Click += YesAsApplyBtn_Click;
      }
    }

    /// <summary>
    /// Optional callback; when it is null an "Apply" click is still marked handled, but nothing
    /// runs.
    /// </summary>
    public System.Action NotifyApply;
    /// <summary>
    /// The caller of this control can overwrite the text that shows up in the dialog, thus the show
    /// up value of Yes must be tested with .Content.ToString()
    /// </summary>
    void YesAsApplyBtn_Click(object sender, RoutedEventArgs e)
    {
      Button YesAsApplyBtn = sender as Button;
      // Exact, case-sensitive match, so labels such as "apply" or "Yes" leave the click unhandled.
      if ( (YesAsApplyBtn.Content != null) && (YesAsApplyBtn.Content.ToString() == "Apply") )
      {
        if (NotifyApply != null)
          NotifyApply();
        // Stops the routed Click from reaching handlers further along its route.
        e.Handled = true;
      }
    }

    protected void InitializeFloatingMessageBox(
      Window owner,
      ContentControl cc, 
      double width,
      double height,
      string caption,
      MessageBoxButton button,
      MessageBoxImage iconType)
    {
      // The message text is empty because the hosted content supplies the body; OK is the default
      // result.
      InitializeMessageBox(owner, string.Empty,
         caption, button, iconType, MessageBoxResult.OK);

      _content = cc;
      // The size is applied to the content, not to the window, and a null cc throws here.
      _content.Width = width;
      _content.Height = height;
    }

    protected override Window CreateContainer()
    {
      return base.CreateContainer();
    }

    public static FloatingMessageBox Show(ContentControl content, double width, double height, string caption, MessageBoxImage iconType)
    {
      FloatingMessageBox imb = new FloatingMessageBox();
      imb.InitializeFloatingMessageBox(null,
        content,
        width,
        height,
        caption,
        MessageBoxButton.OK,
        iconType);

      imb.Visibility = System.Windows.Visibility.Visible;
      // Container is created here and must exist before Show, Top/Left or Hide use it.
      imb.CreateContainer();
      // Show rather than ShowDialog, so this returns at once while the window stays open.
      imb.Container.Show();
      imb._bWindowIsShowing = true;
      return imb;
    }

    public static FloatingMessageBox Show(ContentControl content, double width, double height, string caption, MessageBoxButton mbb)
    {
      // Same sequence as the other overload, but the caller picks the buttons and no icon is
      // shown.
      FloatingMessageBox imb = new FloatingMessageBox();
      imb.InitializeFloatingMessageBox(null,
        content,
        width,
        height,
        caption,
        mbb,
        MessageBoxImage.None);

      imb.Visibility = System.Windows.Visibility.Visible;
      imb.CreateContainer();
      imb.Container.Show();
      imb._bWindowIsShowing = true;

      return imb;
    }

    /// <summary>
    /// Closes the container; the flag makes a repeated call do nothing.
    /// </summary>
    public void Hide()
    {
      // not handing if Hide() is called twice, so protecting with a sentential
      if (!_bWindowIsShowing)
        return;

      // A Hide before any Show never reaches this line, because the flag is still false.
      Container.Close();

      _bWindowIsShowing = false;
    }
  }
}
