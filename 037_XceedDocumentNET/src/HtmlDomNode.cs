using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Linq;

namespace Xceed.Document.NET
{
	#region HtmlDomNode

	/// <summary>
	/// Base class for all HTML DOM nodes.
	/// </summary>
	internal abstract class HtmlDomNode
	{
		#region Abstract Methods

		/// <summary>
		/// Accepts a visitor for serialization.
		/// </summary>
		/// <param name="visitor">The visitor to accept.</param>
		internal abstract void Accept( IHtmlDomVisitor visitor );

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the parent node.
		/// </summary>
		internal HtmlDomNode Parent { get; set; }

		#endregion
	}

	#endregion

	#region HtmlDomElement

	/// <summary>
	/// Represents an HTML element node in the DOM.
	/// </summary>
	internal sealed class HtmlDomElement : HtmlDomNode, IHtmlElement
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomElement"/> class.
		/// </summary>
		/// <param name="tagName">The HTML tag name.</param>
		internal HtmlDomElement( string tagName )
		{
			TagName = tagName;
			// Attributes, classes and inline styles use sorted collections, so each is written in
			// ordinal key order, not insertion order, and the output is stable from run to run.
			Attributes = new SortedDictionary<string, string>();
			Children = new List<HtmlDomNode>();
			// A set, so adding the same class twice leaves one entry.
			CssClasses = new SortedSet<string>();
			InlineStyles = new SortedDictionary<string, string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the tag name.
		/// </summary>
		internal string TagName { get; set; }

		/// <summary>
		/// Gets the dictionary of attributes.
		/// </summary>
		internal SortedDictionary<string, string> Attributes { get; private set; }

		/// <summary>
		/// Gets the list of child nodes.
		/// </summary>
		internal List<HtmlDomNode> Children { get; private set; }

		/// <summary>
		/// Gets the collection of CSS classes.
		/// </summary>
		internal SortedSet<string> CssClasses { get; private set; }

		/// <summary>
		/// Gets the dictionary of inline styles.
		/// </summary>
		internal SortedDictionary<string, string> InlineStyles { get; private set; }

		#endregion

		#region IHtmlElement Properties

		/// <summary>
		/// Gets the element tag name (IHtmlElement).
		/// </summary>
		string IHtmlElement.TagName
		{
			get
			{
				return TagName;
			}
		}

		/// <summary>
		/// Gets the element attributes (IHtmlElement).
		/// </summary>
		IDictionary<string, string> IHtmlElement.Attributes
		{
			get
			{
				return Attributes;
			}
		}

		/// <summary>
		/// Gets the element CSS classes (IHtmlElement).
		/// </summary>
		IEnumerable<string> IHtmlElement.CssClasses
		{
			get
			{
				return CssClasses;
			}
		}

		/// <summary>
		/// Gets the element inline styles (IHtmlElement).
		/// </summary>
		IDictionary<string, string> IHtmlElement.InlineStyles
		{
			get
			{
				return InlineStyles;
			}
		}

		/// <summary>
		/// Gets the child elements (IHtmlElement).
		/// </summary>
		IEnumerable<IHtmlElement> IHtmlElement.ChildElements
		{
			get
			{
				// Only element children are yielded; text, raw and comment nodes are skipped. The
				// sequence is lazy and reads Children when enumerated.
				foreach( HtmlDomNode child in Children )
				{
					if( child is HtmlDomElement childElement )
					{
						yield return childElement;
					}
				}
			}
		}

		/// <summary>
		/// Gets the child elements of this element.
		/// </summary>
		internal IEnumerable<HtmlDomElement> ChildElements
		{
			get
			{
				// Only element children are yielded; text, raw and comment nodes are skipped. The
				// sequence is lazy and reads Children when enumerated.
				foreach( HtmlDomNode child in Children )
				{
					if( child is HtmlDomElement childElement )
					{
						yield return childElement;
					}
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a child node to this element.
		/// </summary>
		/// <param name="child">The child node to add.</param>
		internal void AddChild( HtmlDomNode child )
		{
			// A null child is ignored rather than added. The child is not removed from any
			// previous parent, so adding one node to two elements leaves it in both Children
			// lists, with Parent pointing at the last one.
			if( child != null )
			{
				// Parent must be set, because the serializer treats a node with no parent as the
				// root when it writes namespace declarations, and text under a script or style
				// parent is written unencoded.
				child.Parent = this;
				Children.Add( child );
			}
		}

		/// <summary>
		/// Appends a child node to this element (alias for AddChild).
		/// </summary>
		/// <param name="child">The child node to append.</param>
		internal void AppendChild( HtmlDomNode child )
		{
			AddChild( child );
		}

		/// <summary>
		/// Adds an attribute to this element.
		/// </summary>
		/// <param name="name">The attribute name.</param>
		/// <param name="value">The attribute value.</param>
		internal void AddAttribute( string name, string value )
		{
			// A null or empty name is ignored. A repeated name overwrites the earlier value, and a
			// null value is stored as an empty string.
			if( !string.IsNullOrEmpty( name ) )
			{
				Attributes[ name ] = value ?? string.Empty;
			}
		}

		/// <summary>
		/// Sets an attribute on this element (alias for AddAttribute).
		/// </summary>
		/// <param name="name">The attribute name.</param>
		/// <param name="value">The attribute value.</param>
		internal void SetAttribute( string name, string value )
		{
			AddAttribute( name, value );
		}

		/// <summary>
		/// Adds a CSS class to this element.
		/// </summary>
		/// <param name="className">The CSS class name.</param>
		internal void AddClass( string className )
		{
			// Null or empty class names are ignored; duplicates collapse in the sorted set.
			if( !string.IsNullOrEmpty( className ) )
			{
				CssClasses.Add( className );
			}
		}

		/// <summary>
		/// Adds a CSS class to this element (singular alias for AddClass).
		/// </summary>
		/// <param name="className">The CSS class name.</param>
		internal void AddCssClass( string className )
		{
			AddClass( className );
		}

		/// <summary>
		/// Adds an inline style property to this element.
		/// </summary>
		/// <param name="property">The CSS property name.</param>
		/// <param name="value">The CSS property value.</param>
		internal void AddInlineStyle( string property, string value )
		{
			// A property whose value is null or empty is dropped, not stored, so it cannot clear
			// an existing entry. Set the same property again with a value to replace it.
			if( !string.IsNullOrEmpty( property ) && !string.IsNullOrEmpty( value ) )
			{
				InlineStyles[ property ] = value;
			}
		}

		/// <summary>
		/// Gets the class attribute value.
		/// </summary>
		/// <returns>The class attribute value, or null if no classes exist.</returns>
		internal string GetClassAttributeValue()
		{
			if( CssClasses.Count == 0 )
			{
				return null;
			}

			// Classes come out space-separated in sorted order; for example, adding "b" and then
			// "a" gives "a b".
			return string.Join( " ", CssClasses );
		}

		/// <summary>
		/// Gets the style attribute value.
		/// </summary>
		/// <returns>The style attribute value, or null if no inline styles exist.</returns>
		internal string GetStyleAttributeValue()
		{
			if( InlineStyles.Count == 0 )
			{
				return null;
			}

			// Declarations are joined in sorted key order with "; " and no trailing semicolon; for
			// example, color=red and margin=0 give "color: red; margin: 0".
			StringBuilder sb = new StringBuilder();
			foreach( KeyValuePair<string, string> kvp in InlineStyles )
			{
				if( sb.Length > 0 )
				{
					sb.Append( "; " );
				}

				sb.Append( kvp.Key );
				sb.Append( ": " );
				sb.Append( kvp.Value );
			}

			return sb.ToString();
		}

		#endregion

		#region Accept Methods

		/// <summary>
		/// Accepts a visitor for serialization.
		/// </summary>
		/// <param name="visitor">The visitor to accept.</param>
		internal override void Accept( IHtmlDomVisitor visitor )
		{
			visitor.VisitElement( this );
		}

		#endregion
	}

	#endregion

	#region HtmlDomText

	/// <summary>
	/// Represents an HTML text node in the DOM.
	/// </summary>
	internal sealed class HtmlDomText : HtmlDomNode
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomText"/> class.
		/// </summary>
		/// <param name="text">The text content.</param>
		internal HtmlDomText( string text )
		{
			// A null text becomes an empty string, so the serializer never has to handle a null
			// Text set here.
			Text = text ?? string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the text content.
		/// </summary>
		internal string Text { get; set; }

		#endregion

		#region Accept Methods

		/// <summary>
		/// Accepts a visitor for serialization.
		/// </summary>
		/// <param name="visitor">The visitor to accept.</param>
		internal override void Accept( IHtmlDomVisitor visitor )
		{
			visitor.VisitText( this );
		}

		#endregion
	}

	#endregion

	#region HtmlDomRawContent

	/// <summary>
	/// Represents raw HTML content that is serialized without encoding.
	/// </summary>
	internal sealed class HtmlDomRawContent : HtmlDomNode
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomRawContent"/> class.
		/// </summary>
		/// <param name="rawHtml">The raw HTML content.</param>
		internal HtmlDomRawContent( string rawHtml )
		{
			// This content is written by the serializer exactly as given, so the caller must
			// supply markup that is already valid.
			RawHtml = rawHtml ?? string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the raw HTML content.
		/// </summary>
		internal string RawHtml { get; set; }

		#endregion

		#region Accept Methods

		/// <summary>
		/// Accepts a visitor for serialization.
		/// </summary>
		/// <param name="visitor">The visitor to accept.</param>
		internal override void Accept( IHtmlDomVisitor visitor )
		{
			visitor.VisitRawContent( this );
		}

		#endregion
	}

	#endregion

	#region HtmlDomComment

	/// <summary>
	/// Represents an HTML comment node in the DOM.
	/// </summary>
	internal sealed class HtmlDomComment : HtmlDomNode
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomComment"/> class.
		/// </summary>
		/// <param name="text">The comment text.</param>
		internal HtmlDomComment( string text )
		{
			// Any "--" in the text is changed to "- -" when the comment is written.
			Text = text ?? string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the comment text.
		/// </summary>
		internal string Text { get; set; }

		#endregion

		#region Accept Methods

		/// <summary>
		/// Accepts a visitor for serialization.
		/// </summary>
		/// <param name="visitor">The visitor to accept.</param>
		internal override void Accept( IHtmlDomVisitor visitor )
		{
			visitor.VisitComment( this );
		}

		#endregion
	}

	#endregion

	#region HtmlCssStylesheet

	/// <summary>
	/// Represents a CSS stylesheet containing rules and @font-face declarations.
	/// </summary>
	internal sealed class HtmlCssStylesheet
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlCssStylesheet"/> class.
		/// </summary>
		internal HtmlCssStylesheet()
		{
			Rules = new List<HtmlCssRule>();
			FontFaceRules = new List<HtmlCssFontFaceRule>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the list of CSS rules.
		/// </summary>
		internal List<HtmlCssRule> Rules { get; private set; }

		/// <summary>
		/// Gets the list of @font-face rules.
		/// </summary>
		internal List<HtmlCssFontFaceRule> FontFaceRules { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a CSS rule to the stylesheet.
		/// </summary>
		/// <param name="rule">The CSS rule to add.</param>
		internal void AddRule( HtmlCssRule rule )
		{
			// Rules are written in the order they are added, so a later rule can override an
			// earlier one in the cascade.
			if( rule != null )
			{
				Rules.Add( rule );
			}
		}

		/// <summary>
		/// Adds a @font-face rule to the stylesheet.
		/// </summary>
		/// <param name="rule">The @font-face rule to add.</param>
		internal void AddFontFaceRule( HtmlCssFontFaceRule rule )
		{
			if( rule != null )
			{
				FontFaceRules.Add( rule );
			}
		}

		/// <summary>
		/// Serializes the stylesheet to CSS text.
		/// </summary>
		/// <param name="minify">Whether to minify the output.</param>
		/// <returns>The serialized CSS text.</returns>
		internal string Serialize( bool minify )
		{
			StringBuilder sb = new StringBuilder();
			// Minified output drops newlines, indents and the space after colons; for example,
			// "p{margin:0;}" instead of "p {\n  margin: 0;\n}\n".
			string newline = minify ? "" : "\n";
			string indent = minify ? "" : "  ";
			string spaceAfterColon = minify ? "" : " ";

			// Output @font-face rules first
			foreach( HtmlCssFontFaceRule fontFaceRule in FontFaceRules )
			{
				sb.Append( "@font-face" );
				sb.Append( spaceAfterColon );
				sb.Append( "{" );
				sb.Append( newline );

				// Property values are written verbatim, with no quoting or escaping.
				foreach( KeyValuePair<string, string> property in fontFaceRule.Properties )
				{
					sb.Append( indent );
					sb.Append( property.Key );
					sb.Append( ":" );
					sb.Append( spaceAfterColon );
					sb.Append( property.Value );
					sb.Append( ";" );
					sb.Append( newline );
				}

				sb.Append( "}" );
				sb.Append( newline );
			}

			// Output regular CSS rules
			foreach( HtmlCssRule rule in Rules )
			{
				// The selector is written as given; a null selector produces a rule with no
				// selector text.
				sb.Append( rule.Selector );
				sb.Append( spaceAfterColon );
				sb.Append( "{" );
				sb.Append( newline );

				foreach( KeyValuePair<string, string> declaration in rule.Declarations )
				{
					sb.Append( indent );
					sb.Append( declaration.Key );
					sb.Append( ":" );
					sb.Append( spaceAfterColon );
					sb.Append( declaration.Value );
					sb.Append( ";" );
					sb.Append( newline );
				}

				sb.Append( "}" );
				sb.Append( newline );
			}

			return sb.ToString();
		}

		#endregion
	}

	#endregion

	#region HtmlCssRule

	/// <summary>
	/// Represents a CSS rule with selector and declarations.
	/// </summary>
	internal sealed class HtmlCssRule
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlCssRule"/> class.
		/// </summary>
		/// <param name="selector">The CSS selector.</param>
		internal HtmlCssRule( string selector )
		{
			// Declarations are kept in sorted property order, so the serialized order is
			// alphabetical, not insertion order.
			Selector = selector;
			Declarations = new SortedDictionary<string, string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the CSS selector.
		/// </summary>
		internal string Selector { get; set; }

		/// <summary>
		/// Gets the dictionary of CSS declarations.
		/// </summary>
		internal SortedDictionary<string, string> Declarations { get; private set; }

		/// <summary>
		/// Gets the dictionary of CSS properties (alias for Declarations).
		/// </summary>
		internal SortedDictionary<string, string> Properties
		{
			get
			{
				return Declarations;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a CSS declaration to this rule.
		/// </summary>
		/// <param name="property">The CSS property name.</param>
		/// <param name="value">The CSS property value.</param>
		internal void AddDeclaration( string property, string value )
		{
			// An empty property name or empty value is ignored; setting the same property again
			// replaces its value.
			if( !string.IsNullOrEmpty( property ) && !string.IsNullOrEmpty( value ) )
			{
				Declarations[ property ] = value;
			}
		}

		#endregion
	}

	#endregion

	#region HtmlCssFontFaceRule

	/// <summary>
	/// Represents a CSS @font-face rule.
	/// </summary>
	internal sealed class HtmlCssFontFaceRule
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlCssFontFaceRule"/> class.
		/// </summary>
		internal HtmlCssFontFaceRule()
		{
			Properties = new SortedDictionary<string, string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the dictionary of @font-face properties.
		/// </summary>
		internal SortedDictionary<string, string> Properties { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a property to this @font-face rule.
		/// </summary>
		/// <param name="name">The property name.</param>
		/// <param name="value">The property value.</param>
		internal void AddProperty( string name, string value )
		{
			// An empty name or empty value is ignored; setting the same name again replaces its
			// value.
			if( !string.IsNullOrEmpty( name ) && !string.IsNullOrEmpty( value ) )
			{
				Properties[ name ] = value;
			}
		}

		#endregion
	}

	#endregion

	#region HtmlDomDocument

	/// <summary>
	/// Represents a complete HTML document with separate CSS and external resources.
	/// </summary>
	internal sealed class HtmlDomDocument
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDomDocument"/> class.
		/// </summary>
		internal HtmlDomDocument()
		{
			// Root, Stylesheet and ExternalCssContent start out null; the serializer skips a null
			// Root and writes only the declarations.
			ExternalImages = new List<HtmlExternalResource>();
			ExternalFonts = new List<HtmlExternalResource>();
			ValidationMessages = new List<string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the root HTML element.
		/// </summary>
		internal HtmlDomElement Root { get; set; }

		/// <summary>
		/// Gets or sets the embedded CSS stylesheet.
		/// </summary>
		internal HtmlCssStylesheet Stylesheet { get; set; }

		/// <summary>
		/// Gets or sets the separate CSS file content.
		/// </summary>
		internal string ExternalCssContent { get; set; }

		/// <summary>
		/// Gets the list of external images.
		/// </summary>
		internal List<HtmlExternalResource> ExternalImages { get; private set; }

		/// <summary>
		/// Gets the list of external fonts.
		/// </summary>
		internal List<HtmlExternalResource> ExternalFonts { get; private set; }

		/// <summary>
		/// Gets the list of validation messages.
		/// </summary>
		internal List<string> ValidationMessages { get; private set; }

		#endregion
	}

	#endregion

	#region HtmlExternalResource

	/// <summary>
	/// Represents an external resource (image, font, etc.) in the HTML document.
	/// </summary>
	internal sealed class HtmlExternalResource
	{
		#region Properties

		/// <summary>
		/// Gets or sets the relative path of the resource.
		/// </summary>
		internal string RelativePath { get; set; }

		/// <summary>
		/// Gets or sets the binary data of the resource.
		/// </summary>
		internal byte[] Data { get; set; }

		/// <summary>
		/// Gets or sets the content type of the resource.
		/// </summary>
		internal string ContentType { get; set; }

		#endregion
	}

	#endregion
}
