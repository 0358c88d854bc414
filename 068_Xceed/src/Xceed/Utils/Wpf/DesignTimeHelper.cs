/*
 * Adds design-time Description attributes to types and their members through an
 * AttributeTableBuilder, reading text from an optional XML documentation stream. Each lookup key
 * is the assembly name, "~", the full type name and, for members, "~" plus the member name, with
 * "_EV" appended for events. ExtractHelpSummary looks for a matching summary entry, follows a
 * content-import pointer when none exists, and reduces the markup to plain text. An empty result
 * adds no attribute, so without a documentation stream nothing is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Windows.Design.Interaction;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using System.Text.RegularExpressions;
using System.Windows.Media.Effects;

namespace Xceed.Utils.Wpf
{
  internal class DesignTimeHelper
  {
    public DesignTimeHelper( AttributeTableBuilder builder )
    {
      m_builder = builder;
    }

    /// <summary>
    /// A null stream leaves m_XMLDocumentation null; the whole stream is read and parsed at
    /// construction, and the reader is disposed afterwards.
    /// </summary>
    public DesignTimeHelper( AttributeTableBuilder builder, Stream xmlDocumentation )
    {
      m_builder = builder;

      if( xmlDocumentation != null )
      {
        using( StreamReader sr = new StreamReader( xmlDocumentation ) )
        {
          m_XMLDocumentation = XElement.Parse( sr.ReadToEnd() );
        }
      }
    }

    #region Public Methods
    /// <summary>
    /// Uses OwnerType, the type that registered the property, as the identifier's declaring type.
    /// </summary>
    public static PropertyIdentifier GetPropertyIdentifierFromDependencyProperty( DependencyProperty dependencyProperty )
    {
      return new PropertyIdentifier( dependencyProperty.OwnerType, dependencyProperty.Name );
    }

    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType )
    {
      this.SetClassDescriptionAttribute( ref errorLog, targetType, true );
    }

    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType, bool setPropertiesDescriptions )
    {
      if( targetType == null )
        return;

      // The class key has no trailing "~": assembly "MyLib" and type "MyLib.Widget" give
      // "MyLib~MyLib.Widget".
      string desc = this.ExtractHelpSummary( ref errorLog, targetType.Assembly.GetName().Name + "~" + targetType.FullName );

      if( desc.Length > 0 )
        m_builder.AddCustomAttributes( targetType, new DescriptionAttribute( desc ) );

      if( setPropertiesDescriptions == true )
      {
        // DeclaredOnly limits this to properties and events declared on targetType itself, so
        // inherited members get no description here.
        foreach( PropertyInfo pi in targetType.GetProperties( BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
        {
          // Do not document obsolete properties.
          if( pi.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length != 0 )
            continue;

          this.SetDescriptionAttribute( ref errorLog, targetType, pi.Name );
        }

        foreach( EventInfo ei in targetType.GetEvents( BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
        {
          // Do not document obsolete events.
          if( ei.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length != 0 )
            continue;

          this.SetDescriptionAttribute( ref errorLog, targetType, ei.Name );
        }
      }
    }

    /// <summary>
    /// Set the DesignerProperties.Description Attribute based on the provided target type
    /// using a collection of member descriptions.
    /// </summary>
    /// <param name="targetType">A Type instance representing the class.</param>
    /// <param name="members">
    /// Each item of the collection can be either a string representing the name of the member or the dependency property itself.
    /// </param>
    public void SetDescriptionAttribute( ref string errorLog, Type targetType, params object[] members )
    {
      if( targetType == null )
        return;

      // A property "Size" on the type above is looked up as "MyLib~MyLib.Widget~Size", an event
      // "Changed" as "MyLib~MyLib.Widget~Changed_EV".
      string baseName = targetType.Assembly.GetName().Name + "~" + targetType.FullName + "~";

      string currentMemberName;
      string desc;
      for( int i = 0; i < members.Length; ++i )
      {
        // Members that are neither strings nor dependency properties yield an empty name and are
        // skipped.
        currentMemberName = DesignTimeHelper.GetMemberName( targetType, members[ i ] );

        if( currentMemberName.Length > 0 )
        {
          desc = this.ExtractHelpSummary( ref errorLog, baseName + currentMemberName );

          // The attribute is applied under the member's plain name; the "_EV" suffix only affects
          // the documentation key.
          if( desc.Length > 0 )
            DesignTimeHelper.SetAttribute( m_builder, targetType, new DescriptionAttribute( desc ), members[ i ] );
        }
      }
    }

    /// <summary>
    /// Returns null when no member matches, or when several match and none has a declaring type
    /// whose simple name equals type.Name.
    /// </summary>
    public static MemberInfo GetMember( Type type, string memberName )
    {
      //Returning type.GetMember directly does not work as expected
      //due to the way reflection gets members and their DeclaringTypes.
      //see: http://social.msdn.microsoft.com/Forums/en-US/netfxbcl/thread/89f54d47-c8a3-40a7-a985-d9f452858a7f
      MemberInfo[] members = type.GetMember( memberName );

      if( ( members != null ) && ( members.Length > 0 ) )
      {
        int index = -1;

        if( members.Length > 1 )
        {
          //If there is multiple results, pick the most derived one.
          for( int i = 0; i < members.Length; ++i )
          {
            // The first match wins; only simple names are compared, not namespaces.
            if( ( members[ i ].DeclaringType.Name == type.Name ) && ( index < 0 ) )
              index = i;
          }
        }
        else
        {
          index = 0;
        }

        if( index >= 0 )
          return members[ index ];
      }

      return default( MemberInfo );
    }

    /// <summary>
    /// Each item is applied under its own name if it is a string, or under dp.Name if it is a
    /// DependencyProperty; items of any other type are ignored.
    /// </summary>
    public static void SetAttribute( AttributeTableBuilder builder, Type targetType, Attribute attributeValue, params object[] members )
    {
      string propertyName;
      DependencyProperty dp;

      for( int i = 0; i < members.Length; ++i )
      {
        propertyName = members[ i ] as string;

        //object is a string, use string to add the custom attribute.
        if( object.ReferenceEquals( propertyName, null ) )
        {
          dp = members[ i ] as DependencyProperty;

          //object is a DependencyProperty, use its name to add the custom attribute.
          if( object.ReferenceEquals( dp, null ) == false )
            builder.AddCustomAttributes( targetType, dp.Name, attributeValue );
        }
        else
          builder.AddCustomAttributes( targetType, propertyName, attributeValue );
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// errorLog is appended to, never cleared, so warnings from several calls accumulate.
    /// </summary>
    private string ExtractHelpSummary( ref string errorLog, string memberName )
    {
      if( m_XMLDocumentation == null )
        return string.Empty;

      // Only direct "c" children of the root are searched, matching both the member key in "eid"
      // and the summary topic in "tid".
      IEnumerable<XElement> topics = m_XMLDocumentation.Elements( "c" )
        .Where( topic => (string)topic.Attribute( "eid" ) == memberName && (string)topic.Attribute( "tid" ) == HelpTopicID );

      string desc = string.Empty;

      if( topics.Count() > 0 )
      {
        // Duplicates are logged but the first entry is still used.
        if( topics.Count() > 1 )
          errorLog += "Warning: Found multiple entries for " + memberName + " documentation." + Environment.NewLine;

        desc = topics.ElementAt( 0 ).Value;
      }
      else
      {
        // Try to find the "imported-style" documentation ( just a content pointer )
        topics = m_XMLDocumentation.Elements( "c" ).Where( topic => (string)topic.Attribute( "eid" ) == memberName && (string)topic.Attribute( "tid" ) == "##COMMENTS_FROM" );

        if( topics.Count() > 0 )
        {
          // Reset the member name, we need to find its minimal content import.
          string importedMemberName = string.Empty;

          Match match;
          // A pointer whose filter contains the summary topic wins and stops the scan; otherwise
          // the last pointer with an empty filter is used. The chosen source name is then looked
          // up again through a recursive call.
          for( int i = 0; i < topics.Count(); ++i )
          {
            match = m_contentImportSyntax.Match( topics.ElementAt( i ).Value );

            if( match.Success == true )
            {
              string filter = match.Result( "${Filter}" );

              if( filter == "" || filter.Contains( HelpTopicID ) == true )
              {
                importedMemberName = match.Result( "${MemberName}" );

                if( filter.Contains( HelpTopicID ) == true )
                  //It's a complete match, therefore it's not required to look further.
                  break;
              }
            }
          }

          // Try and find an entry in the main doc for the member, and use its description.
          if( importedMemberName.Length > 0 )
            return this.ExtractHelpSummary( ref errorLog, importedMemberName );
        }
      }

      // Cleanup order matters: comments are stripped before generic tags, because the tag pattern
      // stops at the first ">" and would cut a comment that contains one.
      if( desc.Length > 0 )
      {
        // Customized macros
        desc = desc.Replace( "&nbsp;", " " );
        // "%Name:target%" is reduced to Name.
        desc = m_helpLink.Replace( desc, new MatchEvaluator( HelpLinkMatchEvaluator ) );
        // "$$null$$" in any case becomes "a null reference"; any other "$$X$$" becomes X.
        desc = m_macro.Replace( desc, new MatchEvaluator( MacroMatchEvaluator ) );
        desc = m_htmlComment.Replace( desc, "" );
        desc = m_htmlTag.Replace( desc, "" );
      }

      return desc;
    }

    private static string HelpLinkMatchEvaluator( Match match )
    {
      return match.Result( "${Name}" );
    }

    private static string MacroMatchEvaluator( Match match )
    {
      string macro = match.Result( "${MacroName}" ).ToLower();

      switch( macro )
      {
        case "null":
          return "a null reference";
      }

      return match.Result( "${MacroName}" );
    }

    private static string GetMemberName( Type targetType, object memberDescription )
    {
      DependencyProperty dp = memberDescription as DependencyProperty;

      string memberName = string.Empty;

      if( object.ReferenceEquals( dp, null ) == true )
      {
        if( memberDescription is string )
        {
          // A string that names an event on targetType gets the event suffix, so "Changed" becomes
          // "Changed_EV".
          memberName = ( string )memberDescription;

          // Event have a specific Naming convention. Append its suffix.
          if( targetType.GetEvent( memberName ) != null )
            memberName += EventNamingConvention;
        }
      }
      else
      {
        memberName = dp.Name;
      }

      return memberName;
    }
    #endregion

    #region Private Data Members
    /// <summary>
    /// Topic id that marks summary entries; it is also searched for in import filters.
    /// </summary>
    private const string HelpTopicID = "##SUMMARY";
    private const string EventNamingConvention = "_EV";

    private AttributeTableBuilder m_builder;
    private XElement m_XMLDocumentation;

    private Regex m_helpLink = new Regex( @"%(?<Name>.+?):.+?%", RegexOptions.Compiled | RegexOptions.CultureInvariant );

    private Regex m_macro = new Regex( @"\$\$(?<MacroName>.+?)\$\$", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private Regex m_htmlComment = new Regex( @"<!--.+?-->", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private Regex m_htmlTag = new Regex( @"<.+?>", RegexOptions.Compiled | RegexOptions.CultureInvariant );

    //Example of Syntax: Source="<MemberName>", Filter="##SUMMARY"
    private Regex m_contentImportSyntax = new Regex( @"^Source=""(?<MemberName>.+?)"", Filter=""(?<Filter>.*?)""", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    #endregion
  }
}
