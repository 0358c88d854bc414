/*
 * Holds four side spacing values that all start at zero. It has the same copy-by-value Value
 * property and single-value setter as Paddings.
 */
namespace Xceed.Pdf.Layout
{
	public class Spacings
	{
		private float _left;
		private float _top;
		private float _right;
		private float _bottom;


		internal Spacings()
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

		internal Spacings Value
		{
			get
			{
				return this;
			}

			// Copies the four sides from the given instance and ignores null; the getter returns
			// this same object, not a copy.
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
		/// Unlike Paddings.SetPaddings, this setter is public.
		/// </summary>
		public void SetSpacings(float value)
		{
			_left = value;
			_top = value;
			_right = value;
			_bottom = value;
		}
	}
}
