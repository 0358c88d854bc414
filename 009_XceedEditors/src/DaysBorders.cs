namespace Xceed.Editors
{
  using System;
  using System.Drawing.Drawing2D;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Drawing.Design;
  using System.Runtime;

  /// <summary>
  /// Accesses the different borders that can be rendered on every side of a day in a <see cref="WinCalendar"/> control.
  /// </summary>
  public sealed class DaysBorders
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DaysBorders"/> class.
    /// </summary>
    internal DaysBorders( WinCalendar winCalendar )
    {
      // Each side gets its own BorderInfo bound to this instance, so a change to any side raises
      // OnDaysBordersChanged on this calendar.
      m_winCalendar = winCalendar;

      m_left = new BorderInfo( this );
      m_right = new BorderInfo( this );
      m_top = new BorderInfo( this );
      m_bottom = new BorderInfo( this );
    }

    /// <summary>
    /// Each side is deep-copied from the template and bound to this new instance, not shared with
    /// the template.
    /// </summary>
    internal DaysBorders( DaysBorders template, WinCalendar winCalendar )
    {
      m_winCalendar = winCalendar;

      m_left = new BorderInfo( template.m_left, this );
      m_right = new BorderInfo( template.m_right, this );
      m_top = new BorderInfo( template.m_top, this );
      m_bottom = new BorderInfo( template.m_bottom, this );
    }

    #endregion Constructors

    #region Public Properties

    #region Left Property

    /// <summary>
    /// Gets the <see cref="BorderInfo" /> for the left side of the day.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public BorderInfo Left
    {
      get
      {
        return m_left;
      }
    }
    #endregion

    #region Top Property

    /// <summary>
    /// Gets the <see cref="BorderInfo" /> for the top side of the day.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public BorderInfo Top
    {
      get
      {
        return m_top;
      }
    }

    #endregion

    #region Right Property

    /// <summary>
    /// Gets the <see cref="BorderInfo" /> for the right side of the day.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public BorderInfo Right
    {
      get
      {
        return m_right;
      }
    }

    #endregion

    #region Bottom Property

    /// <summary>
    /// Gets the <see cref="BorderInfo" /> for the bottom side of the day.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public BorderInfo Bottom
    {
      get
      {
        return m_bottom;
      }
    }

    #endregion

    #endregion Public Properties

    #region Internal Methods

    /// <summary>
    /// Called by every BorderInfo setter, so the calendar is told of each single change to any
    /// side.
    /// </summary>
    internal void RaiseDaysBordersChanged()
    {
      m_winCalendar.OnDaysBordersChanged( EventArgs.Empty );
    }

    #endregion

    #region Private Members

    private WinCalendar m_winCalendar;
    private BorderInfo m_left;
    private BorderInfo m_right;
    private BorderInfo m_top;
    private BorderInfo m_bottom;

    #endregion Private Members
  }
}
