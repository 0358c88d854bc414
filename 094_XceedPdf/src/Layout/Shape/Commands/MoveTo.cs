/*
 * A path command of type MoveTo that holds one x, y point, which is 0, 0 unless given and can be
 * changed through properties.
 */
namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal class MoveTo : Command
	{
		private float _x;
		private float _y;

		internal MoveTo ()
			: this (0F, 0F)
		{
		}

		internal MoveTo (float x, float y)
		{
			_type = CommandType.MoveTo;
			_x = x;
			_y = y;
		}

		public float X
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

		public float Y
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
