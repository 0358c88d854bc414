/*
 * Base for style objects that are copied from a template of type T, can be frozen readonly, and
 * report property changes with old and new values. Derived classes supply copying, setting by
 * property name and merging.
 */
namespace Xceed.Workbooks.NET
{
  public abstract class StyleBase<T>
  {
    private bool m_isReadonly = false;

    abstract internal void SetProperties( T baseStyle, bool isReadonly = false );
    abstract internal void SetProperty( string propertyName, object newPropertyValue );
    abstract internal void Merge( T val );

    internal StyleBase() { }

    /// <summary>
    /// SetProperties runs before the flag is stored, so a derived class's guarded setters still
    /// work while a readonly copy is built.
    /// </summary>
    internal StyleBase( T baseStyle, bool isReadonly = false )
    {
      this.SetProperties( baseStyle, isReadonly );
      m_isReadonly = isReadonly;
    }

    internal bool IsReadonly()
    {
      return m_isReadonly;
    }

    internal event OldNewValuesPropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string propertyName, object oldValue, object newValue )
    {
      if( PropertyChanged != null )
        PropertyChanged( this, new OldNewValuesPropertyChangedEventArgs( propertyName, oldValue, newValue ) );
    }

    internal void OnPropertyChanged( OldNewValuesPropertyChangedEventArgs e )
    {
      if( PropertyChanged != null )
        PropertyChanged( this, e );
    }
  }
}
