// Stand-in: the customer's Solribex framework (models, reflection over their attributes, paged collections, search
// criteria) is in no folder. A small replacement with only the members Solribex.Desktop.* (031-033) call, doing
// their work over plain in-memory lists.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Solribex
{
  /// <summary>Property change notification that listeners register with, and that the owner raises by name.</summary>
  public interface ISpecializedNotifyPropertyChanged
  {
    void SetChanged( string propertyName );

    void RegisterOnPropertyChanged( PropertyChangedEventHandler handler );
  }

  public class SpecializedNotifyPropertyChanged : ISpecializedNotifyPropertyChanged, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public void SetChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    public void RegisterOnPropertyChanged( PropertyChangedEventHandler handler )
    {
      this.PropertyChanged -= handler;
      this.PropertyChanged += handler;
    }

    public void UnregisterOnPropertyChanged( PropertyChangedEventHandler handler )
    {
      this.PropertyChanged -= handler;
    }
  }
}

namespace Solribex.UI
{
  /// <summary>How a model property is shown: its name (a key of the string table when localized), group and order.</summary>
  [AttributeUsage( AttributeTargets.Property | AttributeTargets.Class )]
  public class DisplayAttribute : Attribute
  {
    public string Name { get; set; }

    public string GroupName { get; set; }

    public int Order { get; set; }

    public string GetLocalizedDisplayName()
    {
      return Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedDisplayName( this );
    }
  }
}

namespace Solribex.Internationalization
{
  /// <summary>Display names through the framework's string table: the name's entry, or the name itself.</summary>
  public static class DisplayAttributeInternationalizable
  {
    public static string GetLocalizedDisplayName( Solribex.UI.DisplayAttribute attribute )
    {
      if( attribute == null || attribute.Name == null )
        return null;
      return StringTable.ResourceManager.GetString( attribute.Name ) ?? attribute.Name;
    }

    public static string GetLocalizedGroupName( Solribex.UI.DisplayAttribute attribute )
    {
      if( attribute == null || attribute.GroupName == null )
        return null;
      return StringTable.ResourceManager.GetString( attribute.GroupName ) ?? attribute.GroupName;
    }
  }

  /// <summary>The framework's own strings (none are shipped: every lookup falls back to its key).</summary>
  public static class StringTable
  {
    public static readonly System.Resources.ResourceManager ResourceManager = new System.Resources.ResourceManager( typeof( StringTable ) );
  }
}

namespace Solribex.Reflection
{
  /// <summary>Whether a property must carry the attribute to be listed.</summary>
  public enum RequiredAttribute
  {
    MustMatch,
    Optional
  }

  public class PropertyInfoAndAttribute<T> where T : Attribute
  {
    public PropertyInfoAndAttribute( PropertyInfo propertyInfo, T attribute )
    {
      this.PropertyInfo = propertyInfo;
      this.Attribute = attribute;
    }

    public PropertyInfo PropertyInfo { get; private set; }

    public T Attribute { get; private set; }
  }

  /// <summary>The attributes of a type and of its public properties.</summary>
  public static class AttributeExplorer
  {
    public static T QueryFirstOrNull<T>( Type type ) where T : Attribute
    {
      return ( type == null ) ? null : type.GetCustomAttributes( typeof( T ), true ).OfType<T>().FirstOrDefault();
    }

    public static IEnumerable<PropertyInfoAndAttribute<T>> QueryProperties<T>( Type type, RequiredAttribute required ) where T : Attribute
    {
      foreach( PropertyInfo property in type.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
      {
        T attribute = property.GetCustomAttributes( typeof( T ), true ).OfType<T>().FirstOrDefault();
        if( attribute != null || required != RequiredAttribute.MustMatch )
          yield return new PropertyInfoAndAttribute<T>( property, attribute );
      }
    }

    public static PropertyInfoAndAttribute<T> QueryPropertyByName<T>( Type type, string propertyName ) where T : Attribute
    {
      PropertyInfo property = ( type == null ) ? null : type.GetProperty( propertyName );
      return ( property == null ) ? null : new PropertyInfoAndAttribute<T>( property, property.GetCustomAttributes( typeof( T ), true ).OfType<T>().FirstOrDefault() );
    }
  }
}

namespace Solribex.SOA.Search
{
  public enum MatchOperator
  {
    Equal,
    IsNull
  }

  public enum SortOrder
  {
    Asc,
    Desc
  }

  /// <summary>A filter on a model property: the property's value compared with the value by the operator.</summary>
  public class MatchCriteria
  {
    public MatchCriteria( string propertyName, object value, MatchOperator matchOperator )
    {
      this.PropertyName = propertyName;
      this.Value = value;
      this.Operator = matchOperator;
    }

    public string PropertyName { get; private set; }

    public object Value { get; private set; }

    public MatchOperator Operator { get; private set; }

    public bool IsMatch( object model )
    {
      PropertyInfo property = model.GetType().GetProperty( this.PropertyName );
      object value = ( property == null ) ? null : property.GetValue( model, null );
      if( this.Operator == MatchOperator.IsNull )
        return value == null;
      return object.Equals( value, this.Value ) || ( value != null && this.Value != null && value.ToString() == this.Value.ToString() );
    }

    public override bool Equals( object obj )
    {
      return new MatchCriteriaEqualityComparer().Equals( this, obj as MatchCriteria );
    }

    public override int GetHashCode()
    {
      return new MatchCriteriaEqualityComparer().GetHashCode( this );
    }
  }

  public class MatchCriteriaEqualityComparer : IEqualityComparer<MatchCriteria>
  {
    public bool Equals( MatchCriteria x, MatchCriteria y )
    {
      if( x == null || y == null )
        return object.ReferenceEquals( x, y );
      return x.PropertyName == y.PropertyName && object.Equals( x.Value, y.Value ) && x.Operator == y.Operator;
    }

    public int GetHashCode( MatchCriteria obj )
    {
      return ( obj.PropertyName ?? string.Empty ).GetHashCode() ^ obj.Operator.GetHashCode();
    }
  }

  /// <summary>A sort on a model property.</summary>
  public class MatchSort
  {
    public MatchSort( string propertyName, SortOrder sortOrder )
    {
      this.PropertyName = propertyName;
      this.SortOrder = sortOrder;
    }

    public string PropertyName { get; private set; }

    public SortOrder SortOrder { get; private set; }
  }
}
