/*
 * Wraps an MDI child form as a tab in a tab strip. The tab text follows the form's text, and the
 * tab image comes from the form's icon. Dispose unhooks the text handler and drops the form
 * reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabStrip;

namespace Xceed.DockingWindows.TabbedMdi
{
  /// <summary>
  /// This class is used to wrap MDI child form into tabStrip's tab
  /// </summary>
  internal class MdiChildTab : Tab, IDisposable
  {
    private static readonly Size c_formImageSize = new Size(16, 16);

    private Form m_mdiChild;
    public Form MdiChild
    {
      get
      { 
        return this.m_mdiChild;
      }
    }

    public MdiChildTab( Form mdiChild, Xceed.DockingWindows.TabStrip.TabStrip tabStrip )
      : base( tabStrip )
    {
      if( mdiChild == null )
      {
        throw new ArgumentNullException( "mdiChild can't be NULL" );
      }

      this.m_mdiChild = mdiChild;
      this.m_mdiChild.TextChanged += new EventHandler( this.OnMdiChildTextChanged );

      this.Text = m_mdiChild.Text;
    }

    private void OnMdiChildTextChanged( Object sender, EventArgs e )
    {
      this.Text = this.m_mdiChild.Text;
    }

    public void RefreshFormImage()
    {
      // The icon is converted to a bitmap and scaled to a fixed 16 by 16 size, and a new bitmap is
      // made on each call.
      this.Image = new Bitmap( this.MdiChild.Icon.ToBitmap(), c_formImageSize );
    }

    protected override Font GetFontToPaint()
    {
      // Tabs in the selected group paint with the base font; other tabs use a font built from the
      // strip's own font and style.
      if( ((TabbedMdiTabStrip)this.TabStrip).Group.IsSelected )
        return base.GetFontToPaint();

      return new Font( this.TabStrip.Font, this.TabStrip.Font.Style );
    }

    #region IDisposable Members

    public void Dispose()
    {
      this.m_mdiChild.TextChanged -= new EventHandler( this.OnMdiChildTextChanged );
      this.m_mdiChild = null;
    }

    #endregion
  }
}
