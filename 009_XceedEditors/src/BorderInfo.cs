namespace Xceed.Editors
{
  using System;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Drawing.Design;
  using System.Runtime;

  /// <summary>
  /// Defines a border.
  /// </summary>
  public class BorderInfo
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="BorderInfo"/> class.
    /// </summary>
    internal BorderInfo( DaysBorders daysBorders )
    {
      m_daysBorders = daysBorders;

      m_foreColor = SystemColors.ControlDark;
    }

    /// <summary>
    /// Copies colour, dash style and visibility from the template but binds to the new owner, so
    /// change notifications go to the new DaysBorders, not the template's.
    /// </summary>
    internal BorderInfo( BorderInfo template, DaysBorders daysBorders )
    {
      m_daysBorders = daysBorders;

      m_foreColor = template.m_foreColor;
      m_dashStyle = template.m_dashStyle;
      m_visible = template.m_visible;
    }

    #endregion Constructor

    #region Public Properties

    #region Visible Property

    /// <summary>
    /// Gets or sets a value indicating whether the border should be visible.
    /// The default value is <b>true</b>.
    /// </summary>
    [DefaultValue( true )]
    public bool Visible
    {
      get
      {
        return m_visible;
      }
      // Every setter notifies the owning DaysBorders, even when the value does not change.
      set
      {
        m_visible = value;

        m_daysBorders.RaiseDaysBordersChanged();
      }
    }
    #endregion

    #region ForeColor Property

    /// <summary>
    /// Only a colour different from ControlDark is serialized by the designer.
    /// </summary>
    private bool ShouldSerializeForeColor()
    {
      return ( this.ForeColor != DefaultForeColor );
    }

    /// <summary>
    /// Gets the default <see cref="Color" /> of the border.
    /// </summary>
    /// <value><b>Color.ControlDark</b></value>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected internal virtual Color DefaultForeColor
    {
      get
      {
        return SystemColors.ControlDark;
      }
    }

    /// <summary>
    /// Resets the <see cref="ForeColor" /> property to its default value.
    /// </summary>
    public void ResetForeColor()
    {
      this.ForeColor = this.DefaultForeColor;
    }

    /// <summary>
    /// Gets or sets the <see cref="Color" /> of the border.
    /// The default value is <b>SystemColors.ControlDark</b>.
    /// </summary>
    public Color ForeColor
    {
      get
      {
        return m_foreColor;
      }
      set
      {
        m_foreColor = value;

        m_daysBorders.RaiseDaysBordersChanged();
      }
    }
    #endregion

    #region DashStyle Property

    /// <summary>
    /// Only a non-Solid dash style is serialized by the designer.
    /// </summary>
    private bool ShouldSerializeDashStyle()
    {
      return !( this.DefaultDashStyle == this.DashStyle );
    }

    /// <summary>
    /// Gets the default <see cref="DashStyle" /> of the border.
    /// </summary>
    /// <value><b>DashStyle.Solid</b></value>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected internal virtual DashStyle DefaultDashStyle
    {
      get
      {
        return DashStyle.Solid;
      }
    }

    /// <summary>
    /// Resets the <see cref="DashStyle" /> property to its default value.
    /// </summary>
    public void ResetDashStyle()
    {
      this.DashStyle = this.DefaultDashStyle;
    }

    /// <summary>
    /// Gets or sets the <see cref="DashStyle" /> of the border.
    /// The default value is <b>DashStyle.Solid</b>.
    /// </summary>
    /// <remarks>
    /// <b>Custom</b> <see cref="DashStyle" />s are not supported.
    /// </remarks>
    public DashStyle DashStyle
    {
      get
      {
        return m_dashStyle;
      }
      set
      {
        // Custom is rejected before the field is written, so a failed set leaves the old style and
        // raises no change.
        if( value == DashStyle.Custom )
          throw new NotSupportedException( "Custom dashstyles are not supported." );

        m_dashStyle = value;

        m_daysBorders.RaiseDaysBordersChanged();
      }
    }

    #endregion

    #endregion Public Properties

    #region Private Members

    /// <summary>
    /// Never null: both constructors require the owner, and every setter calls it.
    /// </summary>
    private DaysBorders m_daysBorders;
    private Color m_foreColor;
    /// <summary>
    /// Defaults to the enum's zero value, which is DashStyle.Solid, matching DefaultDashStyle.
    /// </summary>
    private DashStyle m_dashStyle;
    private bool m_visible = true;

    #endregion Private Members
  }
}
