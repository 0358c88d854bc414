/*
 * Attaches an XML name string to a field; at most one per field, not inherited.
 */
using System;

namespace Xceed.Document.NET
{
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	internal sealed class XmlNameAttribute : Attribute
	{
		public string XmlName { get; private set; }

		public XmlNameAttribute(string xmlName)
		{
			XmlName = xmlName;
		}
	}
}
