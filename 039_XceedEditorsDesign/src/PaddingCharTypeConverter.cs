/*
 * Converts padding characters between char values and the text a property grid shows. Seven
 * standard characters are paired with descriptions such as "(Space)". ConvertTo turns a listed
 * char into its description and any other char into a one-character string. ConvertFrom turns a
 * description back into its char, or else takes the first character typed. The list is offered as
 * standard values only when the edited object is a TextBoxArea, and it is not exclusive, so other
 * characters can still be entered.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace Xceed.Editors.Design
{
  internal class PaddingCharTypeConverter : CharConverter
  {
    private struct StandardValue
    {
      public char PaddingChar;
      public string Description;

      public StandardValue( char paddingChar, string description )
      {
        this.PaddingChar = paddingChar;
        this.Description = description;
      }
    }

    /// <summary>
    /// Lookup table shared by both conversion directions and by GetStandardValues.
    /// </summary>
    static StandardValue[] CharStandardValueList = new StandardValue[] { new StandardValue( ' ', "(Space)" ), new StandardValue( '_', "(Underscore)" ), new StandardValue( '-', "(Hyphen)" ), new StandardValue( '*', "(Star)" ), new StandardValue( '.', "(Period)" ), new StandardValue( '#', "(Pound)" ), new StandardValue( '\xd7', "(Cross)" ) };

    public PaddingCharTypeConverter()
      : base()
    {
    }

    public override bool CanConvertFrom( System.ComponentModel.ITypeDescriptorContext context, Type sourceType )
    {
      if( sourceType == typeof( string ) )
        return true;

      return base.CanConvertFrom( context, sourceType );
    }

    public override bool CanConvertTo( System.ComponentModel.ITypeDescriptorContext context, Type destinationType )
    {
      if( destinationType == typeof( char ) )
        return true;

      return base.CanConvertTo( context, destinationType );
    }


    public override object ConvertFrom( System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      if( value is string )
      {
        string valueString = (string)value;

        foreach( StandardValue standardValue in PaddingCharTypeConverter.CharStandardValueList )
        {
          // Descriptions match as prefixes: "(Star)" and "(Star) x" both give '*', while "*"
          // matches no description and returns '*' through the first-character rule below.
          if( valueString.StartsWith( standardValue.Description ) )
            return standardValue.PaddingChar;
        }

        // An empty string matches nothing here and falls through to the base CharConverter.
        if( valueString.Length > 0 )
          return valueString[ 0 ];
      }
      else if( value is char )
      {
        return value;
      }

      return base.ConvertFrom( context, culture, value );
    }

    public override object ConvertTo( System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if( destinationType == typeof( string ) )
      {
        StandardValue[] standardValues = PaddingCharTypeConverter.CharStandardValueList;

        if( value is char )
        {
          foreach( StandardValue standardValue in standardValues )
          {
            if( ( (char)value == standardValue.PaddingChar ) )
              return standardValue.Description;
          }
        }
        else if( value is string )
        {
          foreach( StandardValue standardValue in standardValues )
          {
            // A string equal to a description is returned as is; any other string is cut to its
            // first character, so "abc" becomes "a".
            if( ( (string)value == standardValue.Description ) )
              return standardValue.Description;
          }
        }

        if( value is char )
          return "" + ( (char)value );
        else if( value is string )
          return "" + ( (string)value )[ 0 ];
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }

    public override bool GetStandardValuesSupported( System.ComponentModel.ITypeDescriptorContext context )
    {
      // only returns standard values when the edited object is an instance of TextBoxArea.
      if( context.Instance is TextBoxArea )
      {
        return true;
      }

      return false;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues( System.ComponentModel.ITypeDescriptorContext context )
    {
      TypeConverter.StandardValuesCollection returnValues = null;
      // 20 is only an initial capacity; the list gets one entry per table item.
      ArrayList paddingCharValues = new ArrayList( 20 );
      StandardValue[] standardValues = null;

      if( context.Instance is TextBoxArea )
      {
        standardValues = CharStandardValueList;
      }

      // Instances other than TextBoxArea get null rather than an empty collection.
      if( standardValues == null
        || standardValues.Length == 0 )
      {
        return null;
      }

      foreach( StandardValue standardValue in standardValues )
      {
        paddingCharValues.Add( standardValue.PaddingChar );
      }

      returnValues = new TypeConverter.StandardValuesCollection( paddingCharValues );

      return returnValues;
    }

    public override bool GetStandardValuesExclusive( System.ComponentModel.ITypeDescriptorContext context )
    {
      // False lets the user type a character outside the standard list.
      return false;
    }
  }
}
