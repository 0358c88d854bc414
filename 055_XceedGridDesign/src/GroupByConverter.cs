/*
 * Converter for a grouping field name in the property grid. It offers an exclusive drop-down of
 * the parent grid's column field names plus "(none)". "(none)" and the empty string are mapped
 * onto each other in both directions, and any other string passes through unchanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using Microsoft.Win32;

namespace Xceed.Grid.Design
{
  internal class GroupByConverter : TypeConverter
  {
    private static readonly string None = "(none)";

    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      if( sourceType == typeof( string ) )
      {
        return true;
      }
      else
      {
        return base.CanConvertFrom( context, sourceType );
      }
    }

    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      if( destinationType == typeof( string ) )
      {
        return true;
      }
      else
      {
        return base.CanConvertTo( context, destinationType );
      }
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      if( value is string )
      {
        if( ( string )value == None )
        {
          return string.Empty;
        }
        else
        {
          return value;
        }
      }
      else
      {
        return base.ConvertFrom( context, culture, value );
      }
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( string ) )
      {
        if( ( string )value == string.Empty )
        {
          return None;
        }
        else
        {
          return value;
        }
      }
      else
      {
        return base.ConvertTo( context, culture, value, destinationType );
      }
    }

    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      return true;
    }

    public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
    {
      return true;
    }

    /// <summary>
    /// The standard values list needs a context to reach the group being edited; without one, null
    /// is returned.
    /// </summary>
    public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      if( context != null )
      {
        return new TypeConverter.StandardValuesCollection( this.GetColumnNames( context ) );
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// "(none)" is always present. Field names are added only when the instance is a Group attached
    /// to a grid. "(none)" is sorted together with the names, so its position depends on
    /// ArrayList's default comparer.
    /// </summary>
    private string[] GetColumnNames( ITypeDescriptorContext context )
    {
      ArrayList names = new ArrayList();

      names.Add( None );

      if( ( context != null ) && ( context.Instance is Group ) && ( ( ( Group )context.Instance ).ParentGrid != null ) )
      {
        foreach( Column column in ( ( Group )context.Instance ).ParentGrid.Columns )
        {
          names.Add( column.FieldName );
        }

        names.Sort();
      }

      return ( string[] )names.ToArray( typeof( string ) );
    }
  }
}
