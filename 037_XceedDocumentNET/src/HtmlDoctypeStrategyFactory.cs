/*
 * Turns an HtmlDoctypeType value into a newly built IHtmlDoctypeStrategy object, one concrete type
 * per supported value.
 */
using System;
using System.Globalization;

namespace Xceed.Document.NET
{
	public static class HtmlDoctypeStrategyFactory
	{
		/// <summary>
		/// Each call creates a new instance, so callers never share a strategy object.
		/// </summary>
		public static IHtmlDoctypeStrategy Create( HtmlDoctypeType doctypeType )
		{
			switch( doctypeType )
			{
			case HtmlDoctypeType.Html5:
				return new Html5Strategy();

			case HtmlDoctypeType.Html401Strict:
				return new Html401StrictStrategy();

			case HtmlDoctypeType.Html401Transitional:
				return new Html401TransitionalStrategy();

			case HtmlDoctypeType.Html401Frameset:
				return new Html401FramesetStrategy();

			case HtmlDoctypeType.Xhtml10Strict:
				return new Xhtml10StrictStrategy();

			case HtmlDoctypeType.Xhtml10Transitional:
				return new Xhtml10TransitionalStrategy();

			case HtmlDoctypeType.Xhtml10Frameset:
				return new Xhtml10FramesetStrategy();

			case HtmlDoctypeType.Xhtml11:
				return new Xhtml11Strategy();

			// Any value outside the eight cases, such as a cast integer, throws rather than
			// returning null; invariant culture keeps the message the same under every locale.
			default:
				throw new ArgumentOutOfRangeException(
					"doctypeType",
					string.Format(
						CultureInfo.InvariantCulture,
						"Unsupported HTML doctype: {0}.",
						doctypeType
					)
				);
			}
		}
	}
}
