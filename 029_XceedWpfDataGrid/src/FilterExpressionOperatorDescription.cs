/*
 * Pairs a filter operator type with a text description for display, raising PropertyChanged with
 * the constant names below whenever either property really changes.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid
{
  public class FilterExpressionOperatorDescription : INotifyPropertyChanged
  {
    #region OperatorType Property

    public Type OperatorType
    {
      get
      {
        return m_operatorType;
      }
      set
      {
        // Assigning the current value again is a no-op, so re-setting the same type never throws;
        // once a type is set, any other value, null included, throws.
        if( value == m_operatorType )
          return;

        if( m_operatorType != null )
          throw new InvalidOperationException( "The operator type can only be set once." );

        m_operatorType = value;

        this.OnPropertyChanged( FilterExpressionOperatorDescription.OperatorTypePropertyName );
      }
    }

    #endregion

    #region Description Property

    public string Description
    {
      get
      {
        return m_description;
      }
      set
      {
        if( value == m_description )
          return;

        m_description = value;

        this.OnPropertyChanged( FilterExpressionOperatorDescription.DescriptionPropertyName );
      }
    }

    /// <summary>
    /// Starts empty rather than null.
    /// </summary>
    private string m_description = string.Empty;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged( string propertyName )
    {
      // Copies the delegate first so a handler removed between the check and the call cannot leave
      // it null.
      PropertyChangedEventHandler handler = this.PropertyChanged;

      if( handler != null )
        handler( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #region Private Fields

    private Type m_operatorType;

    #endregion

    #region Internal Constants

    internal const string OperatorTypePropertyName = "OperatorType";
    internal const string DescriptionPropertyName = "Description";

    #endregion
  }
}
