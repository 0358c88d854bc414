using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.Document.NET
{
	#region HtmlDomSerializer

	/// <summary>
	/// Visitor pattern implementation for serializing HTML DOM to text.
	/// </summary>
	internal sealed class HtmlDomSerializer : IHtmlDomVisitor
	{
		#region Fields

		/// <summary>
		/// One instance collects messages and reuses a single buffer, so it must not be used from
		/// two threads at once.
		/// </summary>
		private readonly IHtmlDoctypeStrategy _strategy;
		private readonly bool _minify;
		private readonly bool _validate;
		private readonly StringBuilder _output;
		private readonly List<string> _validationMessages;
		private int _indentLevel;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomSerializer"/> class.
		/// </summary>
		/// <param name="strategy">The doctype strategy to use.</param>
		/// <param name="minify">Whether to minify the output.</param>
		/// <param name="validate">Whether to perform validation.</param>
		internal HtmlDomSerializer( IHtmlDoctypeStrategy strategy, bool minify, bool validate )
		{
			if( strategy == null )
				throw new ArgumentNullException( "strategy" );

			_strategy = strategy;
			_minify = minify;
			_validate = validate;
			_output = new StringBuilder();
			_validationMessages = new List<string>();
			_indentLevel = 0;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Serializes an HTML DOM element tree to text.
		/// </summary>
		/// <param name="rootElement">The root element to serialize.</param>
		/// <returns>The serialized HTML text.</returns>
		internal string Serialize( HtmlDomElement rootElement )
		{
			if( rootElement == null )
				throw new ArgumentNullException( "rootElement" );

			// The buffer and indent level are reset before each run, but validation messages from
			// earlier runs are kept.
			_output.Clear();
			_indentLevel = 0;

			// Add XML declaration if required
			string xmlDeclaration = _strategy.GetXmlDeclaration();
			// Null means no XML declaration, but an empty string is still written together with a
			// newline.
			if( xmlDeclaration != null )
			{
				_output.Append( xmlDeclaration );
				AppendNewline();
			}

			// Add DOCTYPE
			string doctype = _strategy.GetDoctypeDeclaration();
			if( !string.IsNullOrEmpty( doctype ) )
			{
				_output.Append( doctype );
				AppendNewline();
			}

			// Serialize root element
			rootElement.Accept( this );

			return _output.ToString();
		}

		/// <summary>
		/// Serializes an HTML document to text.
		/// </summary>
		/// <param name="document">The document to serialize.</param>
		/// <returns>The serialized HTML text.</returns>
		internal string Serialize( HtmlDomDocument document )
		{
			if( document == null )
				throw new ArgumentNullException( "document" );

			_output.Clear();
			_indentLevel = 0;

			// Add XML declaration if required
			string xmlDeclaration = _strategy.GetXmlDeclaration();
			if( xmlDeclaration != null )
			{
				_output.Append( xmlDeclaration );
				AppendNewline();
			}

			// Add DOCTYPE
			string doctype = _strategy.GetDoctypeDeclaration();
			if( !string.IsNullOrEmpty( doctype ) )
			{
				_output.Append( doctype );
				AppendNewline();
			}

			// Serialize root element
			if( document.Root != null )
			{
				document.Root.Accept( this );
			}

			return _output.ToString();
		}

		/// <summary>
		/// Serializes an HTML document to a stream.
		/// </summary>
		/// <param name="document">The document to serialize.</param>
		/// <param name="outputStream">The stream to write the serialized HTML to.</param>
		internal void Serialize( HtmlDomDocument document, Stream outputStream )
		{
			if( outputStream == null )
				throw new ArgumentNullException( "outputStream" );

			string serializedHtml = Serialize( document );
			// Written as UTF-8 with no byte order mark; the stream is not flushed or closed here.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes( serializedHtml );
			outputStream.Write( bytes, 0, bytes.Length );
		}

		/// <summary>
		/// Gets collected validation messages.
		/// </summary>
		/// <returns>The list of validation messages.</returns>
		internal IList<string> GetValidationMessages()
		{
			// This is the live list, not a copy, and it keeps growing across calls to Serialize.
			return _validationMessages;
		}

		#endregion

		#region Element Elements

		// HashSet of element names whose content should not be HTML-encoded
		private static readonly HashSet<string> RawContentElements = new HashSet<string >( StringComparer.OrdinalIgnoreCase)
		{
			"script", "style"
		};

		// Inline elements that should not have newlines after opening/before closing tags
		private static readonly HashSet<string> InlineElements = new HashSet<string >( StringComparer.OrdinalIgnoreCase)
		{
			"a", "abbr", "b", "bdo", "br", "cite", "code", "dfn", "em", "i", "img",
			"input", "kbd", "label", "mark", "q", "s", "samp", "small", "span",
			"strong", "sub", "sup", "time", "u", "var", "wbr"
		};

		#endregion

		#region IHtmlDomVisitor Implementation

		/// <summary>
		/// Visits an element node for serialization.
		/// </summary>
		/// <param name="element">The element to serialize.</param>
		void IHtmlDomVisitor.VisitElement( HtmlDomElement element )
		{
			if( element == null )
				return;

			string normalizedTagName = _strategy.NormalizeElementName( element.TagName );
			bool isVoid = _strategy.IsVoidElement( normalizedTagName );
			// Matching is case-insensitive, so "SPAN" is also treated as inline.
			bool isInline = InlineElements.Contains( normalizedTagName );

			// Validate element if requested
			if( _validate )
			{
				IList<string> messages = _strategy.ValidateElement( element );
				if( messages != null && messages.Count > 0 )
				{
					_validationMessages.AddRange( messages );
				}
			}

			// Add indentation before opening tag (unless inline)
			if( !isInline)
			{
				AppendIndent();
			}

			// Open tag
			_output.Append( "<" );
			_output.Append( normalizedTagName );

			// Add namespace declarations for root element
			if( element.Parent == null )
			{
				string rootNamespace = _strategy.GetRootNamespace();
				// The DOM builder may already have set it as the root's attribute.
				if( rootNamespace != null && !element.Attributes.ContainsKey( "xmlns" ) )
				{
					_output.Append( " xmlns=" );
					_output.Append( _strategy.SerializeAttributeValue( "xmlns", rootNamespace ) );
				}

				IDictionary<string, string> additionalNS = _strategy.GetAdditionalNamespaces();
				if( additionalNS != null )
				{
					foreach( KeyValuePair<string, string> ns in additionalNS )
					{
						_output.Append( " xmlns:" );
						_output.Append( ns.Key );
						_output.Append( "=" );
						_output.Append( _strategy.SerializeAttributeValue( "xmlns:" + ns.Key, ns.Value ) );
					}
				}
			}

			// Add class attribute if CSS classes exist
			string classAttr = element.GetClassAttributeValue();
			// This writes the class and style values into the element's own Attributes, so
			// serializing changes the tree, and any explicit "class" or "style" attribute is
			// overwritten.
			if( classAttr != null )
			{
				element.Attributes[ _strategy.NormalizeAttributeName( "class" ) ] = classAttr;
			}

			// Add style attribute if inline styles exist
			string styleAttr = element.GetStyleAttributeValue();
			if( styleAttr != null )
			{
				element.Attributes[ _strategy.NormalizeAttributeName( "style" ) ] = styleAttr;
			}

			// Add attributes
			foreach( KeyValuePair<string, string> attribute in element.Attributes )
			{
				// Names are normalized again here, because keys added by callers may not be
				// normalized yet.
				string normalizedAttrName = _strategy.NormalizeAttributeName( attribute.Key );
				string attrValue = attribute.Value;

				_output.Append( " " );
				_output.Append( normalizedAttrName );

				// Check if this is a boolean attribute (HTML5)
				if( IsBooleanAttribute( normalizedAttrName ) && !_strategy.RequiresFullBooleanAttributes )
				{
					// For boolean attributes in HTML5 mode, output value only if it's not empty and differs from the attribute name
					if( !string.IsNullOrEmpty( attrValue ) &&
					    !string.Equals( attrValue, normalizedAttrName, StringComparison.OrdinalIgnoreCase ) &&
					    !string.Equals( attrValue, string.Empty, StringComparison.OrdinalIgnoreCase ) )
					{
						_output.Append( "=" );
						_output.Append( _strategy.SerializeAttributeValue( normalizedAttrName, attrValue ) );
					}
				}
				else
				{
					_output.Append( "=" );
					_output.Append( _strategy.SerializeAttributeValue( normalizedAttrName, attrValue ) );
				}
			}

			// Handle void elements
			if( isVoid )
			{
				// A void element gets no closing tag and its children are never written.
				_output.Append( _strategy.GetVoidElementClosing() );
				if( !isInline )
				{
					AppendNewline();
				}
				return;
			}

			// Close opening tag
			_output.Append( ">" );

			// Check if this element contains any block-level child elements (requires newlines)
			bool hasBlockChildren = false;
			// This checks the raw TagName, not the normalized name used for the element itself.
			foreach( HtmlDomNode child in element.Children )
			{
				if( child is HtmlDomElement childElement && !InlineElements.Contains( childElement.TagName ) )
				{
					hasBlockChildren = true;
					break;
				}
			}

			// Newlines and a deeper indent are used only when a block child exists, so text-only
			// content stays on the same line as its tags.
			if( hasBlockChildren )
			{
				AppendNewline();
				_indentLevel++;
			}

			// Serialize children with appropriate formatting
			foreach( HtmlDomNode child in element.Children )
			{
				child.Accept( this );
			}

			// Close element
			if( hasBlockChildren )
			{
				_indentLevel--;
				AppendIndent();
			}

			_output.Append( "</" );
			_output.Append( normalizedTagName );
			_output.Append( ">" );

			if( !isInline )
			{
				AppendNewline();
			}
		}

		/// <summary>
		/// Visits a text node for serialization.
		/// </summary>
		/// <param name="text">The text node to serialize.</param>
		void IHtmlDomVisitor.VisitText( HtmlDomText text )
		{
			if( text == null )
				return;

			// Check if parent element should not have HTML encoding
			HtmlDomElement parentElement = text.Parent as HtmlDomElement;
			// Text inside script or style is written unencoded, so the text must not contain a
			// matching closing tag.
			if( parentElement != null && RawContentElements.Contains( parentElement.TagName ) )
			{
				// Don't encode content for script/style elements
				_output.Append( text.Text );
			}
			else
			{
				_output.Append( EscapeHtmlText( text.Text ) );
			}
		}

		/// <summary>
		/// Visits a raw content node for serialization.
		/// </summary>
		/// <param name="rawContent">The raw content node to serialize.</param>
		void IHtmlDomVisitor.VisitRawContent( HtmlDomRawContent rawContent )
		{
			if( rawContent == null )
				return;

			AppendIndent();
			_output.Append( rawContent.RawHtml );
			AppendNewline();
		}

		/// <summary>
		/// Visits a comment node for serialization.
		/// </summary>
		/// <param name="comment">The comment node to serialize.</param>
		void IHtmlDomVisitor.VisitComment( HtmlDomComment comment )
		{
			if( comment == null )
				return;

			AppendIndent();
			_output.Append( "<!--" );
			// Changing "--" to "- -" stops the text from ending the comment early.
			string commentText = comment.Text;
			while( commentText.Contains( "--" ) )
				commentText = commentText.Replace( "--", "- -" );
			_output.Append( commentText ); // Escape double dashes
			_output.Append( "-->" );
			AppendNewline();
		}

		#endregion

		#region Private Helper Methods

		/// <summary>
		/// Appends indentation based on current indent level.
		/// </summary>
		private void AppendIndent()
		{
			if( _minify )
				return;

			for( int i = 0; i < _indentLevel; i++ )
			{
				_output.Append( "  " ); // 2 spaces per level
			}
		}

		/// <summary>
		/// Appends a newline character if not minifying.
		/// </summary>
		private void AppendNewline()
		{
			if( _minify )
				return;

			_output.Append( "\n" );
		}

		/// <summary>
		/// Escapes HTML text content.
		/// </summary>
		/// <param name="text">The text to escape.</param>
		/// <returns>The escaped text.</returns>
		private string EscapeHtmlText( string text )
		{
			if( string.IsNullOrEmpty( text ) )
				return string.Empty;

			StringBuilder escaped = new StringBuilder( text.Length );

			for( int i = 0; i < text.Length; i++ )
			{
				char c = text[ i ];
				switch( c )
				{
					case '&':
						escaped.Append( "&amp;" );
						break;
					case '<':
						escaped.Append( "&lt;" );
						break;
					case '>':
						escaped.Append( "&gt;" );
						break;
					case '"':
						escaped.Append( "&quot;" );
						break;
					// A non-breaking space becomes "&nbsp;", or a numeric reference in XML mode.
					case '\u00A0': // Non-breaking space
						escaped.Append( _strategy.RequiresXmlWellFormedness ? "&#xA0;" : "&nbsp;" );
						break;
					default:
						// For XML well-formedness, encode non-ASCII characters
						if( _strategy.RequiresXmlWellFormedness && c > 127 )
						{
							int codePoint = c;
							if( char.IsHighSurrogate( c ) && i + 1 < text.Length && char.IsLowSurrogate( text[ i + 1 ] ) )
							{
								codePoint = char.ConvertToUtf32( c, text[ i + 1 ] );
								i++;
							}
							escaped.Append( string.Format( CultureInfo.InvariantCulture, "&#x{0:X};", codePoint ) );
						}
						else
						{
							escaped.Append( c );
						}
						break;
				}
			}

			return escaped.ToString();
		}

		/// <summary>
		/// Checks if an attribute is a boolean attribute (HTML5).
		/// </summary>
		/// <param name="attributeName">The attribute name to check.</param>
		/// <returns>True if it's a boolean attribute, false otherwise.</returns>
		private bool IsBooleanAttribute( string attributeName )
		{
			// HTML5 boolean attributes
			switch( attributeName )
			{
				// Matching is case-sensitive, so the name must already be normalized to lowercase
				// to match here.
				case "allowfullscreen":
				case "async":
				case "autofocus":
				case "autoplay":
				case "checked":
				case "controls":
				case "default":
				case "defer":
				case "disabled":
				case "formnovalidate":
				case "hidden":
				case "ismap":
				case "loop":
				case "multiple":
				case "muted":
				case "nomodule":
				case "novalidate":
				case "open":
				case "playsinline":
				case "readonly":
				case "required":
				case "reversed":
				case "selected":
					return true;
				default:
					return false;
			}
		}

		#endregion
	}

	#endregion
}
