/*
 * Converts an HTML list tag (ol, ul or dl) into a document list. CreateDocXList adds a list with
 * nine indented default levels. PopulateList then finds that list again by NumId, builds the tag's
 * CSS properties and hands off to ApplyListPropertiesAndInsertListItems. That method records any
 * list-style-type as a per-level config and inserts one item per li, dt or dd child. ParseLiNode
 * fills each item: text and inline tags go into the current paragraph, p and h* tags start or
 * reuse an item, and nested ul, ol or dt children open a new list placed after the last paragraph.
 * That nested list is filled through PopulateList one level deeper, sharing the same levelsConfigs
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xceed.Drawing;

namespace Xceed.Document.NET
{
  internal static class HTMLList
  {
    /// <summary>
    /// Returns null unless the document, the tag and its name are all present. Any non-empty tag
    /// name gets a list: "ol" gives a numbered one and every other name a bulleted one, but
    /// PopulateList inserts items only for ol, ul and dl.
    /// </summary>
    internal static DocumentElement CreateDocXList( Document document, HtmlTag htmlListTag )
    {
      if( ( document != null ) && ( htmlListTag != null ) && !string.IsNullOrEmpty( htmlListTag.TagName ) )
      {
        ListOptions listOptions = new ListOptions( ) { ListType = htmlListTag.TagName == "ol" ? ListItemType.Numbered : ListItemType.Bulleted };
        // The default levels are set before AddList, so the list is created with left indentations
        // of 30, 42, and so on up to 126 for levels 0 to 8.
        SetListItemsDefaultMargins( listOptions );
        List docXList = document.AddList( listOptions );

        // Keyed first by list NumId, then by level index 0 to 8. The same dictionary is passed
        // down into every nested list built while the items are parsed.
        Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs = new Dictionary<int, Dictionary<int, ListLevelConfig>>( );

        //The documentElement NumId seems to be in sync with the docXList NumId, so it can be used to retrieve it from the dictionary.
        PopulateList( docXList.NumId, document, htmlListTag, levelsConfigs );

        // Only the top-level list is returned; nested lists are placed into the document after
        // paragraphs of this one.
        return docXList;
      }

      return null;
    }

    /// <summary>
    /// Finds the list by NumId among document.Lists and returns null when no list has that id. The
    /// level argument is the depth at which this list's items are added.
    /// </summary>
    internal static List PopulateList( int listId, Document document, HtmlTag htmlTag, Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs, int level = 0 )
    {
      List list = document.Lists.FirstOrDefault( li => li.NumId == listId );

      if( ( document != null ) && ( list != null ) )
      {
        ListOptions listOptions = list.ListOptions ?? new ListOptions( );

        // This replaces the options' LevelsConfigs with the nine default indented levels,
        // discarding whatever they held before.
        SetListItemsDefaultMargins( listOptions );

        // The tag's CSS properties are built here, before its non-inherited properties are read.
        CSSManager.BuildElementProperties( htmlTag );

        Dictionary<string, string> nonInheritedProperties = htmlTag.NonInheritedAttributesProperties;

        string tagName = htmlTag.TagName;
        if( !string.IsNullOrEmpty( tagName ) )
        {
          ApplyListPropertiesAndInsertListItems( document, htmlTag, level, levelsConfigs, list, listOptions, nonInheritedProperties, tagName );
        }
      }

      return list;
    }

    /// <summary>
    /// ol and ul follow the same steps apart from the list type. Each list-style or list-style-type
    /// property becomes a level config for the current level, and then the children are inserted.
    /// dl only switches the type to bulleted, and any other tag name does nothing.
    /// </summary>
    private static void ApplyListPropertiesAndInsertListItems( Document document, HtmlTag htmlTag, int level, Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs, List list, ListOptions listOptions, Dictionary<string, string> nonInheritedProperties, string tagName )
    {
      switch( tagName )
      {
        case "ol":
          listOptions.ListType = ListItemType.Numbered;

          // Entries with a null key or value are skipped. If a tag has both list-style and
          // list-style-type, whichever is enumerated last decides this level, because
          // SetListLevelConfig overwrites the level's entry.
          if( nonInheritedProperties != null && nonInheritedProperties.Count > 0 )
          {
            foreach( KeyValuePair<string, string> kvp in nonInheritedProperties )
            {
              string key = kvp.Key;
              string value = kvp.Value;

              if( key is null || value is null )
                continue;

              switch( key )
              {
                case "list-style":
                  CSSManager.GetListStyleCompositeProperties( value.ToLower(), out string _, out string _, out string listStyleType );
                  // we only need the list-style-type from the composite
                  SetListLevelConfig( document, listStyleType, level, levelsConfigs, list );
                  break;

                case "list-style-type":
                  SetListLevelConfig( document, value.ToLower( ), level, levelsConfigs, list );
                  break;
              }
            }
          }

          InsertListItems( htmlTag, level, list, levelsConfigs );
          break;


        case "ul":
          listOptions.ListType = ListItemType.Bulleted;

          if( nonInheritedProperties != null && nonInheritedProperties.Count > 0 )
          {
            foreach( KeyValuePair<string, string> kvp in nonInheritedProperties )
            {
              string key = kvp.Key;
              string value = kvp.Value;

              if( key is null || value is null )
                continue;

              switch( key )
              {
                case "list-style":
                  CSSManager.GetListStyleCompositeProperties( value.ToLower(), out string _, out string _, out string listStyleType );
                  // we only need the list-style-type from the composite
                  SetListLevelConfig( document, listStyleType, level, levelsConfigs, list );
                  break;

                case "list-style-type":
                  SetListLevelConfig( document, value.ToLower(), level, levelsConfigs, list );
                  break;
              }
            }
          }

          InsertListItems( htmlTag, level, list, levelsConfigs );
          break;

        case "dl":
          // A dl becomes a bulleted list whose terms and definitions are inserted as items.
          list.ListOptions.ListType = ListItemType.Bulleted;
          InsertListItems( htmlTag, level, list, levelsConfigs );
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Levels outside 0 to 8 are ignored, which matches the nine levels created by
    /// SetListItemsDefaultMargins. The CSS name is mapped to a NumberingFormat. The three bullet
    /// styles become NumberingFormat.bullet with a fixed font and glyph, and "none" clears the
    /// level text and start number. Every other format is stored as mapped, for example
    /// "upper-roman" becomes upperRoman, leaving the text and font unset.
    /// </summary>
    private static void SetListLevelConfig( Document document, string listStyleType, int level, Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs, List list )
    {
      if( level < 0 || level >= 9 )
        return;

      NumberingFormat numFormat = MapHtmlToWordsNumbering( listStyleType );

      // Each config starts with an empty Indentation, not the stepped left margin from the
      // defaults.
      ListLevelConfig levelConfig = new ListLevelConfig( ) { Indentation = new Indentation( ) };

      switch( numFormat )
      {
        case NumberingFormat.none:
          levelConfig.NumberingFormat = NumberingFormat.none;
          levelConfig.NumberingLevelText = string.Empty;
          levelConfig.StartNumber = null;
          break;

        case NumberingFormat.disc:
          levelConfig.NumberingFormat = NumberingFormat.bullet;
          levelConfig.Formatting = new Formatting( ) { FontFamily = new Font( "Symbol" ) };
          levelConfig.NumberingLevelText = char.ConvertFromUtf32( 183 ); // filled circle
          break;

        case NumberingFormat.circle:
          levelConfig.NumberingFormat = NumberingFormat.bullet;
          levelConfig.Formatting = new Formatting( ) { FontFamily = new Font( "Courier New" ) };
          levelConfig.NumberingLevelText = char.ConvertFromUtf32( 111 ); // 'o' character
          break;

        case NumberingFormat.square:
          levelConfig.NumberingFormat = NumberingFormat.bullet;
          levelConfig.Formatting = new Formatting( ) { FontFamily = new Font( "Wingdings" ) };
          levelConfig.NumberingLevelText = char.ConvertFromUtf32( 167 ); // character in Wingdings font
          break;

        default:
          levelConfig.NumberingFormat = numFormat;
          break;
      }

      // This one-entry dictionary is used only when the list's NumId has no entry yet.
      Dictionary<int, ListLevelConfig> levelConfigDict = new Dictionary<int, ListLevelConfig>( )
      {
        { level, levelConfig }
      };

      // When this NumId already has an entry, the level config is merged into it. That happens when a tag sets
      // both list-style and list-style-type, or when a second call is made for the same list.
      if( levelsConfigs.TryGetValue( list.NumId, out Dictionary<int, ListLevelConfig> existingDict ) )
        existingDict[ level ] = levelConfig;
      else
        levelsConfigs.Add( list.NumId, levelConfigDict );
    }

    /// <summary>
    /// Builds exactly nine levels. The left indentation starts at 30 and grows by 12 per level:
    /// level 0 is 30, level 1 is 42, and level 8 is 30 + 8 × 12 = 126.
    /// </summary>
    private static void SetListItemsDefaultMargins( ListOptions listOptions )
    {
      listOptions.LevelsConfigs = new ObservableCollection<ListLevelConfig>( );

      float indentationStep = 30;

      int index = 0;
      while( index < 9 )
      {
        ListLevelConfig listLevelconfig = new ListLevelConfig( ) { Indentation = new Indentation( ) { Left = indentationStep } };

        listOptions.LevelsConfigs.Add( listLevelconfig );
        indentationStep += 12;
        index++;
      }
    }

    /// <summary>
    /// Matching ignores case. A null or empty name gives none, and an unrecognised name such as
    /// "foo" falls back to lowerLetter rather than decimal. The disc, circle and square results are
    /// turned into bullets by SetListLevelConfig.
    /// </summary>
    private static NumberingFormat MapHtmlToWordsNumbering( string htmlNumbering )
    {
      if( string.IsNullOrEmpty( htmlNumbering ) )
        return NumberingFormat.none;

      switch( htmlNumbering.ToLower() )
      {
        case "none": return NumberingFormat.none;
        case "disc": return NumberingFormat.disc;
        case "circle": return NumberingFormat.circle;
        case "square": return NumberingFormat.square;
        case "decimal": return NumberingFormat.decimalNormal; // 1 2 3
        case "decimal-leading-zero": return NumberingFormat.decimalZero; // 01 02 03
        case "lower-roman": return NumberingFormat.lowerRoman;  // i, ii, iii, ...
        case "upper-roman": return NumberingFormat.upperRoman;  // I, II, III, ...
        case "lower-alpha":
        case "lower-latin": return NumberingFormat.lowerLetter;  // a, b, c, ...
        case "upper-alpha":
        case "upper-latin": return NumberingFormat.upperLetter;  // A, B, C, ...
        case "armenian":
        case "lower-armenian":
        // All three Armenian variants map to the same single format.
        case "upper-armenian": return NumberingFormat.russianLower;
        case "hebrew": return NumberingFormat.hebrew1;
        case "hiragana": return NumberingFormat.iroha;
        case "hiragana-iroha": return NumberingFormat.irohaFullWidth;
        case "japanese-formal": return NumberingFormat.japaneseLegal;
        case "japanese-informal": return NumberingFormat.japaneseCounting;
        case "korean-hangul-formal":
        case "korean-digital": return NumberingFormat.koreanLegal;
        case "korean-hanja-formal":
        case "korean-hanja-informal": return NumberingFormat.koreanCounting;
        case "simp-chinese-formal": return NumberingFormat.chineseLegalSimplified;
        case "trad-chinese-formal": return NumberingFormat.ideographLegalTraditional;
        case "thai":
        case "thai-numbers": return NumberingFormat.thaiNumbers;
        case "thai-letters": return NumberingFormat.thaiLetters;
        case "vietnamese-counting": return NumberingFormat.vietnameseCounting;
        default: return NumberingFormat.lowerLetter;
      }
    }

    /// <summary>
    /// A list tag with no children clears the list's Items and adds nothing.
    /// </summary>
    private static void InsertListItems( HtmlTag htmlTag, int level, List list, Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs )
    {
      List<HtmlNode> listNodes = htmlTag.Children;

      if( listNodes == null || listNodes.Count < 1 )
      {
        list.Items.Clear( );
        return;
      }

      for( int i = 0; i < listNodes.Count; i++ )
      {
        HtmlNode itemNode = listNodes[ i ];
        // Text nodes placed directly in the list are skipped here.
        if( !( itemNode is HtmlTag itemTag ) )
          continue;

        // Only li, dt and dd children become items. Text and other tags directly under the list are
        // skipped.
        if( itemTag.TagName != "li" && itemTag.TagName != "dt" && itemTag.TagName != "dd" )
          continue;

        CSSManager.BuildElementProperties( itemTag );

        // The first child fills the paragraph the list was created with, and each later one adds a
        // new item. When child 0 is text or a non-item tag, the first li calls AddListItem, which
        // writes into the initial paragraph while that one is still empty.
        Paragraph current = ( i == 0 ) ? list.Items.LastOrDefault() : list.AddListItem( "", level ).Items.LastOrDefault();
        if( current != null )
          ParseLiNode( itemNode, current, list, levelsConfigs, level );
      }
    }

    /// <summary>
    /// The comparison is case-sensitive, so "OL" is not recognised as a list.
    /// </summary>
    internal static bool IsList( string tagName )
    {
      return !string.IsNullOrEmpty( tagName ) && ( tagName == "ol" || tagName == "ul" || tagName == "dl" );
    }

    /// <summary>
    /// The node is restructured first, then its children are walked after RestructureLiItems has
    /// wrapped inline content in p tags where needed. The level can be raised temporarily for a
    /// nested list and is restored before the next child, so siblings stay at the caller's level.
    /// </summary>
    internal static void ParseLiNode( HtmlNode itemTag, Paragraph current, List list, Dictionary<int, Dictionary<int, ListLevelConfig>> levelsConfigs, int level = 0 )
    {
      HtmlNodeReorganizer.RestructureInvalidHtmlNode( itemTag );

      if( !( itemTag is HtmlTag itemHtmlTag ) )
        return;

      List<HtmlNode> subNodes = itemHtmlTag.Children;

      if( subNodes is null || subNodes.Count <= 0 )
        return;

      subNodes = RestructureLiItems( subNodes );

      foreach( HtmlNode child in subNodes )
      {
        // Empty text is skipped, as is text whose parent is not a tag. The rest is appended to the
        // current paragraph using the parent tag for formatting.
        if( child is HtmlText textChild )
        {
          string strContent = textChild.Text;
          if( string.IsNullOrEmpty( strContent ) )
            continue;

          HtmlNode childParent = textChild.Parent;
          if( !( childParent is HtmlTag textHtmlChild ) )
            continue;

          HTMLHelperFunctions.AppendContentToParagraph( current, textHtmlChild, strContent );
          continue;
        }

        HtmlTag childTag = child as HtmlTag;
        HtmlTag parentTag = childTag.Parent as HtmlTag;

        if( childTag is null || parentTag is null )
          continue;

        // to each item, its parent properties
        Dictionary<string, string> parentAttributesProperties = parentTag.InheritedAttributesProperties;
        Dictionary<string, string> currentTagAttributesProperties = new Dictionary<string, string>( );

        string childTagName = childTag.TagName;

        // dt is included here, so a dt inside an li opens a nested bulleted list instead of adding
        // text to the item.
        switch( childTagName )
        {
          case "ul":
          case "ol":
          case "dt":
            Paragraph lastParagraph = list?.Items.LastOrDefault();

            if( list is null || lastParagraph is null )
              break;

            Document document = list.Document;
            if( document is null )
              break;

            // The nested list gets default options. Its first item is inserted after the last
            // paragraph of the outer list, and the list returned by InsertListAfterSelf is the one
            // PopulateList fills.
            List nestedList = document.AddList(new ListOptions()
            {
              ListType = childTagName == "ol" ? ListItemType.Numbered : ListItemType.Bulleted
            });

            // For example, an li at level 0 holding a ul gets a nested first item at level 1.
            // PopulateList also receives 1, so the ul's own li items sit at level 1 and a ul
            // inside them reaches level 2.
            level++;

            Formatting formatting = new Formatting( );

            // Formatting stays a default Formatting when BuildElementProperties returns null. The
            // accumulated properties here are just the parent's inherited ones, because
            // currentTagAttributesProperties is still empty at this point.
            if( CSSManager.BuildElementProperties( childTag ) != null )
            {
              Dictionary<string, string> accumulatedProperties = new Dictionary<string, string>( parentAttributesProperties );

              CSSManager.UpdateAttributesProperties( accumulatedProperties, currentTagAttributesProperties );

              CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( childTag, accumulatedProperties );

              formatting = HTMLHelperFunctions.ConvertAttributesToFormatting( childTag, lastParagraph );
            }

            nestedList = lastParagraph.InsertListAfterSelf( nestedList.AddListItem( "", level, formatting ) );
            PopulateList( nestedList.NumId, document, childTag, levelsConfigs, level );

            level--;
            break;

          case "p":
          // Any tag name beginning with "h" lands here, "hr" included. Only h1 to h9 set a
          // heading; for the rest, the children are simply parsed into the paragraph.
          case string htag when htag.StartsWith("h"):
            // The last item is reused while it has no text; otherwise a new empty item is added at
            // the same level in the Normal style. Example: for an li holding <p>A</p><p>B</p>, "A"
            // fills the item created for the li and "B" gets a new item.
            Paragraph paragraph = list.Items.LastOrDefault();

            if( !string.IsNullOrEmpty( paragraph.Text ) )
            {
              list.AddListItem(string.Empty, level, null);
              paragraph = list.Items.LastOrDefault();

              //The base “Normal” style is the default style of any DOCX.
              paragraph.StyleId = "Normal";
            }

            switch( childTagName )
            {
              case "h1": paragraph.Heading( HeadingType.Heading1 ); break;
              case "h2": paragraph.Heading( HeadingType.Heading2 ); break;
              case "h3": paragraph.Heading( HeadingType.Heading3 ); break;
              case "h4": paragraph.Heading( HeadingType.Heading4 ); break;
              case "h5": paragraph.Heading( HeadingType.Heading5 ); break;
              case "h6": paragraph.Heading( HeadingType.Heading6 ); break;
              case "h7": paragraph.Heading( HeadingType.Heading7 ); break;
              case "h8": paragraph.Heading( HeadingType.Heading8 ); break;
              case "h9": paragraph.Heading( HeadingType.Heading9 ); break;
            }

            for( int j = 0; j < childTag.Children.Count; j++ )
              HtmlToWords.ParseChildren( childTag.Children[ j ], paragraph );

            break;

          // Inline tags are mapped to equivalent CSS properties, and unlisted tags add none. br
          // and img act directly on the current paragraph and then still fall through to the
          // property merge and child parsing below.
          default:
            switch( childTag.TagName )
            {
              case "strong":
              case "b":
                currentTagAttributesProperties.Add( "font-weight", "bold" );
                break;
              case "em":
              case "var":
              case "address":
              case "i":
                currentTagAttributesProperties.Add( "font-style", "italic" );
                break;
              case "small":
                currentTagAttributesProperties.Add( "font-size", "smaller" );
                break;
              case "big":
                currentTagAttributesProperties.Add( "font-size", "larger" );
                break;
              case "sub":
                currentTagAttributesProperties.Add( "vertical-align", "sub" );
                break;
              case "sup":
                currentTagAttributesProperties.Add( "vertical-align", "super" );
                break;
              case "ins":
                currentTagAttributesProperties.Add( "text-decoration", "underline" );
                break;
              case "strike":
              case "del":
              case "s":
                currentTagAttributesProperties.Add( "text-decoration", "line-through" );
                break;
              case "mark":
                currentTagAttributesProperties.Add( "background-color", "yellow" );
                break;
              case "tt":
                currentTagAttributesProperties.Add( "font-family", "Lucida Console" );
                break;
              case "kbd":
              case "pre":
              case "samp":
                currentTagAttributesProperties.Add( "font-family", "Courier New" );
                break;
              case "code":
                currentTagAttributesProperties.Add( "font-family", "Consolas" );
                currentTagAttributesProperties.Add( "background-color", "#f1f1f1" );
                break;
              case "br":
                current.Append( "\n" );
                break;
              case "img":
                HTMLHelperFunctions.InsertPictureInParagraph( current, childTag );
                break;
              default:
                break;
            }

            // The parent's inherited properties, overridden by the tag-implied ones, are merged
            // with the tag's own CSS before its children are parsed into the current paragraph.
            Dictionary<string, string> accumAttritubutesProperties = new Dictionary<string, string>( parentAttributesProperties );
            CSSManager.UpdateAttributesProperties( accumAttritubutesProperties, currentTagAttributesProperties );
            CSSManager.MergeAttributesFollowingCSSPrecedenceOrder( childTag, accumAttritubutesProperties );

            HtmlToWords.ParseChildren( childTag, current );

            break;
        }//end switch( childTagName )
      }//end forEach( HtmlNode child in subNodes )
    }

    /// <summary>
    /// The list is changed only when at least one child is a block element. In that case each text
    /// node and each inline tag is replaced, at the same index, by a new p tag that wraps it and
    /// has the same parent; block tags stay as they are. The same list instance is returned.
    /// </summary>
    private static List<HtmlNode> RestructureLiItems( List<HtmlNode> subNodes )
    {
      if( ContainsBlockElement( subNodes ) )
      {
        for( int i = 0; i < subNodes.Count; i++ )
        {
          HtmlNode node = subNodes[ i ];

          if( node is HtmlText || ( node is HtmlTag tag && !string.IsNullOrEmpty( tag.TagName ) && HTMLHelperFunctions.IsInlineElement( tag.TagName ) ) )
          {
            HtmlTag newNode = new HtmlTag( "p" )
            {
              Parent = node.Parent,
              Children = new List<HtmlNode>() { node }
            };

            subNodes[ i ] = newNode;
          }
        }
      }

      return subNodes;
    }

    /// <summary>
    /// Returns true when any child is a tag whose non-empty name HTMLHelperFunctions.IsBlockElement
    /// reports as a block; text nodes never count.
    /// </summary>
    private static bool ContainsBlockElement( List<HtmlNode> htmlNodes )
    {
      return htmlNodes.Any( node => node is HtmlTag tag && !string.IsNullOrEmpty( tag.TagName ) && HTMLHelperFunctions.IsBlockElement( tag.TagName ) );
    }
  }
}
