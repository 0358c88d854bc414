/*
 * Holds six float values, named for scaling, rotation, skew and position, that callers read and
 * write one by one or replace all at once.
 */
using Xceed.Pdf.Utils.Misc.Assert;

namespace Xceed.Pdf.Utils
{
	internal class Matrix
	{
		// Constructors
		internal Matrix(): this( 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f )
		{
		}

		/// <summary>
		/// Arguments are stored in the order given; the parameterless constructor sets all six to
		/// zero.
		/// </summary>
		internal Matrix( float xScale, float rotate, float skew, float yScale,
						 float xPos, float yPos )
		{
			_xScale = xScale;
			_rotate = rotate;
			_skew = skew;
			_yScale = yScale;
			_xPos = xPos;
			_yPos = yPos;
		}


		// Properties
		internal float XScale
		{
			get
			{
				return _xScale;
			}
			set
			{
				_xScale = value;
			}
		}

		internal float Rotate
		{
			get
			{
				return _rotate;
			}
			set
			{
				_rotate = value;
			}
		}

		internal float Skew
		{
			get
			{
				return _skew;
			}
			set
			{
				_skew = value;
			}
		}
 
		internal float YScale
		{
			get
			{
				return _yScale;
			}
			set
			{
				_yScale = value;
			}
		}

		internal float XPos
		{
			get
			{
				return _xPos;
			}
			set
			{
				_xPos = value;
			}
		}

		internal float YPos
		{
			get
			{
				return _yPos;
			}
			set
			{
				_yPos = value;
			}
		}


		// Methods
		internal void Values( float xScale, float rotate, float skew, float yScale,
							  float xPos, float yPos )
		{
			// Overwrites all six values in the constructor's order, so an existing instance can be
			// reused.
			_xScale = xScale;
			_rotate = rotate;
			_skew = skew;
			_yScale = yScale;
			_xPos = xPos;
			_yPos = yPos;
		}


		// Member data
		private float _xScale;
		private float _rotate;
		private float _skew;
		private float _yScale;
		private float _xPos;
		private float _yPos;
	};
}
