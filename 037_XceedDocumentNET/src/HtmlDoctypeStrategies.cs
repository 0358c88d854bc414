/*
 * Strategy classes that fix, per output doctype, the declaration and XML prologue, root
 * namespaces, how void elements close, the content type and file extension, and which elements and
 * attributes validation reports. HtmlDoctypeStrategyBase holds the shared logic: void element
 * lookup, name lowercasing, attribute escaping and ValidateElement. ValidateElement calls the
 * virtual IsForbiddenElement and IsForbiddenAttribute, so each leaf class decides what is flagged.
 * Two intermediate bases set the markup flags once for the HTML 4.01 and the XHTML families, and
 * leaf classes add a doctype string and, for the strict variants, a forbidden set. No class holds
 * instance state; the lookup sets are static, read-only and compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xceed.Document.NET
{
    // Shared base for all HTML doctype strategies.
    internal abstract class HtmlDoctypeStrategyBase : IHtmlDoctypeStrategy
    {
        /// <summary>
        /// Void elements are the same for every doctype here, since no strategy overrides
        /// IsVoidElement; the comparer makes "BR" match "br".
        /// </summary>
        private static readonly HashSet<string> SharedVoidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        public abstract string GetDoctypeDeclaration();

        public abstract string GetRootNamespace();

        public abstract string GetXmlDeclaration();

        public abstract bool RequiresLowercaseElements { get; }

        public abstract bool RequiresQuotedAttributes { get; }

        public abstract bool RequiresFullBooleanAttributes { get; }

        public abstract string GetVoidElementClosing();

        public abstract string GetContentType();

        public abstract bool RequiresCDataForScriptAndStyle { get; }

        public abstract string GetFileExtension();

        public abstract bool RequiresXmlWellFormedness { get; }

        public virtual IDictionary<string, string> GetAdditionalNamespaces()
        {
            // A new empty dictionary is returned on each call; ordinal sorting gives a stable
            // prefix order.
            return new SortedDictionary<string, string>(StringComparer.Ordinal);
        }

        public virtual bool IsVoidElement(string elementName)
        {
            // Null or empty names are never void.
            if (string.IsNullOrEmpty(elementName))
                return false;

            return SharedVoidElements.Contains(elementName);
        }

        public virtual bool IsForbiddenElement(string elementName)
        {
            // Nothing is forbidden by default, so HTML5 and the transitional and frameset variants
            // never report element issues.
            return false;
        }

        public virtual bool IsForbiddenAttribute(string elementName, string attributeName)
        {
            return false;
        }

        public virtual string NormalizeElementName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Case normalization follows the element flag, which every strategy here sets to true.
            if (!RequiresLowercaseElements)
                return name;

            return name.ToLowerInvariant();
        }

        public virtual string NormalizeAttributeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Attribute names reuse RequiresLowercaseElements; there is no separate attribute
            // flag.
            if (!RequiresLowercaseElements)
                return name;

            return name.ToLowerInvariant();
        }

        public virtual string SerializeAttributeValue(string name, string value)
        {
            if (value == null)
                value = string.Empty;

            // The ampersand is replaced first so the entities added after it are not escaped
            // again: a<"b" becomes a&lt;&quot;b&quot;.
            string escaped = value
                .Replace("&", "&amp;")
                .Replace("\"", "&quot;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;");
            // The value is always wrapped in double quotes, whatever RequiresQuotedAttributes
            // says, so single quotes need no escaping; a null value becomes an empty quoted
            // string.
            return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", escaped);
        }

        public virtual IList<string> ValidateElement(IHtmlElement element)
        {
            List<string> issues = new List<string>();
            // A null element yields an empty list, never null.
            if (element == null)
                return issues;

            // The tag name is normalized before the checks, but attribute keys are passed as they
            // are; both still match because the forbidden sets ignore case.
            string tagName = NormalizeElementName(element.TagName);
            if (IsForbiddenElement(tagName))
            {
                // The message names the runtime strategy type, and one element can produce several
                // entries: font with a color attribute under HTML 4.01 Strict gives one for the
                // element and one for color.
                issues.Add(string.Format(CultureInfo.InvariantCulture,
                    "Element '{0}' is forbidden in doctype {1}.", tagName, GetType().Name));
            }

            if (element.Attributes != null)
            {
                foreach (KeyValuePair<string, string> attribute in element.Attributes)
                {
                    if (IsForbiddenAttribute(tagName, attribute.Key))
                    {
                        issues.Add(string.Format(CultureInfo.InvariantCulture,
                            "Attribute '{0}' on element '{1}' is forbidden in doctype {2}.",
                            attribute.Key, tagName, GetType().Name));
                    }
                }
            }

            return issues;
        }
    }

    // HTML5: lowercase elements, no quotes required, HTML writing rules.
    internal sealed class Html5Strategy : HtmlDoctypeStrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            // HTML5 doesn't need full doctype, but we can emit <!DOCTYPE html>
            return "<!DOCTYPE html>";
        }

        public override string GetRootNamespace()
        {
            // HTML5 doesn't use xmlns on root
            return null;
        }

        public override string GetXmlDeclaration()
        {
            // HTML5 has no XML declaration
            return null;
        }

        public override bool RequiresLowercaseElements
        {
            get { return true; }
        }

        public override bool RequiresQuotedAttributes
        {
            get { return false; }
        }

        public override bool RequiresFullBooleanAttributes
        {
            get { return false; }
        }

        /// <summary>
        /// Every HTML-family strategy closes void elements the same way, giving &lt;br&gt;.
        /// </summary>
        public override string GetVoidElementClosing()
        {
            // HTML5 uses HTML writing rules - no self-closing slash
            return ">";
        }

        public override string GetContentType()
        {
            return "text/html";
        }

        public override bool RequiresCDataForScriptAndStyle
        {
            get { return false; }
        }

        public override string GetFileExtension()
        {
            return ".html";
        }

        public override bool RequiresXmlWellFormedness
        {
            get { return false; }
        }
    }

    // Shared base for HTML 4.01 strategies (Strict, Transitional, Frameset).
    internal abstract class Html401StrategyBase : HtmlDoctypeStrategyBase
    {
        /// <summary>
        /// Only Html401StrictStrategy consults these sets; the transitional and frameset variants
        /// inherit the base checks and flag nothing.
        /// </summary>
        protected static readonly HashSet<string> StrictForbiddenElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "font", "center", "s", "strike", "u", "basefont", "applet", "isindex", "menu", "dir"
        };

        protected static readonly HashSet<string> StrictForbiddenAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "align", "bgcolor", "border", "height", "width", "vspace", "hspace", "valign", "nowrap", "background", "color", "face", "size"
        };

        public override string GetRootNamespace()
        {
            return null;
        }

        public override string GetXmlDeclaration()
        {
            return null;
        }

        public override bool RequiresLowercaseElements
        {
            get { return true; }
        }

        public override bool RequiresQuotedAttributes
        {
            get { return false; }
        }

        public override bool RequiresFullBooleanAttributes
        {
            get { return false; }
        }

        public override string GetVoidElementClosing()
        {
            return ">";
        }

        public override string GetContentType()
        {
            return "text/html";
        }

        public override bool RequiresCDataForScriptAndStyle
        {
            get { return false; }
        }

        public override string GetFileExtension()
        {
            return ".html";
        }

        public override bool RequiresXmlWellFormedness
        {
            get { return false; }
        }
    }

    // HTML 4.01 Strict strategy.
    // Forbids presentational elements and attributes.
    internal sealed class Html401StrictStrategy : Html401StrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/strict.dtd\">";
        }

        /// <summary>
        /// The lookup ignores case, so "FONT" is flagged too.
        /// </summary>
        public override bool IsForbiddenElement(string elementName)
        {
            return StrictForbiddenElements.Contains(elementName);
        }

        public override bool IsForbiddenAttribute(string elementName, string attributeName)
        {
            // The element name is ignored, so an attribute in the set is flagged on any element,
            // e.g. width on img as well as on table.
            return StrictForbiddenAttributes.Contains(attributeName);
        }
    }

    // HTML 4.01 Transitional strategy.
    // Allows presentational attributes.
    internal sealed class Html401TransitionalStrategy : Html401StrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3.org/TR/html4/loose.dtd\">";
        }
    }

    // HTML 4.01 Frameset strategy.
    internal sealed class Html401FramesetStrategy : Html401StrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01 Frameset//EN\" \"http://www.w3.org/TR/html4/frameset.dtd\">";
        }
    }

    // Shared base for XHTML strategies (1.0 Strict, Transitional, Frameset and 1.1).
    internal abstract class Xhtml10StrategyBase : HtmlDoctypeStrategyBase
    {
        private static readonly string XhtmlNamespace = "http://www.w3.org/1999/xhtml";

        public override string GetRootNamespace()
        {
            // Returned by every XHTML variant, whereas the HTML strategies return null.
            return XhtmlNamespace;
        }

        public override IDictionary<string, string> GetAdditionalNamespaces()
        {
            // Adds the xml prefix binding in a new dictionary on each call.
            return new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "xml", "http://www.w3.org/XML/1998/namespace" }
            };
        }

        public override string GetXmlDeclaration()
        {
            // The prologue declares UTF-8, the same encoding the converter writes.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        }

        public override bool RequiresLowercaseElements
        {
            get { return true; }
        }

        public override bool RequiresQuotedAttributes
        {
            get { return true; }
        }

        public override bool RequiresFullBooleanAttributes
        {
            get { return true; }
        }

        public override string GetVoidElementClosing()
        {
            // XML-compatible self-closing form with a leading space: <br />.
            return " />";
        }

        public override string GetContentType()
        {
            return "application/xhtml+xml";
        }

        public override bool RequiresCDataForScriptAndStyle
        {
            get { return true; }
        }

        public override string GetFileExtension()
        {
            // Includes the leading dot, like the HTML strategies' ".html".
            return ".xhtml";
        }

        public override bool RequiresXmlWellFormedness
        {
            get { return true; }
        }
    }

    // XHTML 1.0 Strict strategy.
    // Forbids presentational elements.
    internal sealed class Xhtml10StrictStrategy : Xhtml10StrategyBase
    {
        /// <summary>
        /// This is the HTML 4.01 Strict element set plus iframe. Only the element check is
        /// overridden, so presentational attributes such as width are not reported.
        /// </summary>
        private static readonly HashSet<string> ForbiddenElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "font", "center", "s", "strike", "u", "basefont", "applet", "isindex", "menu", "dir", "iframe"
        };

        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">";
        }

        public override bool IsForbiddenElement(string elementName)
        {
            return ForbiddenElements.Contains(elementName);
        }
    }

    // XHTML 1.0 Transitional strategy.
    // Allows presentational elements.
    internal sealed class Xhtml10TransitionalStrategy : Xhtml10StrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
        }
    }

    // XHTML 1.0 Frameset strategy.
    internal sealed class Xhtml10FramesetStrategy : Xhtml10StrategyBase
    {
        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Frameset//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd\">";
        }
    }

    // XHTML 1.1 strategy.
    // Strict, no presentational or frame elements.
    internal sealed class Xhtml11Strategy : Xhtml10StrategyBase
    {
        /// <summary>
        /// Extends the XHTML 1.0 Strict set with frame, frameset and noframes; attributes are
        /// likewise not checked.
        /// </summary>
        private static readonly HashSet<string> ForbiddenElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "font", "center", "s", "strike", "u", "basefont", "applet", "isindex", "menu", "dir", "iframe", "frame", "frameset", "noframes"
        };

        public override string GetDoctypeDeclaration()
        {
            return "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.1//EN\" \"http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd\">";
        }

        public override bool IsForbiddenElement(string elementName)
        {
            return ForbiddenElements.Contains(elementName);
        }
    }
}
