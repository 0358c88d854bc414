/*
 * Declares the contract for a layout container: an element collection, one parameterless Add
 * method per element kind that returns the typed element, Measure and Draw calls that take a
 * Graphics, a DropLayout call, and conversions of points between site and view coordinates.
 */
using Xceed.Pdf.Layout.Grid;
using Xceed.Pdf.Layout.List;
using Xceed.Pdf.Layout.Shape;
using Xceed.Pdf.Layout.Table;
using Xceed.Pdf.Layout.Text;

using Xceed.Drawing;

namespace Xceed.Pdf.Layout
{
	public interface ISite
	{
		ElementCollection Content{ get; }
		Label AddLabel();
		Line AddLine();
		Polyline AddPolyline();
		Shape.Rectangle AddRectangle();
		Arc AddArc();
		Pie AddPie();
		Chord AddChord();
		Ellipse AddEllipse();
		Path AddPath();
		Text.Text AddText();
		Image AddImage();
		Group AddGroup();
		Table.Table AddTable();
		Grid.Grid AddGrid();
		List.List AddList();
		HR AddHR();
		Shape.Shape AddShape();
		void Draw( Graphics graphics );
		void Measure( Graphics graphics );
		void DropLayout();
		PointF SiteToView( float x, float y );
		PointF SiteToView( PointF position );
		PointF ViewToSite( float x, float y );
		PointF ViewToSite( PointF position );
	}
}
