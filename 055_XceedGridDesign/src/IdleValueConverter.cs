/*
 * String converter for values edited on insertion cells. Text from the property grid is converted
 * to the parent column's DataType through XceedConvert.ChangeType, and stored values are shown
 * with ToString. Instances other than InsertionCell report that no conversion is possible.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Xceed.Utils;

namespace Xceed.Grid.Design
{
  internal class IdleValueConverter : StringConverter
  {
    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      // The context is dereferenced without a check. For an insertion cell, a non-string source
      // type throws rather than returning false.
      if( context.Instance is InsertionCell )
      {
        if( sourceType != typeof( string ) )
          throw new InvalidOperationException( "CanConvertFrom was called with a sourceType different than string.  The sourceType dataType is: " + sourceType.ToString() );

        return true;
      }

      return false;
    }

    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      if( context.Instance is InsertionCell )
        return true;

      return false;
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      if( value is string )
      {
        // String-typed columns keep the text as is, and every other type goes through ChangeType.
        Type dataType = this.GetDataType( context.Instance );
        if( dataType == typeof( string ) )
          return value as string;

        return XceedConvert.ChangeType( value, dataType );
      }
      else
      {
        throw new InvalidOperationException( "The value taken from the designer is not a string." );
      }
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType != typeof( string ) )
        throw new NotSupportedException( "Cannot convert the persisted object to anything but a string." );

      // A null value is shown as an empty string.
      if( value != null )
        return value.ToString();

      return string.Empty;
    }

    /// <summary>
    /// Returns null for a null instance, and throws for any instance that is not an InsertionCell.
    /// </summary>
    private Type GetDataType( object instance )
    {
      if( instance == null )
        return null;

      if( !( instance is InsertionCell ) )
        throw new InvalidOperationException( "GetDataType was called on a context instance which is not an InsertionCell!" );

      return ( ( InsertionCell )instance ).ParentColumn.DataType;
    }
  }
}
