/*
 * A path command of type LineTo that holds one x, y point, which is 0, 0 unless given and can be
 * changed through properties.
 */
namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal class LineTo : Command
	{
		private float _x;
		private float _y;

		internal LineTo ()
			: this (0F, 0F)
		{
		}

		internal LineTo (float x, float y)
		{
			_type = CommandType.LineTo;
			_x = x;
			_y = y;
		}

		internal float X
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
			}
		}

		internal float Y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
			}
		}
	}
}
