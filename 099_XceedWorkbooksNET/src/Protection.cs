/*
 * A cell protection style with two flags: Locked, which starts true, and HiddenFormula, which
 * starts false. Public setters reject changes on a readonly instance and report the old and new
 * value through OnPropertyChanged. SetProperty routes by name through those setters. SetProperties
 * and Merge write the fields directly, with no notification. Clones come from the private
 * constructor, either readonly or editable.
 */
using System;
using System.IO;

namespace Xceed.Workbooks.NET
{
  public class Protection : StyleBase<IReadonlyProtection>, IReadonlyProtection
  {
    public Protection()
    {

    }

    private Protection(Protection baseProtection, bool isReadonly = false)
      : base(baseProtection, isReadonly)
    {

    }

    internal const string HiddenFormulaProperty = "HiddenFormula";
    private bool m_hiddenFormula = false;

    public bool HiddenFormula
    {
      get { return m_hiddenFormula; }
      set
      {
        // Changing a readonly instance, such as one returned by AsReadOnly, throws.
        if (this.IsReadonly())
          throw new InvalidDataException( "You are trying to modify a readonly Protection!" );

        bool oldValue = m_hiddenFormula;
        m_hiddenFormula = value;
        this.OnPropertyChanged( HiddenFormulaProperty, oldValue, m_hiddenFormula );
      }
    }

    internal const string LockedProperty = "Locked";
    private bool m_locked = true;

    public bool Locked
    {
      get { return m_locked; }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Protection!" );

        bool oldValue = m_locked;
        m_locked = value;
        this.OnPropertyChanged( LockedProperty, oldValue, m_locked );
      }
    }

    public override bool Equals( object obj )
    {
      Protection protection = obj as Protection;
      if( protection == null )
        return false;

      // Equality looks only at the two flags, and GetHashCode combines those same flags, so equal
      // instances hash alike.
      return m_locked.Equals( protection.m_locked ) 
             && m_hiddenFormula.Equals( protection.m_hiddenFormula );
    }

    public override int GetHashCode()
    {
        return m_locked.GetHashCode() ^ m_hiddenFormula.GetHashCode();
    }

    internal override void SetProperties( IReadonlyProtection baseProtection, bool isReadonly = false )
    {
      if( baseProtection == null )
        return;

      // The fields are written directly, so no change notification or readonly check happens, and
      // isReadonly is not used here.
      m_locked = baseProtection.Locked;
      m_hiddenFormula = baseProtection.HiddenFormula;
    }

    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
        case LockedProperty:
          this.Locked = (bool)newPropertyValue;
          break;
        case HiddenFormulaProperty:
          this.HiddenFormula = (bool)newPropertyValue;
          break;
        default:
          throw new InvalidDataException( "PropertyName is unknown." );
      }
    }

    internal override void Merge( IReadonlyProtection protection )
    {
      // Each flag is taken from the other protection only while it still has its default value.
      // For example, if this Locked is false and the other is true, the result stays false.
      if( !this.HiddenFormula )
        m_hiddenFormula = protection.HiddenFormula;
      if (this.Locked)
        m_locked = protection.Locked;
    }

    /// <summary>
    /// Create a deep clone of the Protection.
    /// If isReadonly is true, a readonly Protection will be created.
    /// </summary>
    /// <param name="isReadonly"></param>
    /// <returns>A deep clone of the Protection.</returns>
    internal Protection Clone( bool isReadonly )
    {
      return new Protection( this, isReadonly );
    }

    /// <summary>
    /// Return a readonly DeepClone of the Protection.
    /// </summary>
    /// <returns>A readonly DeepClone of the Protection.</returns>
    internal IReadonlyProtection AsReadOnly()
    {
      return this.Clone( true );
    }

    /// <summary>
    /// Create a deep clone of the Protection.
    /// Used when creating a copy of the Protection.
    /// </summary>
    /// <returns>A deep clone of the Protection.</returns>
    Protection IReadonlyProtection.Clone()
    {
      return this.Clone( false );
    }

    internal void UpdateFromProtection( IReadonlyProtection baseProtection )
    {
      this.SetProperties( baseProtection );
    }

  }
}
