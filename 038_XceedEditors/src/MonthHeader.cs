/*
 * Owns the three buttons of a calendar's month header (title, next and previous) and keeps them
 * wired into the owning WinCalendar. Each button swap goes through a Set*Button method. It unhooks
 * the old button's mouse handlers and removes it from the calendar's Controls, then hooks the new
 * one, makes it non-selectable, adds it and brings it to front. Finally it notifies the calendar
 * through InvokeMonthHeaderChangedInternal. Height is either an explicit value or derived from the
 * calendar's CellHeight. Dispose detaches each button through the same setters before disposing
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
  public sealed class MonthHeader : IDisposable
  {
    /// <summary>
    /// Guards against a second Dispose doing any work.
    /// </summary>
    private bool m_disposed;

    private WinCalendar m_winCalendar;
    private WinButton m_nextButton;
    private WinButton m_previousButton;
    private WinButton m_titleButton;
    /// <summary>
    /// -1 means no explicit height; Height then derives one from the calendar's CellHeight.
    /// </summary>
    private int m_height = -1;

    internal MonthHeader( WinCalendar winCalendar )
    {
      // The calendar must be assigned before the setters run, because they subscribe the
      // calendar's handlers and use its Controls collection.
      m_winCalendar = winCalendar;

      WinButton titleButton = new WinButton( this.GetType() );
      titleButton.ButtonType = new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.User );

      WinButton nextButton = new WinButton( this.GetType() );
      nextButton.ButtonType = new ButtonType( ButtonBackgroundImageType.SpinRight, ButtonImageType.SpinRight );

      WinButton previousButton = new WinButton( this.GetType() );
      previousButton.ButtonType = new ButtonType( ButtonBackgroundImageType.SpinLeft, ButtonImageType.SpinLeft );

      SetTitleButton( titleButton );
      SetNextButton( nextButton );
      SetPreviousButton( previousButton );

      // Colours and widths are applied through the fields, which the setters above have just
      // filled. The title button's width is not fixed here.
      m_previousButton.BackColor = System.Drawing.SystemColors.Control;
      m_nextButton.BackColor = System.Drawing.SystemColors.Control;
      m_titleButton.BackColor = System.Drawing.SystemColors.Control;

      m_nextButton.Width = 11;
      m_previousButton.Width = 11;

    }

    /// <summary>
    /// Each null button argument is replaced by a clone of the template's matching button; non-null
    /// arguments are used as given.
    /// </summary>
    internal MonthHeader( MonthHeader template, WinButton titleButton, WinButton nextButton, WinButton previousButton, WinCalendar winCalendar )
    {
      // Needed when cloning
      m_winCalendar = winCalendar;
      m_height = template.m_height;

      if( titleButton != null )
      {
        this.SetTitleButton( titleButton );
      }
      else
      {
        this.SetTitleButton( (WinButton)( template.m_titleButton.Clone() ) );
      }

      if( nextButton != null )
      {
        this.SetNextButton( nextButton );
      }
      else
      {
        this.SetNextButton( (WinButton)( template.m_nextButton.Clone() ) );
      }

      if( previousButton != null )
      {
        this.SetPreviousButton( previousButton );
      }
      else
      {
        this.SetPreviousButton( (WinButton)( template.m_previousButton.Clone() ) );
      }
    }

    public void Dispose()
    {
      this.Dispose( /*disposing*/true );
    }

    /// <summary>
    /// Each button goes through its setter before disposal, so it is unhooked and removed from the
    /// calendar's Controls first. The fields end up null, so a repeated call finds nothing to
    /// release.
    /// </summary>
    public void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        WinButton nextButton = m_nextButton;
        if( nextButton != null )
        {
          this.SetNextButton( null );
          nextButton.Dispose();
        }

        WinButton previousButton = m_previousButton;
        if( previousButton != null )
        {
          this.SetPreviousButton( null );
          previousButton.Dispose();
        }

        WinButton titleButton = m_titleButton;
        if( titleButton != null )
        {
          this.SetTitleButton( null );
          titleButton.Dispose();
        }
      }

      m_disposed = true;
    }

    /// <summary>
    /// Passing the current button returns early without a change notification. Passing null
    /// detaches the old button and still notifies the calendar. Contains checks keep the button
    /// from being removed when absent or added twice.
    /// </summary>
    internal void SetTitleButton( WinButton value )
    {
      if( m_titleButton == value )
        return;

      if( m_titleButton != null )
      {
        m_titleButton.MouseDown -= new MouseEventHandler( this.m_winCalendar.TitleButton_MouseDown );
        m_titleButton.MouseUp -= new MouseEventHandler( this.m_winCalendar.TitleButton_MouseUp );
        m_titleButton.MouseLeave -= new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( m_winCalendar.Controls.Contains( m_titleButton ) )
        {
          m_winCalendar.Controls.Remove( m_titleButton );
        }
      }

      m_titleButton = value;

      if( m_titleButton != null )
      {
        m_titleButton.CanSelect = false;

        m_titleButton.MouseDown += new MouseEventHandler( this.m_winCalendar.TitleButton_MouseDown );
        m_titleButton.MouseUp += new MouseEventHandler( this.m_winCalendar.TitleButton_MouseUp );
        m_titleButton.MouseLeave += new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( !m_winCalendar.Controls.Contains( m_titleButton ) )
        {
          m_winCalendar.Controls.Add( m_titleButton );
        }

        m_titleButton.BringToFront();
      }

      this.InvokeMonthHeaderChanged( EventArgs.Empty );
    }

    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public WinButton TitleButton
    {
      get
      {
        return m_titleButton;
      }
    }

    /// <summary>
    /// Same pattern as SetTitleButton, but MouseUp goes to the calendar's ScrollButton_MouseUp,
    /// which the previous button shares.
    /// </summary>
    internal void SetNextButton( WinButton value )
    {
      if( m_nextButton == value )
        return;

      if( m_nextButton != null )
      {
        m_nextButton.MouseDown -= new MouseEventHandler( this.m_winCalendar.NextButton_MouseDown );
        m_nextButton.MouseUp -= new MouseEventHandler( this.m_winCalendar.ScrollButton_MouseUp );
        m_nextButton.MouseLeave -= new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( m_winCalendar.Controls.Contains( m_nextButton ) )
        {
          m_winCalendar.Controls.Remove( m_nextButton );
        }
      }

      m_nextButton = value;

      if( m_nextButton != null )
      {
        m_nextButton.CanSelect = false;

        m_nextButton.MouseDown += new MouseEventHandler( this.m_winCalendar.NextButton_MouseDown );
        m_nextButton.MouseUp += new MouseEventHandler( this.m_winCalendar.ScrollButton_MouseUp );
        m_nextButton.MouseLeave += new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( !m_winCalendar.Controls.Contains( m_nextButton ) )
        {
          m_winCalendar.Controls.Add( m_nextButton );
        }

        m_nextButton.BringToFront();
      }

      this.InvokeMonthHeaderChanged( EventArgs.Empty );
    }

    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public WinButton NextButton
    {
      get
      {
        return m_nextButton;
      }
    }

    /// <summary>
    /// Same as SetNextButton, with MouseDown routed to PreviousButton_MouseDown instead.
    /// </summary>
    internal void SetPreviousButton( WinButton value )
    {
      if( m_previousButton == value )
        return;

      if( m_previousButton != null )
      {
        m_previousButton.MouseDown -= new MouseEventHandler( this.m_winCalendar.PreviousButton_MouseDown );
        m_previousButton.MouseUp -= new MouseEventHandler( this.m_winCalendar.ScrollButton_MouseUp );
        m_previousButton.MouseLeave -= new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( m_winCalendar.Controls.Contains( m_previousButton ) )
        {
          m_winCalendar.Controls.Remove( m_previousButton );
        }
      }

      m_previousButton = value;

      if( m_previousButton != null )
      {
        m_previousButton.CanSelect = false;

        m_previousButton.MouseDown += new MouseEventHandler( this.m_winCalendar.PreviousButton_MouseDown );
        m_previousButton.MouseUp += new MouseEventHandler( this.m_winCalendar.ScrollButton_MouseUp );
        m_previousButton.MouseLeave += new System.EventHandler( this.m_winCalendar.Button_MouseLeave );

        if( !m_winCalendar.Controls.Contains( m_previousButton ) )
        {
          m_winCalendar.Controls.Add( m_previousButton );
        }

        m_previousButton.BringToFront();
      }

      this.InvokeMonthHeaderChanged( EventArgs.Empty );
    }

    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public WinButton PreviousButton
    {
      get
      {
        return m_previousButton;
      }
    }

    /// <summary>
    /// With no explicit height, a CellHeight of 16 gives 20. The setter accepts 0 and above and
    /// rejects negatives. Once set, the explicit value always replaces the derived one, since the
    /// setter never restores -1.
    /// </summary>
    public int Height
    {
      get
      {
        if( m_height != -1 )
          return m_height;

        return m_winCalendar.CellHeight + 4;
      }

      set
      {
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Height", value, "The height must be greater than zero." );
        }

        m_height = value;

        this.InvokeMonthHeaderChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Every header change funnels through here to the owning calendar, and EventArgs.Empty is
    /// always passed.
    /// </summary>
    private void InvokeMonthHeaderChanged( EventArgs e )
    {
      m_winCalendar.InvokeMonthHeaderChangedInternal( EventArgs.Empty );
    }
  }

}
