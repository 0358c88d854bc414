/*
 * Bit-like container values: Header 1, Footer 2, Body 4.
 */
namespace Xceed.Document.NET
{
	public enum ReplaceTextContainer
	{
		Header = 1,
		Footer = 2,
		Body = 4,
		/// <summary>
		/// 7 equals Header | Footer | Body, although the enum carries no Flags attribute.
		/// </summary>
		All = 7
	}
}
