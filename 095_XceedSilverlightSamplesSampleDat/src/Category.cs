/*
 * Holds a category's ID, name and description for data binding. Each setter stores a new value and
 * raises PropertyChanged through OnPropertyChanged only when that value differs from the stored
 * one, so assigning the current value again raises nothing.
 */
using System.ComponentModel;

namespace Xceed.Silverlight.Samples.SampleData
{
  public class Category : INotifyPropertyChanged
  {
    private int m_categoryID;
    private string m_categoryName;
    private string m_description;

    public int CategoryID
    {
      get
      {
        return this.m_categoryID;
      }
      set
      {
        if( value != this.m_categoryID )
        {
          this.m_categoryID = value;
          this.OnPropertyChanged( "CategoryID" );
        }
      }
    }

    public string CategoryName
    {
      get
      {
        return this.m_categoryName;
      }
      set
      {
        // String != compares contents, so assigning an equal but separate string raises no
        // notification.
        if( value != this.m_categoryName )
        {
          this.m_categoryName = value;
          this.OnPropertyChanged( "CategoryName" );
        }
      }
    }

    public string Description
    {
      get
      {
        return this.m_description;
      }
      set
      {
        if( value != this.m_description )
        {
          this.m_description = value;
          this.OnPropertyChanged( "Description" );
        }
      }
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Protected so derived classes can notify for their own properties; does nothing when no
    /// handler is attached.
    /// </summary>
    protected void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }
    #endregion
  }
}
