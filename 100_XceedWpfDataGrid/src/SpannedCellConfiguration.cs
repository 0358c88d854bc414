/*
 * Holds five presentation settings for a spanned cell (content template, template selector, string
 * format and the two content alignments) and raises PropertyChanged with the matching name
 * whenever one really changes. SpannedCell listens to every property of it and reapplies all five
 * at once; a null setting there clears the cell's own value.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
  public class SpannedCellConfiguration : ISpannedCellConfiguration
  {
    #region Public Events

    /// <summary>
    /// Raised through OnPropertyChanged after a setter stores a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion Public Events

    #region Propeties

    #region ContentTemplate

    DataTemplate m_contentTemplate;
    /// <summary>
    /// Property names are computed once into static fields, so each change event reuses the same
    /// string.
    /// </summary>
    internal static readonly string ContentTemplatePropertyName = Xceed.Utils.PropertyHelper.GetPropertyName<SpannedCellConfiguration, DataTemplate>( s => s.ContentTemplate );

    public DataTemplate ContentTemplate
    {
      get
      {
        return m_contentTemplate;
      }
      set
      {
        // Templates are compared by reference, so a different but equivalent template instance
        // still raises the event, while reassigning the same instance raises nothing.
        if( object.ReferenceEquals( value, m_contentTemplate ) )
          return;

        m_contentTemplate = value;
        this.OnPropertyChanged( SpannedCellConfiguration.ContentTemplatePropertyName );
      }
    }

    #endregion ContentTemplate

    #region ContentTemplateSelector

    DataTemplateSelector m_contentTemplateSelector;
    internal static readonly string ContentTemplateSelectorPropertyName = Xceed.Utils.PropertyHelper.GetPropertyName<SpannedCellConfiguration, DataTemplateSelector>( s => s.ContentTemplateSelector );

    public DataTemplateSelector ContentTemplateSelector
    {
      get
      {
        return m_contentTemplateSelector;
      }
      set
      {
        if( object.ReferenceEquals( value, m_contentTemplateSelector ) )
          return;

        m_contentTemplateSelector = value;
        this.OnPropertyChanged( SpannedCellConfiguration.ContentTemplateSelectorPropertyName );
      }
    }

    #endregion ContentTemplateSelector

    #region ContentStringFormat

    string m_contentStringFormat;
    internal static readonly string ContentStringFormatPropertyName = Xceed.Utils.PropertyHelper.GetPropertyName<SpannedCellConfiguration, string>( s => s.ContentStringFormat );

    public string ContentStringFormat
    {
      get
      {
        return m_contentStringFormat;
      }
      set
      {
        // Strings compare by value, so setting an equal string built elsewhere raises no event.
        if( value == m_contentStringFormat )
          return;

        m_contentStringFormat = value;
        this.OnPropertyChanged( SpannedCellConfiguration.ContentStringFormatPropertyName );
      }
    }

    #endregion ContentStringFormat

    #region HorizontalContentAlignment

    HorizontalAlignment? m_horizontalContentAlignment;
    internal static readonly string HorizontalContentAlignmentPropertyName = Xceed.Utils.PropertyHelper.GetPropertyName<SpannedCellConfiguration, HorizontalAlignment?>( s => s.HorizontalContentAlignment );

    public HorizontalAlignment? HorizontalContentAlignment
    {
      get
      {
        return m_horizontalContentAlignment;
      }
      set
      {
        // Nullable comparison: null equals only null, so going from null to Left or from Left to
        // null raises the event, while Left to Left does not.
        if( ( value == m_horizontalContentAlignment ) )
          return;

        m_horizontalContentAlignment = value;
        this.OnPropertyChanged( SpannedCellConfiguration.HorizontalContentAlignmentPropertyName );
      }
    }

    #endregion HorizontalContentAlignment

    #region VerticalContentAlignment

    VerticalAlignment? m_verticalContentAlignment;
    internal static readonly string VerticalContentAlignmentPropertyName = Xceed.Utils.PropertyHelper.GetPropertyName<SpannedCellConfiguration, VerticalAlignment?>( s => s.VerticalContentAlignment );

    public VerticalAlignment? VerticalContentAlignment
    {
      get
      {
        return m_verticalContentAlignment;
      }
      set
      {
        if( ( value == m_verticalContentAlignment ) )
          return;

        m_verticalContentAlignment = value;
        this.OnPropertyChanged( SpannedCellConfiguration.VerticalContentAlignmentPropertyName );
      }
    }

    #endregion VerticalContentAlignment

    #endregion Propeties

    #region Methods

    /// <summary>
    /// Copies the handler to a local so an unsubscribe between the null check and the call cannot
    /// cause a null invocation.
    /// </summary>
    protected void OnPropertyChanged( string propertyName )
    {
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if( propertyChanged != null )
        propertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion Methods
  }
}
