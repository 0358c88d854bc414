using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  internal static class HelperFunctions
  {
    /// <summary>A 1 x 1 transparent PNG: the blank picture of a signature line.</summary>
    internal static readonly byte[] BlankPng = Convert.FromBase64String( "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==" );

    /// <summary>The part the package's officeDocument relationship points at.</summary>
    internal static PackagePart GetMainDocumentPart( Package package )
    {
      var relationship = package.GetRelationshipsByType( Document.OfficeDocumentRelType ).FirstOrDefault();
      if( relationship == null )
        return package.GetParts().FirstOrDefault( p => p.ContentType == Document.MainContentType );
      var uri = PackUriHelper.ResolvePartUri( new Uri( "/", UriKind.Relative ), relationship.TargetUri );
      return package.PartExists( uri ) ? package.GetPart( uri ) : null;
    }

    /// <summary>Creates the (empty) relationships part at the uri when there is none.</summary>
    internal static void CreateRelsPackagePart( Package package, Uri uri )
    {
      if( package.PartExists( uri ) )
        return;
      var part = package.CreatePart( uri, "application/vnd.openxmlformats-package.relationships+xml", CompressionOption.Normal );
      Document.WritePart( part, new XDocument( new XElement( Document.rel + "Relationships" ) ) );
    }

    /// <summary>
    /// A relationship id unique across the package's parts ("R" and 16 hex digits, as .NET makes
    /// them). Mono numbers ids per part (Re0, Re1...), so the pieces Split makes, which keep the
    /// source's ids, would find them already taken by their own parts.
    /// </summary>
    internal static string NewRelationshipId()
    {
      return "R" + Guid.NewGuid().ToString( "N" ).Substring( 0, 16 );
    }

    /// <summary>The id of the part's relationship to the target, created when there is none.</summary>
    internal static string GetOrGenerateRel( Uri target, PackagePart part, TargetMode targetMode, string relationshipType )
    {
      var targetString = target.OriginalString;
      var existing = part.GetRelationshipsByType( relationshipType ).FirstOrDefault( r => r.TargetUri.OriginalString == targetString
        || ( !r.TargetUri.IsAbsoluteUri && PackUriHelper.ResolvePartUri( part.Uri, r.TargetUri ).OriginalString == targetString ) );
      if( existing != null )
        return existing.Id;
      var relative = targetMode == TargetMode.Internal && targetString.StartsWith( "/" ) ? PackUriHelper.GetRelativeUri( part.Uri, target ) : target;
      return part.CreateRelationship( relative, targetMode, relationshipType ).Id;
    }

    /// <summary>Removes the package's digital-signature relationships that point at the part.</summary>
    internal static void DeleteSignatureRelationship( Document document, string partUri )
    {
      var package = document._package;
      foreach( var relationship in package.GetRelationships().ToList() )
        if( relationship.TargetUri.OriginalString.TrimStart( '/' ) == partUri.TrimStart( '/' ) )
          package.DeleteRelationship( relationship.Id );
      var originUri = new Uri( "/_xmlsignatures/origin.sigs", UriKind.Relative );
      if( package.PartExists( originUri ) )
      {
        var origin = package.GetPart( originUri );
        foreach( var relationship in origin.GetRelationships().ToList() )
          if( PackUriHelper.ResolvePartUri( origin.Uri, relationship.TargetUri ).OriginalString == partUri )
            origin.DeleteRelationship( relationship.Id );
      }
    }

    /// <summary>One more than the highest wp:docPr id of the body.</summary>
    internal static int GetNextDocPrId( Document document )
    {
      return document._mainDoc.Descendants( Document.wp + "docPr" ).Select( e => { int id; return int.TryParse( e.Attribute( "id" )?.Value, out id ) ? id : 0; } ).DefaultIfEmpty( 0 ).Max() + 1;
    }

    /// <summary>The attribute's value, or the default value when it is missing.</summary>
    internal static string GetAttribute( this XElement element, XName name, string defaultValue = null )
    {
      var attribute = element?.Attribute( name );
      return attribute == null ? defaultValue : attribute.Value;
    }

    /// <summary>RRGGBB.</summary>
    internal static string ToHex( this Color color )
    {
      return color.R.ToString( "X2" ) + color.G.ToString( "X2" ) + color.B.ToString( "X2" );
    }

    internal static string GetXmlNameFromEnum( this ChartLegendPosition position )
    {
      return XElementHelpers.GetXmlName( position );
    }
  }

  /// <summary>Enum values read from and written to XML attributes under their XmlName (or their own name).</summary>
  internal static class XElementHelpers
  {
    internal static string GetXmlName( Enum value )
    {
      var field = value.GetType().GetField( value.ToString() );
      var attribute = field?.GetCustomAttribute<XmlNameAttribute>();
      return attribute != null ? attribute.XmlName : value.ToString();
    }

    internal static T GetValueToEnum<T>( XElement element, string attributeName )
    {
      var value = element?.Attribute( attributeName )?.Value;
      if( value == null )
        return default( T );
      var type = Nullable.GetUnderlyingType( typeof( T ) ) ?? typeof( T );
      foreach( Enum item in Enum.GetValues( type ) )
        if( GetXmlName( item ) == value )
          return ( T )( object )item;
      throw new ArgumentException( "Invalid value " + value + " for " + type.Name + "." );
    }

    internal static T GetValueToEnum<T>( this XElement element )
    {
      return GetValueToEnum<T>( element, "val" );
    }

    internal static void SetValueFromEnum<T>( this XElement element, T value, string attributeName = "val" )
    {
      element.SetAttributeValue( attributeName, value == null ? null : GetXmlName( ( Enum )( object )value ) );
    }
  }

  /// <summary>Revision save ids (w:rsid): eight hex digits.</summary>
  internal static class MicrosoftWordRsidGenerator
  {
    private static readonly Random s_random = new Random();

    internal static string CreateRsidR()
    {
      lock( s_random )
        return s_random.Next( 0x00100000, int.MaxValue ).ToString( "X8", CultureInfo.InvariantCulture );
    }
  }

  public class TableOfContents
  {
    /// <summary>The bookmark a PAGEREF field's instruction in the paragraph names, or null.</summary>
    internal static string GetPageRefInstrTextBookmarkId( XElement paragraphXml )
    {
      var instruction = paragraphXml?.Descendants( Document.w + "instrText" ).Select( e => e.Value.Trim() ).FirstOrDefault( t => t.StartsWith( "PAGEREF", StringComparison.OrdinalIgnoreCase ) );
      if( instruction == null )
        return null;
      var parts = instruction.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
      return parts.Length > 1 ? parts[ 1 ] : null;
    }
  }
}
