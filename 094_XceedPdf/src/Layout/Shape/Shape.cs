/*
 * A block that acts as the site for freely placed elements: primitives such as lines, rectangles
 * and paths, and nested blocks such as text, tables, lists and other shapes. Each Add method
 * creates an element, points its Site at this shape, and appends it to Content. The block kinds
 * also get a width percentage of 100. Measure sets the width of each block that is not fixed from
 * the shape's inner width, then measures every element. Draw draws the elements in order and
 * rotates each rotated one about a pivot picked by its RotationBase. SiteToView and ViewToSite
 * convert between element coordinates and view coordinates.
 */
using Xceed.Pdf.Layout;
using Xceed.Pdf.Layout.Text;
using Xceed.Pdf.Layout.Grid;
using Xceed.Pdf.Layout.List;
using Xceed.Pdf.Layout.Table;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
	public class Shape : Block, ISite
	{
		/// <summary>
		/// Elements in the order they were added; Draw paints them in this order.
		/// </summary>
		private ElementCollection _content;

		public Shape ()
		{
			_content = new ElementCollection ();
		}

		public ElementCollection Content
		{
			get
			{
				return _content;
			}
		}

		/// <summary>
		/// Primitive elements such as this one only get their Site; no width percentage is set.
		/// </summary>
		public Label AddLabel ()
		{
			Label label = new Label ();
			label.Site = this;
			_content.Add (label);
			return label;
		}

		public Line AddLine ()
		{
			Line line = new Line ();
			line.Site = this;
			_content.Add (line);
			return line;
		}

		public Polyline AddPolyline ()
		{
			Polyline polyline = new Polyline ();
			polyline.Site = this;
			_content.Add (polyline);
			return polyline;
		}

		public Rectangle AddRectangle ()
		{
			Rectangle rectangle = new Rectangle ();
			rectangle.Site = this;
			_content.Add (rectangle);
			return rectangle;
		}

		public Arc AddArc ()
		{
			Arc arc = new Arc ();
			arc.Site = this;
			_content.Add (arc);
			return arc;
		}

		public Pie AddPie ()
		{
			Pie pie = new Pie ();
			pie.Site = this;
			_content.Add (pie);
			return pie;
		}

		public Chord AddChord ()
		{
			Chord chord = new Chord ();
			chord.Site = this;
			_content.Add (chord);
			return chord;
		}

		public Ellipse AddEllipse ()
		{
			Ellipse ellipse = new Ellipse ();
			ellipse.Site = this;
			_content.Add (ellipse);
			return ellipse;
		}

		public Path AddPath ()
		{
			Path path = new Path ();
			path.Site = this;
			_content.Add (path);
			return path;
		}

		/// <summary>
		/// Block kinds are set to 100% width, so Measure makes them fill the inner width unless
		/// their width is fixed.
		/// </summary>
		public Xceed.Pdf.Layout.Text.Text AddText ()
		{
			Xceed.Pdf.Layout.Text.Text text = new Xceed.Pdf.Layout.Text.Text ();
			text.Site = this;
			text.WidthPercentage = 100F;
			_content.Add (text);
			return text;
		}

		public Image AddImage ()
		{
			Image image = new Image ();
			image.Site = this;
			image.WidthPercentage = 100F;
			_content.Add (image);
			return image;
		}

		public Group AddGroup ()
		{
			Group group = new Group ();
			group.Site = this;
			group.WidthPercentage = 100F;
			_content.Add (group);
			return group;
		}

		public Xceed.Pdf.Layout.Table.Table AddTable ()
		{
			Xceed.Pdf.Layout.Table.Table table = new Xceed.Pdf.Layout.Table.Table ();
			table.Site = this;
			table.WidthPercentage = 100F;
			_content.Add (table);
			return table;
		}

		public Xceed.Pdf.Layout.Grid.Grid AddGrid ()
		{
			Xceed.Pdf.Layout.Grid.Grid grid = new Xceed.Pdf.Layout.Grid.Grid ();
			grid.Site = this;
			grid.WidthPercentage = 100F;
			_content.Add (grid);
			return grid;
		}

		public Xceed.Pdf.Layout.List.List AddList ()
		{
			Xceed.Pdf.Layout.List.List list = new Xceed.Pdf.Layout.List.List ();
			list.Site = this;
			list.WidthPercentage = 100F;
			_content.Add (list);
			return list;
		}

		public HR AddHR ()
		{
			HR hr = new HR ();
			hr.Site = this;
			hr.WidthPercentage = 100F;
			_content.Add (hr);
			return hr;
		}

		/// <summary>
		/// A nested shape's elements are then placed relative to the nested shape's own site
		/// origin.
		/// </summary>
		public Xceed.Pdf.Layout.Shape.Shape AddShape ()
		{
			Xceed.Pdf.Layout.Shape.Shape shape = new Xceed.Pdf.Layout.Shape.Shape ();
			shape.Site = this;
			shape.WidthPercentage = 100F;
			_content.Add (shape);
			return shape;
		}

		public override void Draw (Graphics graphics)
		{
			GraphicsState savedState = graphics.State;
			Xceed.Drawing.PointF viewPosition = ClientToView (0, 0);
			float viewX = viewPosition.X;
			float viewY = viewPosition.Y;

			graphics.SaveClip (viewX, viewY, _width, _height);
			DrawBackground (graphics, viewX, viewY, _width, _height, _backColor);
			// Content
			for (int idx = 0, size = _content.Size; idx < size; ++idx)
			{
				Element element = _content[idx];

				// A rotated element is drawn between SaveState and RestoreState, so its rotated
				// axes do not affect the elements after it.
				if (element.RotationAngle != 0)
				{
					Location eLocation = element.Location;
					// The element's Location is in site coordinates, so it is turned into view
					// coordinates before the pivot is worked out.
					Xceed.Drawing.PointF eViewPosition = SiteToView (eLocation.Left, eLocation.Top);
					float eViewX = eViewPosition.X;
					float eViewY = eViewPosition.Y;

					graphics.SaveState ();
					// Example: Location left 10, top 20, width 40, height 30, with the site origin
					// at view 0, 0, gives pivot 30, 35 for Center and 10, 50 for LeftBottom. A
					// RotationBase matched by no case leaves the axes unrotated.
					switch (element.RotationBase)
					{
						case RotationBase.LeftBottom:
							{
								graphics.RotateAxes (eViewX, eViewY + eLocation.Height, eLocation.RotationAngle);
								break;
							}
						case RotationBase.LeftTop:
							{
								graphics.RotateAxes (eViewX, eViewY, eLocation.RotationAngle);
								break;
							}
						case RotationBase.Center:
							{
								graphics.RotateAxes (eViewX + eLocation.Width / 2F, eViewY + eLocation.Height / 2F, eLocation.RotationAngle);
								break;
							}
						case RotationBase.RightTop:
							{
								graphics.RotateAxes (eViewX + eLocation.Width, eViewY, eLocation.RotationAngle);
								break;
							}
						case RotationBase.RightBottom:
							{
								graphics.RotateAxes (eViewX + eLocation.Width, eViewY + eLocation.Height, eLocation.RotationAngle);
								break;
							}
					}
					element.Draw (graphics);
					graphics.RestoreState ();
				}
				else
				{
					element.Draw (graphics);
				}
			}
			DrawBorders (graphics, viewX, viewY, _width, _height, _borders);
			graphics.RestoreClip ();

			graphics.State = savedState;
		}

		public override void Measure (Graphics graphics)
		{
			// Only widths are set here; elements keep their own positions, and the shape's height
			// is not recalculated.
			for (int idx = 0, size = _content.Size; idx < size; ++idx)
			{
				Element element = _content[idx];
				if (element is Block)
				{
					Block block = (Block)element;
					if (!block.WidthIsFixed)
					{
						// Example: shape width 300, paddings 10 and 10, spacings 0; a block at 50%
						// becomes (300 - 20) × 0.5 = 140 wide.
						float maxWidth = _width - _paddings.Left - _paddings.Right - block.Spacings.Left - block.Spacings.Right;
						block.Width = maxWidth * block.WidthPercentage / 100F;
					}
				}
				element.Measure (graphics);
			}
		}

		/// <summary>
		/// Clears each element's layout first, then the shape's own.
		/// </summary>
		public override void DropLayout ()
		{
			for (int idx = 0, size = _content.Size; idx < size; ++idx)
			{
				_content[idx].DropLayout ();
			}
			base.DropLayout ();
		}

		/// <summary>
		/// The site origin is moved in from the client origin by the padding plus half the border
		/// width. Example: ClientToView(0, 0) at 100, 200 with left and top padding 5 and border
		/// width 2 maps site point 0, 0 to 106, 206.
		/// </summary>
		public Xceed.Drawing.PointF SiteToView (float x, float y)
		{
			Xceed.Drawing.PointF result = ClientToView (x, y);
			result.X += _paddings.Left + _borders.Left.Width / 2F;
			result.Y += _paddings.Top + _borders.Top.Width / 2F;

			return result;
		}

		public Xceed.Drawing.PointF SiteToView (Xceed.Drawing.PointF position)
		{
			position = ClientToView (position);
			position.X += _paddings.Left + _borders.Left.Width / 2F;
			position.Y += _paddings.Top + _borders.Top.Width / 2F;

			return position;
		}

		/// <summary>
		/// Subtracts the same padding and half-border offset that SiteToView adds.
		/// </summary>
		public Xceed.Drawing.PointF ViewToSite (float x, float y)
		{
			Xceed.Drawing.PointF result = ViewToClient (x, y);
			result.X -= _paddings.Left + _borders.Left.Width / 2F;
			result.Y -= _paddings.Top + _borders.Top.Width / 2F;

			return result;
		}

		public Xceed.Drawing.PointF ViewToSite (Xceed.Drawing.PointF position)
		{
			position = ViewToClient (position);
			position.X -= _paddings.Left + _borders.Left.Width / 2F;
			position.Y -= _paddings.Top + _borders.Top.Width / 2F;

			return position;
		}
	}
}
