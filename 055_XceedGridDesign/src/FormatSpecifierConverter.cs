/*
 * Provides a property-grid converter for format-specifier strings. It maps short .NET format codes
 * to readable names and back, choosing the list by the data type behind the selected object.
 * GetSelectedObjectsDataType resolves that type from a Column, a data or insertion Cell, a
 * SummaryCell or a GridNumericTextBox; for a multi-selection it resolves only when every item
 * agrees. ConvertTo turns a stored code into its description for display, ConvertFrom turns a
 * chosen description back into the code, and GetStandardValues supplies the descriptions as a
 * drop-down. Text that matches no description passes through to StringConverter unchanged, so
 * custom format strings still work.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Xceed.Grid;
using Xceed.Grid.Editors;
using System.Collections;
using Xceed.Editors;

namespace Xceed.Grid.Design
{
  internal class FormatSpecifierConverter : StringConverter
  {
    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      if( sourceType == typeof( string ) )
        return true;

      return base.CanConvertFrom( context, sourceType );
    }

    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      if( destinationType == typeof( string ) )
        return true;

      return base.CanConvertTo( context, destinationType );
    }

    public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
    {
      // The list is chosen again on each call from the current selection, so the same text maps
      // differently per type. For example, "Decimal" becomes "d" for an int column, while for a
      // DateTime column it matches nothing and is kept as typed.
      if( value is string )
      {
        Type dataType = GetSelectedObjectsDataType( context );

        FormatSpecifierConverter.StandardValue[] standardValues = null;

        if( dataType == typeof( DateTime ) )
        {
          standardValues = FormatSpecifierConverter.DateStandardValueList;
        }
        else if( IsNumericType( dataType ) )
        {
          standardValues = FormatSpecifierConverter.NumberStandardValueList;
        }

        if( standardValues != null )
        {
          foreach( FormatSpecifierConverter.StandardValue sv in standardValues )
          {
            // Matching against descriptions is exact and case-sensitive, so "currency" in lower
            // case is not mapped to "c".
            if( ( string )value == sv.Description )
              return sv.Format;
          }
        }
      }

      // Unmatched input goes to StringConverter, which returns the string itself, and so does any
      // input when the type is neither DateTime nor numeric. This is how a custom pattern such as
      // "0.00" is stored.
      return base.ConvertFrom( context, culture, value );
    }
    public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( string ) )
      {
        Type dataType = GetSelectedObjectsDataType( context );

        FormatSpecifierConverter.StandardValue[] standardValues = null;

        if( dataType == typeof( DateTime ) )
        {
          standardValues = FormatSpecifierConverter.DateStandardValueList;
        }
        else if( IsNumericType( dataType ) )
        {
          standardValues = FormatSpecifierConverter.NumberStandardValueList;
        }

        if( standardValues != null )
        {
          foreach( FormatSpecifierConverter.StandardValue sv in standardValues )
          {
            // Codes compare case-sensitively, which matters for dates: "d" shows as "Short date"
            // and "D" as "Long date". For a numeric type "D" matches nothing and is shown as the
            // raw code.
            if( ( string )value == sv.Format )
              return sv.Description;
          }
        }
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }

    /// <summary>
    /// The drop-down is offered only when a single DateTime or numeric type can be resolved; mixed
    /// or unresolved selections get none.
    /// </summary>
    public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      Type dataType = this.GetSelectedObjectsDataType( context );

      if( dataType != null )
      {
        if( IsNumericType( dataType ) || ( dataType == typeof( DateTime ) ) )
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns null when no type resolves or the type has no list. Otherwise the collection holds
    /// descriptions, not codes, so a picked entry goes back through ConvertFrom to become a code.
    /// </summary>
    public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      TypeConverter.StandardValuesCollection stdValuesCollection = null;

      Type dataType = this.GetSelectedObjectsDataType( context );

      if( dataType != null )
      {
        StringCollection stdValues = new StringCollection();
        FormatSpecifierConverter.StandardValue[] stdStandardValues = null;

        if( dataType == typeof( DateTime ) )
        {
          stdStandardValues = FormatSpecifierConverter.DateStandardValueList;
        }
        else if( IsNumericType( dataType ) )
        {
          stdStandardValues = FormatSpecifierConverter.NumberStandardValueList;
        }

        if( ( stdStandardValues != null ) && ( stdStandardValues.Length > 0 ) )
        {
          foreach( FormatSpecifierConverter.StandardValue sv in stdStandardValues )
          {
            stdValues.Add( sv.Description );
          }

          stdValuesCollection = new TypeConverter.StandardValuesCollection( stdValues );
        }
      }

      return stdValuesCollection;
    }

    /// <summary>
    /// Not exclusive, so the user may type any format string besides the listed names.
    /// </summary>
    public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
    {
      return false;
    }

    /// <summary>
    /// Only these exact types count; nullable types and others such as uint, ulong or sbyte are not
    /// treated as numeric and get no list.
    /// </summary>
    private bool IsNumericType( Type dataType )
    {
      return ( dataType == typeof( int ) ) ||
             ( dataType == typeof( long ) ) ||
             ( dataType == typeof( byte ) ) ||
             ( dataType == typeof( char ) ) ||
             ( dataType == typeof( decimal ) ) ||
             ( dataType == typeof( double ) ) ||
             ( dataType == typeof( short ) ) ||
             ( dataType == typeof( float ) );
    }

    private Type GetSelectedObjectsDataType( ITypeDescriptorContext context )
    {
      if( context == null )
        return null;

      // An array instance holds a multi-selection. The first item's type is returned only if every
      // other item has the same type, so a DateTime column selected with an int column yields
      // null, as does an empty array.
      if( context.Instance is Array )
      {
        // Multiple selection.
        System.Collections.IEnumerator enumerator = ( ( Array )( context.Instance ) ).GetEnumerator();
        if( enumerator.MoveNext() )
        {
          Type dataType = this.GetDataType( enumerator.Current );
          while( enumerator.MoveNext() )
          {
            if( this.GetDataType( enumerator.Current ) != dataType )
              return null;
          }
          return dataType;
        }
      }
      else
      {
        return this.GetDataType( context.Instance );
      }

      return null;
    }

    /// <summary>
    /// Data and insertion cells use their parent column's type, while a SummaryCell uses its own
    /// result type. Any other object, a cell without a parent column, or null yields null.
    /// </summary>
    private Type GetDataType( object instance )
    {
      if( instance != null )
      {
        if( instance is Column )
        {
          Column column = ( Column )instance;
          return column.DataType;
        }
        else if( instance is Cell )
        {
          if( ( instance is DataCell ) || ( instance is InsertionCell ) )
          {
            Cell cell = ( Cell )instance;
            if( cell.ParentColumn != null )
              return cell.ParentColumn.DataType;
          }
          else if( instance is SummaryCell )
          {
            SummaryCell summaryCell = ( SummaryCell )instance;
            return summaryCell.ResultDataType;
          }
        }
        else if( instance is GridNumericTextBox )
        {
          // A GridNumericTextBox has no column to ask, so it is mapped to long and gets the number
          // list.
          return typeof( long );
        }
      }

      return null;
    }


    /// <summary>
    /// Lookups stop at the first match in either direction, so codes and descriptions should each
    /// stay unique within a list.
    /// </summary>
    static FormatSpecifierConverter.StandardValue[] NumberStandardValueList =
            new FormatSpecifierConverter.StandardValue[]
            { 
                new FormatSpecifierConverter.StandardValue( "g", "General"), 
                new FormatSpecifierConverter.StandardValue( "c", "Currency" ),
                new FormatSpecifierConverter.StandardValue( "f", "Fixed-point" ),
                new FormatSpecifierConverter.StandardValue( "n", "Number" ),
                new FormatSpecifierConverter.StandardValue( "p", "Percent" ),
                new FormatSpecifierConverter.StandardValue( "d", "Decimal" ),
                new FormatSpecifierConverter.StandardValue( "e", "Scientific" ),
                new FormatSpecifierConverter.StandardValue( "x", "Hexadecimal" ),
            };

    /// <summary>
    /// Several codes here, such as "d" and "g", also appear in the number list with other
    /// descriptions; which list applies depends only on the resolved data type.
    /// </summary>
    static FormatSpecifierConverter.StandardValue[] DateStandardValueList =
            new FormatSpecifierConverter.StandardValue[]
            { 
                new FormatSpecifierConverter.StandardValue( "d", "Short date"), 
                new FormatSpecifierConverter.StandardValue( "D", "Long date" ),
                new FormatSpecifierConverter.StandardValue( "g", "General date" ),
                new FormatSpecifierConverter.StandardValue( "F", "Full date" ),
                new FormatSpecifierConverter.StandardValue( "m", "MonthDay" ),
                new FormatSpecifierConverter.StandardValue( "y", "YearMonth" ),
                new FormatSpecifierConverter.StandardValue( "t", "Short time" ),
                new FormatSpecifierConverter.StandardValue( "T", "Long time" ),
              
            };


    /// <summary>
    /// Pairs a format code with the text shown to the user for it.
    /// </summary>
    private struct StandardValue
    {
      public StandardValue( string format, string description )
      {
        this.Format = format;
        this.Description = description;
      }
      public string Format;
      public string Description;
    }
  }

}
