/*
 * Stores the four inner margins of a block, which Image.Draw and Area.ResetScene subtract from the
 * block size. All four start at zero.
 */
namespace Xceed.Pdf.Layout
{
	public class Paddings
	{
		private float _left;
		private float _top;
		private float _right;
		private float _bottom;


		internal Paddings()
		{
			_left = 0.0F;
			_top = 0.0F;
			_right = 0.0F;
			_bottom = 0.0F;
		}


		public float Left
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

		public float Top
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

		public float Right
		{
			get
			{
				return _right;
			}

			set
			{
				_right = value;
			}
		}

		public float Bottom
		{
			get
			{
				return _bottom;
			}

			set
			{
				_bottom = value;
			}
		}

		internal Paddings Value
		{
			get
			{
				return this;
			}

			// Assigning copies the four values into this instance rather than replacing it, and a
			// null value leaves them unchanged.
			set
			{
				if (value != null)
				{
					_left = value.Left;
					_top = value.Top;
					_right = value.Right;
					_bottom = value.Bottom;
				}
			}
		}


		/// <summary>
		/// Sets all four sides to the same value.
		/// </summary>
		internal void SetPaddings(float value)
		{
			_left = value;
			_top = value;
			_right = value;
			_bottom = value;
		}
	}
}
