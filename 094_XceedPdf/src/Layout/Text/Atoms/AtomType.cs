/*
 * Enumerates the kinds of atom that a text run is made of.
 */
namespace Xceed.Pdf.Layout.Text.Atoms
{
	public enum AtomType
	{
		Default,
		Char,
		Image,
		Shape
	}
}
