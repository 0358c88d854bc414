/*
 * Holds a rectangle given by left, top, width and height. Flow takes its Width, minus the indents,
 * as the width at which lines break.
 */
namespace Xceed.Pdf.Layout.Text
{
	internal class Scene
	{
		internal Scene()
		{
			_left = 0;
			_top = 0;
			_width = 0;
			_height = 0;
		}

		internal float Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
			}
		}

		internal float Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
			}
		}

		internal float Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		internal float Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		private float _left;
		private float _top;
		private float _width;
		private float _height;
	}
}
