/*
 * Holds three paragraph indents. Flow subtracts Left and Right from the line width and adds First
 * to the first line. Value returns this instance and copies all three fields from another one,
 * ignoring null.
 */
namespace Xceed.Pdf.Layout.Text
{
	public class Indents
	{
		internal Indents()
		{
			_first = 0;
			_left = 0;
			_right = 0;
		}

		public float First
		{
			get
			{
				return _first;
			}
			set
			{
				_first = value;
			}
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

		internal Indents Value
		{
			get
			{
				return this;
			}
			set
			{
				if (value != null)
				{
					_first = value.First;
					_left = value.Left;
					_right = value.Right;
				}
			}
		}

		private float _first;
		private float _left;
		private float _right;
	}
}
