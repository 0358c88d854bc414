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

    public string GetLocalizedGroupName()
    {
      return Solribex.Internationalization.DisplayAttributeInternationalizable.GetLocalizedGroupName( this );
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
      return Lookup( attribute.Name );
    }

    public static string GetLocalizedGroupName( Solribex.UI.DisplayAttribute attribute )
    {
      if( attribute == null || attribute.GroupName == null )
        return null;
      return Lookup( attribute.GroupName );
    }

    private static string Lookup( string key )
    {
      try
      {
        return StringTable.ResourceManager.GetString( key ) ?? key;
      }
      catch( System.Resources.MissingManifestResourceException )
      {
        return key;
      }
    }
  }

  /// <summary>The framework's own strings (no resources are shipped: a display name's lookup falls back to the name).</summary>
  public static class StringTable
  {
    public static readonly System.Resources.ResourceManager ResourceManager = new System.Resources.ResourceManager( typeof( StringTable ) );

    public static string InsertButton_ToolTip
    {
      get { return "Insert"; }
    }

    public static string DeleteModel_MessageBox_Text
    {
      get { return "Delete the selected item?"; }
    }

    public static string DeleteModel_MessageBox_Caption
    {
      get { return "Delete"; }
    }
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
    public PropertyInfoAndAttribute( PropertyInfo property, T attribute )
    {
      this.Property = property;
      this.Attribute = attribute;
    }

    public PropertyInfo Property { get; private set; }

    public T Attribute { get; private set; }
  }

  /// <summary>The attributes of a type and of its public properties; "by target" keeps those for a device target (or for all).</summary>
  public static class AttributeExplorer
  {
    public static T QueryFirstOrNull<T>( MemberInfo member ) where T : Attribute
    {
      return ( member == null ) ? null : member.GetCustomAttributes( typeof( T ), true ).OfType<T>().FirstOrDefault();
    }

    public static T QueryFirstOrNullByTarget<T>( MemberInfo member, string target ) where T : Attribute
    {
      return ( member == null ) ? null : member.GetCustomAttributes( typeof( T ), true ).OfType<T>().FirstOrDefault( attribute => IsForTarget( attribute, target ) );
    }

    public static IEnumerable<PropertyInfoAndAttribute<T>> QueryProperties<T>( Type type ) where T : Attribute
    {
      return QueryProperties<T>( type, RequiredAttribute.MustMatch );
    }

    public static IEnumerable<PropertyInfoAndAttribute<T>> QueryProperties<T>( Type type, RequiredAttribute required ) where T : Attribute
    {
      foreach( PropertyInfo property in type.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
      {
        T attribute = QueryFirstOrNull<T>( property );
        if( attribute != null || required != RequiredAttribute.MustMatch )
          yield return new PropertyInfoAndAttribute<T>( property, attribute );
      }
    }

    public static List<PropertyInfoAndAttribute<T>> QueryPropertiesByTarget<T>( Type type, string target ) where T : Attribute
    {
      return QueryProperties<T>( type ).Where( p => IsForTarget( p.Attribute, target ) ).ToList();
    }

    public static PropertyInfoAndAttribute<T> QueryPropertyByName<T>( Type type, string propertyName ) where T : Attribute
    {
      PropertyInfo property = ( type == null ) ? null : type.GetProperty( propertyName );
      T attribute = QueryFirstOrNull<T>( property );
      return ( attribute == null ) ? null : new PropertyInfoAndAttribute<T>( property, attribute );
    }

    private static bool IsForTarget( Attribute attribute, string target )
    {
      Solribex.Data.TargetedAttribute targeted = attribute as Solribex.Data.TargetedAttribute;
      return targeted == null || targeted.Target == null || targeted.Target == target;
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
      object value = Solribex.VirtualizingCollection.ItemsProvider<object>.GetPropertyValue( model, this.PropertyName );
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

namespace Solribex.Data
{
  /// <summary>A model type's row: read from the database (the constraint the view models put on a model's key type).</summary>
  public interface DbReadable
  {
  }

  /// <summary>An attribute that applies to one device target only (none: to every target).</summary>
  public abstract class TargetedAttribute : Attribute
  {
    public string Target { get; set; }
  }

  /// <summary>A model property's database column.</summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class ColumnAttribute : Attribute
  {
    public System.Data.DbType DbType { get; set; }

    public bool EnforceNotNull { get; set; }

    public bool PrimaryKey { get; set; }
  }

  /// <summary>A foreign key: the property holds the key (ForeignProperty) of a ForeignType model, chosen among the UnitType's.</summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class AssociationAttribute : TargetedAttribute
  {
    public AssociationAttribute()
    {
      this.ForeignProperty = "Id";
    }

    public Type ForeignType { get; set; }

    public Type UnitType { get; set; }

    public string ForeignProperty { get; set; }
  }

  /// <summary>How many grid columns a property's editor spans.</summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class SizeAttribute : Attribute
  {
    public int Size { get; set; }
  }
}

namespace Solribex
{
  public static class ListExtensions
  {
    /// <summary>The index of the first item that matches, or -1.</summary>
    public static int IndexOf<T>( this IList<T> list, Func<T, bool> match )
    {
      for( int i = 0; i < list.Count; i++ )
        if( match( list[ i ] ) )
          return i;
      return -1;
    }
  }
}
