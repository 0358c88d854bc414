using System;
using System.ComponentModel;
using System.Globalization;
using Xunit;

namespace Xceed.Editors.Tests
{
  /// <summary>
  /// D2: the design converters the editors' properties name, found through TypeDescriptor (no
  /// control is created, no display needed).
  /// </summary>
  public class ConverterTests
  {
    private static TypeConverter ConverterOf( Type type, string property )
    {
      // The converter attached to the property, found through TypeDescriptor as the property grid
      // finds it.
      return TypeDescriptor.GetProperties( type )[ property ].Converter;
    }

    [Fact]
    public void D2_NumericFormatSpecifierConverterTranslatesDescriptionsAndCodes()
    {
      TypeConverter converter = ConverterOf( typeof( WinNumericTextBox ), "DisplayFormatSpecifier" );
      Assert.Equal( "Xceed.Editors.Design.NumericFormatSpecifierConverter", converter.GetType().FullName );

      // A description converts to its standard numeric format code: "Currency" to "c".
      Assert.Equal( "c", converter.ConvertFrom( null, CultureInfo.InvariantCulture, "Currency" ) );
      // A code that is no description passes through as it is.
      Assert.Equal( "n2", converter.ConvertFrom( null, CultureInfo.InvariantCulture, "n2" ) );
      // Seven standard entries are offered in the drop-down list.
      Assert.Equal( 7, converter.GetStandardValues( null ).Count );
    }

    [Fact]
    public void D2_NumericDataTypeConverterOffersOnlyNumericTypes()
    {
      TypeConverter converter = ConverterOf( typeof( WinNumericTextBox ), "DataType" );
      Assert.Equal( "Xceed.Editors.Design.NumericDataTypeConverter", converter.GetType().FullName );

      TypeConverter.StandardValuesCollection values = converter.GetStandardValues( null );
      Assert.Contains( typeof( decimal ), values.Cast<Type>() );
      Assert.DoesNotContain( typeof( string ), values.Cast<Type>() );
      // A type's full name as text converts back to the Type.
      Assert.Equal( typeof( int ), converter.ConvertFrom( null, CultureInfo.InvariantCulture, typeof( int ).ToString() ) );
    }

    [Fact]
    public void D2_PaddingCharConverterReadsDescriptionsAndFirstCharacters()
    {
      TypeConverter converter = ConverterOf( typeof( TextBoxArea ), "MaskPromptChar" );
      Assert.Equal( "Xceed.Editors.Design.PaddingCharTypeConverter", converter.GetType().FullName );

      Assert.Equal( ' ', converter.ConvertFrom( null, CultureInfo.InvariantCulture, "(Space)" ) );
      // Text that is no description converts to its first character.
      Assert.Equal( 'x', converter.ConvertFrom( null, CultureInfo.InvariantCulture, "xyz" ) );
      Assert.Equal( "(Underscore)", converter.ConvertTo( null, CultureInfo.InvariantCulture, '_', typeof( string ) ) );
      // A character without a description converts to itself as text.
      Assert.Equal( "%", converter.ConvertTo( null, CultureInfo.InvariantCulture, '%', typeof( string ) ) );
    }

    [Fact]
    public void D2_AppearanceObjectsExpandWithABlankLine()
    {
      TypeConverter converter = ConverterOf( typeof( WinCalculator ), "FormulaBox" );
      Assert.True( converter.GetPropertiesSupported() );
      // Expandable appearance objects show an empty string as their value in the grid.
      Assert.Equal( string.Empty, converter.ConvertTo( null, CultureInfo.InvariantCulture, new object(), typeof( string ) ) );
    }
  }

  internal static class CollectionExtensions
  {
    /// <summary>
    /// Turns a non-generic ICollection into IEnumerable&lt;T&gt; for the assertions; an item that
    /// is not a T throws on the cast.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<T> Cast<T>( this System.Collections.ICollection collection )
    {
      foreach( object item in collection )
        yield return ( T )item;
    }
  }
}
