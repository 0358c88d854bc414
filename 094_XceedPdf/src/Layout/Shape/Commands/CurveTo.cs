/*
 * A path command that holds three coordinate pairs and sets its type to CurveTo. All six values
 * can be passed to the constructor or changed later through the properties.
 */
namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal class CurveTo : Command
	{
		private float _x1;
		private float _y1;
		private float _x2;
		private float _y2;
		private float _x3;
		private float _y3;

		/// <summary>
		/// Without arguments all six coordinates start at 0.
		/// </summary>
		internal CurveTo ()
			: this (0F, 0F, 0F, 0F, 0F, 0F)
		{
		}

		internal CurveTo (float x1, float y1, float x2, float y2, float x3, float y3)
		{
			_type = CommandType.CurveTo;
			_x1 = x1;
			_y1 = y1;
			_x2 = x2;
			_y2 = y2;
			_x3 = x3;
			_y3 = y3;
		}

		internal float X1
		{
			get
			{
				return _x1;
			}
			set
			{
				_x1 = value;
			}
		}

		internal float Y1
		{
			get
			{
				return _y1;
			}
			set
			{
				_y1 = value;
			}
		}

		internal float X2
		{
			get
			{
				return _x2;
			}
			set
			{
				_x2 = value;
			}
		}

		internal float Y2
		{
			get
			{
				return _y2;
			}
			set
			{
				_y2 = value;
			}
		}

		internal float X3
		{
			get
			{
				return _x3;
			}
			set
			{
				_x3 = value;
			}
		}

		internal float Y3
		{
			get
			{
				return _y3;
			}
			set
			{
				_y3 = value;
			}
		}
	}
}
