/*
 * Shows a caller-supplied ContentControl in a MessageBox-style container window, with no icon and
 * no Apply hook. A single Show can open the window modelessly or modally and can place it at a
 * given screen point. The content reaches the template's ContentArea presenter in OnApplyTemplate.
 * Hide closes the container only while the showing flag is set.
 */
namespace Xceed.Wpf.Toolkit
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  public class FloatingMessageBoxNoImage : MessageBox
  {
    private const string PART_ContentArea = "ContentArea";
    private bool _bWindowIsShowing;
    ContentControl _content;
    ContentPresenter _contentArea;

    static FloatingMessageBoxNoImage()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
        typeof(FloatingMessageBoxNoImage),
        new FrameworkPropertyMetadata(typeof(FloatingMessageBoxNoImage)));
    }

    public bool IsWindowShowing
    {
      get
      {
        return _bWindowIsShowing;
      }
    }

    /// <summary>
    /// The presenter takes the content stored at initialization, so Initialize must run before the
    /// template is applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      _contentArea = this.GetTemplateChild(PART_ContentArea) as ContentPresenter;
      if (_contentArea != null)
      {
        _contentArea.Content = _content;
      }
    }

    protected void InitializeFloatingMessageBoxNoImage(
      Window owner,
      ContentControl cc,
      double width,
      double height,
      string caption,
      MessageBoxButton button,
      MessageBoxImage iconType)
    {
      InitializeMessageBox(owner, string.Empty,
         caption, button, iconType, MessageBoxResult.OK);

      _content = cc;
      // A null cc throws here; width and height size the content, not the window.
      _content.Width = width;
      _content.Height = height;
    }

    protected override Window CreateContainer()
    {
      return base.CreateContainer();
    }

    /// <summary>
    /// By default the window is modeless and keeps the container's own start position.
    /// </summary>
    public static FloatingMessageBoxNoImage Show(
        ContentControl content,
        double width,
        double height,
        string caption,
        MessageBoxButton mbb,
        bool bShowModal = false,
        Nullable<Point> screenPos = null)
    {
      FloatingMessageBoxNoImage imb = new FloatingMessageBoxNoImage();
      imb.InitializeFloatingMessageBoxNoImage(null,
        content,
        width,
        height,
        caption,
        mbb,
        MessageBoxImage.None);

      imb.Visibility = System.Windows.Visibility.Visible;
      imb.CreateContainer();
      // X goes to Left and Y to Top, in device-independent units, before the container is
      // shown.
      if (screenPos != null)
      {
        // Without Manual, WPF ignores Top and Left and centres or places the window by its startup
        // rule.
        imb.Container.WindowStartupLocation = WindowStartupLocation.Manual;
        imb.Container.Top = screenPos.Value.Y;
        imb.Container.Left = screenPos.Value.X;
      }
      // Set before showing because ShowDialog blocks, so a Hide called while the modal window is
      // open still finds the flag true and closes it.
      imb._bWindowIsShowing = true;
      if (bShowModal)
      {
        imb.Container.ShowDialog();
        // Runs only after the modal window closes, so a later Hide does nothing.
        imb._bWindowIsShowing = false;
      }
      else
        imb.Container.Show();
      // On the modal path the caller gets the instance only after the window has already closed.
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

      Container.Close();

      _bWindowIsShowing = false;
    }
  }
}
