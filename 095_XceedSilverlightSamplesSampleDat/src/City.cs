/*
 * Models a city name and area code for data binding. Both properties raise PropertyChanged only
 * when their setter receives a different value. The constructor writes the fields directly, so
 * creating a City never raises the event.
 */
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
	public class City : INotifyPropertyChanged
  {
    private string m_name = string.Empty;
    private int m_areaCode;

    #region Constructor 

    public City( string name, int areaCode )
    {
      m_name = name;
      m_areaCode = areaCode;
    }

    #endregion Constructor

    #region Name

    public string Name
    {
      get
      {
        return m_name;
      }

      set
      {
        // Equal values are skipped so bound views don't refresh on assignments that change
        // nothing; string != compares contents, so assigning an equal string raises nothing.
        if( m_name != value )
        {
          m_name = value;
          RaisePropertyChanged( "Name" );
        }
      }
    }

    #endregion

    #region AreaCode

    public int AreaCode
    {
      get
      {
        return m_areaCode;
      }

      set
      {
        if( m_areaCode != value )
        {
          m_areaCode = value;
          RaisePropertyChanged( "AreaCode" );
        }
      }
    }

    #endregion AreaCode

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged( string propertyName )
    {
      if( propertyName == null )
        propertyName = string.Empty;

      if( PropertyChanged == null )
        return;

      PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion Events
  }
}
