/*
 * Bundles one property each of type bool, double, string, DateTime and the SelectionMode enum.
 * Each setter stores a new value and calls RaisePropertyChanged only when it differs from the
 * current one, so a binding sees a change only for real updates.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class DefaultEditorBusinessObject : INotifyPropertyChanged
  {
    private bool m_booleanField;
    private double m_doubleField;
    private string m_textField;
    private DateTime m_dateTime;
    private SelectionMode m_enumField;

    public bool BooleanField
    {
      get { return this.m_booleanField; }
      set
      {
        if( m_booleanField != value )
        {
          m_booleanField = value;
          RaisePropertyChanged( "BooleanField" );
        }
      }
    }

    public double DoubleField
    {
      get { return this.m_doubleField; }
      set
      {
        // Double != treats NaN as unequal to itself, so assigning NaN while NaN is stored still
        // raises DoubleField.
        if( m_doubleField != value )
        {
          m_doubleField = value;
          RaisePropertyChanged( "DoubleField" );
        }
      }
    }

    public string TextField
    {
      get { return this.m_textField; }
      set
      {
        if( m_textField != value )
        {
          m_textField = value;
          RaisePropertyChanged( "TextField" );
        }
      }
    }

    public DateTime DateTimeField
    {
      get { return this.m_dateTime; }
      set
      {
        if( m_dateTime != value )
        {
          m_dateTime = value;
          RaisePropertyChanged( "DateTimeField" );
        }
      }
    }

    public SelectionMode EnumField
    {
      get { return m_enumField; }
      set
      {
        if( m_enumField != value )
        {
          m_enumField = value;
          this.RaisePropertyChanged( "EnumField" );
        }
      }
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    private void RaisePropertyChanged( string propertyName )
    {
      // A null name becomes an empty string, which binding clients treat as a change to all
      // properties.
      if( propertyName == null )
        propertyName = string.Empty;

      // Without subscribers there is nothing to call; the event is raised only when at least one
      // handler is attached.
      if( PropertyChanged == null )
        return;

      this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion
  }
}
