/*
 * Holds a rectangle given by left, top, width and height, together with a rotation angle and a
 * RotationBase value. The parameterless constructor gives a zero-sized rectangle at the origin
 * with angle zero and RotationBase.Center. Every property reads and writes its field with no
 * checks.
 */
namespace Xceed.Pdf.Layout
{
	internal class Location
	{
		private float _left;
		private float _top;
		private float _width;
		private float _height;
		private float _rotationAngle;
		private RotationBase _rotationBase;


		internal Location()
			:
			this(0.0F, 0.0F, 0.0F, 0.0F, 0.0F, RotationBase.Center)
		{
		}


		internal Location(float left, float top, float width, float height, float rotationAngle, RotationBase rotationBase)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;
			_rotationAngle = rotationAngle;
			_rotationBase = rotationBase;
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

		internal float RotationAngle
		{
			get
			{
				return _rotationAngle;
			}

			set
			{
				_rotationAngle = value;
			}
		}

		internal RotationBase RotationBase
		{
			get
			{
				return _rotationBase;
			}

			set
			{
				_rotationBase = value;
			}
		}
	}
}
