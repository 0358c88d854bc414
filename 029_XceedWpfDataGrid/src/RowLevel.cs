/*
 * Represents an optional row level number: either the shared Default instance, which never holds a
 * value and ignores sets and clears, or a NumberedLevel from Create, which stores a nullable int
 * and raises PropertyChanged for HasValue and Value on each real change. HasValue and Value both
 * read through TryGetValue, and the private constructor keeps every subclass nested here.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid
{
  internal abstract class RowLevel
  {
    private RowLevel() { }

    internal static readonly RowLevel Default = new DefaultLevel();
    internal const string HasValuePropertyName = "HasValue";
    internal const string ValuePropertyName = "Value";

    internal bool HasValue
    {
      get
      {
        int value;
        return this.TryGetValue( out value );
      }
    }

    internal int Value
    {
      get
      {
        int value;
        if( this.TryGetValue( out value ) )
          return value;
        // Reading Value with no level set throws, so check HasValue or call TryGetValue first.
        throw new InvalidOperationException();
      }
    }

    internal abstract bool TryGetValue( out int value );

    internal abstract void SetValue( int value );

    internal abstract void ClearValue();

    /// <summary>
    /// A null left side equals only a null right side; otherwise the left operand's Equals decides,
    /// so Default matches only itself and numbered levels compare by stored number.
    /// </summary>
    public static bool operator ==( RowLevel x, RowLevel y )
    {
      if( (object)x == null )
        return ( (object)y == null );

      return x.Equals( y );
    }

    public static bool operator !=( RowLevel x, RowLevel y )
    {
      return !( x == y );
    }

    public override int GetHashCode()
    {
      return 0;
    }

    public override bool Equals( object obj )
    {
      return ( (object)this == obj );
    }

    private sealed class DefaultLevel : RowLevel
    {
      internal override bool TryGetValue( out int value )
      {
        value = 0;
        return false;
      }

      internal override void SetValue( int value )
      {
      }

      internal override void ClearValue()
      {
      }
    }

    private sealed class NumberedLevel : RowLevel, INotifyPropertyChanged
    {
      public event PropertyChangedEventHandler PropertyChanged;

      public override int GetHashCode()
      {
        return m_level.GetHashCode();
      }

      public override bool Equals( object obj )
      {
        NumberedLevel level = obj as NumberedLevel;
        // Two unset levels are equal, because both nullable values are empty.
        if( (object)level == null )
          return false;

        return m_level.Equals( level.m_level );
      }

      internal override bool TryGetValue( out int value )
      {
        if( m_level.HasValue )
        {
          value = m_level.Value;
          return true;
        }

        value = 0;
        return false;
      }

      internal override void SetValue( int value )
      {
        // The HasValue check keeps a first SetValue(0) from being skipped: with no value,
        // GetValueOrDefault gives 0, which matches, but HasValue is false, so 0 is stored and both
        // events fire.
        if( ( value == m_level.GetValueOrDefault() ) && m_level.HasValue )
          return;

        m_level = value;
        this.OnPropertyChanged( RowLevel.HasValuePropertyName );
        this.OnPropertyChanged( RowLevel.ValuePropertyName );
      }

      internal override void ClearValue()
      {
        if( !m_level.HasValue )
          return;

        m_level = null;
        this.OnPropertyChanged( RowLevel.HasValuePropertyName );
        this.OnPropertyChanged( RowLevel.ValuePropertyName );
      }

      private void OnPropertyChanged( string propertyName )
      {
        var handler = this.PropertyChanged;
        if( handler != null )
          handler( this, new PropertyChangedEventArgs( propertyName ) );
      }

      private int? m_level;
    }

    internal static RowLevel Create()
    {
      return new NumberedLevel();
    }

    internal static RowLevel Create( int level )
    {
      RowLevel rowLevel = Create();
      // Negative levels leave the level unset; for example, Create(-1) has HasValue false while
      // Create(3) has Value 3.
      if( level >= 0 )
        rowLevel.SetValue( level );
      return rowLevel;
    }
  }
}
