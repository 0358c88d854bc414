/*
 * A value type holding four integer edge sizes (left, right, top, bottom), with edge-by-edge
 * addition, subtraction and equality. It remaps its edges for each rotation or flip and shrinks a
 * Rectangle by its edges. Only the property setters reject negative values, so the constructors
 * and the + and - operators store whatever values they compute. RemoveFrom uses the internal
 * TopPlusBottom and LeftPlusRight sums.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;


namespace Xceed.Editors
{
	/// <summary>
	/// Sequential layout keeps the fields in declaration order in memory: left, right, top, bottom.
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
	[TypeConverter( "Xceed.Editors.Design.MarginsConverter,Xceed.Editors.Design" )]
	public struct Margins
	{
		private int m_marginsLeft;
		private int m_marginsRight;
		private int m_marginsTop;
		private int m_marginsBottom;

		public Margins( int left, int right, int top, int bottom )
		{
			this.m_marginsLeft = left;
			this.m_marginsRight = right;
			this.m_marginsTop = top;
			this.m_marginsBottom = bottom;
		}

		/// <summary>
		/// Gives all four edges the same value, so Margins(3) equals Margins(3, 3, 3, 3).
		/// </summary>
		public Margins( int all ) : this( all, all, all, all )
		{
		}

		public static Margins operator +( Margins margins1, Margins margins2 )
		{
			return new Margins( margins1.Left + margins2.Left,
				margins1.Right + margins2.Right,
				margins1.Top + margins2.Top,
				margins1.Bottom + margins2.Bottom );
		}

		/// <summary>
		/// Each edge is subtracted separately, without the setters' check, so (2,2,2,2) minus
		/// (5,0,0,0) gives a Left of -3.
		/// </summary>
		public static Margins operator -( Margins margins1, Margins margins2 )
		{
			return new Margins( margins1.Left - margins2.Left,
				margins1.Right - margins2.Right,
				margins1.Top - margins2.Top,
				margins1.Bottom - margins2.Bottom );
		}

		public static bool operator ==( Margins margins1, Margins margins2 )
		{
			return  margins1.Left == margins2.Left &&
					margins1.Right == margins2.Right &&
					margins1.Top == margins2.Top &&
					margins1.Bottom == margins2.Bottom;
		}

		/// <summary>
		/// The exact negation of ==, returning true as soon as any one edge differs.
		/// </summary>
		public static bool operator !=( Margins margins1, Margins margins2 )
		{
			return  margins1.Left != margins2.Left ||
					margins1.Right != margins2.Right ||
					margins1.Top != margins2.Top ||
					margins1.Bottom != margins2.Bottom;
		}

		public int Left
		{
			get
			{
				return this.m_marginsLeft;
			}
			set
			{
				// Each setter rejects negative values, while zero is allowed.
				if( value < 0 )
					throw new ArgumentOutOfRangeException(
						"Left",
						value,
						"The left margin must be greater than or equal to zero." );

				this.m_marginsLeft = value;
			}
		}

		public int Right
		{
			get
			{
				return m_marginsRight;
			}
			set
			{
				if( value < 0 )
					throw new ArgumentOutOfRangeException(
						"Right",
						value,
						"The right margin must be greater than or equal to zero." );

				m_marginsRight = value;
			}
		}

		public int Top
		{
			get
			{
				return m_marginsTop;
			}
			set
			{
				if( value < 0 )
					throw new ArgumentOutOfRangeException(
						"Top",
						value,
						"The top margin must be greater than or equal to zero." );

				m_marginsTop = value;
			}
		}

		public int Bottom
		{
			get
			{
				return m_marginsBottom;
			}
			set
			{
				if( value < 0 )
					throw new ArgumentOutOfRangeException(
						"Bottom",
						value,
						"The bottom margin must be greater than or equal to zero." );

				m_marginsBottom = value;
			}
		}

		[Browsable( false )]
		public Boolean IsEmpty
		{
			get
			{
				// True exactly when the value equals Empty.
				return m_marginsLeft == 0 && m_marginsRight == 0 && m_marginsTop == 0 && m_marginsBottom == 0;
			}
		}

		public void RotateFlip( RotateFlipType rotateFlipType )
		{
			// The cases below overwrite top, left and bottom before reading them, so those are
			// saved first. Right needs no copy because every case reads it before writing it.
			int tmp_top = m_marginsTop;
			int tmp_left = m_marginsLeft;
			int tmp_bottom = m_marginsBottom;

			// The only distinct RotateFlipType value not handled is RotateNoneFlipNone, which
			// shares its value with Rotate180FlipXY and leaves the margins unchanged.
			switch( rotateFlipType )
			{
				case RotateFlipType.Rotate180FlipNone:
					m_marginsLeft = m_marginsRight;
					m_marginsTop = m_marginsBottom;
					m_marginsRight = tmp_left;
					m_marginsBottom = tmp_top;

					break;

				case RotateFlipType.Rotate180FlipX:
					m_marginsLeft = m_marginsRight;
					m_marginsRight = tmp_left;
					break;

				case RotateFlipType.RotateNoneFlipX:
					m_marginsTop = m_marginsBottom;
					m_marginsBottom = tmp_top;
					break;

				// With Left 1, Right 2, Top 3 and Bottom 4, the result is Top 1, Left 4, Bottom 2
				// and Right 3.
				case RotateFlipType.Rotate270FlipNone:
					m_marginsTop = m_marginsLeft;
					m_marginsLeft = m_marginsBottom;
					m_marginsBottom = m_marginsRight;
					m_marginsRight = tmp_top;
					break;

				case RotateFlipType.Rotate270FlipX:
					m_marginsTop = m_marginsRight;
					m_marginsBottom = m_marginsLeft;
					m_marginsLeft = tmp_bottom;
					m_marginsRight = tmp_top;
					break;

				// With Left 1, Right 2, Top 3 and Bottom 4, the result is Top 2, Bottom 1, Left 3
				// and Right 4.
				case RotateFlipType.Rotate90FlipNone:
					m_marginsTop = m_marginsRight;
					m_marginsBottom = m_marginsLeft;
					m_marginsLeft = tmp_top;
					m_marginsRight = tmp_bottom;
					break;

				case RotateFlipType.Rotate90FlipX:
					m_marginsTop = m_marginsLeft;
					m_marginsLeft = tmp_top;
					m_marginsBottom = m_marginsRight;
					m_marginsRight = tmp_bottom;
					break;
			}
		}

		public 	Rectangle RemoveFrom( Rectangle originRectangle )
		{
			Rectangle newRectangle = originRectangle;

			// For example, Rectangle(0, 0, 100, 50) with Left 5, Right 10, Top 2 and Bottom 3
			// becomes (5, 2, 85, 45). Width and Height can go negative when the margins are larger
			// than the rectangle.
			newRectangle.Y += this.Top;
			newRectangle.Height -= this.TopPlusBottom;
			newRectangle.X += this.Left;
			newRectangle.Width -= this.LeftPlusRight;

			return newRectangle;
		}

		public	void Add( Margins margins )
		{
			// Assigning to this replaces the whole value stored in the variable the method is
			// called on.
			this = this + margins;
		}

		public	void Subtract( Margins margins )
		{
			this = this - margins;
		}

		public override Boolean Equals( object obj )
		{
			if( obj is Margins )
			{
				Margins comparand = (Margins) obj;
				return ( comparand.Bottom == this.Bottom &&
					   comparand.Top == this.Top &&
					   comparand.Left == this.Left &&
					   comparand.Right == this.Right );
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			// Each edge is shifted into its own byte. For (1,2,3,4) the hash is 1 ^ 512 ^ 196608 ^
			// 67108864 = 67305985.
			return m_marginsLeft ^
				   ( m_marginsRight << 8 ) ^
				   ( m_marginsTop << 16 ) ^
				   ( m_marginsBottom << 24 );
		}


		internal int TopPlusBottom
		{
			get
			{
				return this.m_marginsTop + this.m_marginsBottom;
			}
		}

		internal int LeftPlusRight
		{
			get
			{
				return this.m_marginsLeft + this.m_marginsRight;
			}
		}

		/// <summary>
		/// Swaps only left and right, the same change as the Rotate180FlipX case.
		/// </summary>
		internal void Mirror()
		{
			int tmp = this.m_marginsLeft;
			this.m_marginsLeft = this.m_marginsRight;
			this.m_marginsRight = tmp;
		}

		public static readonly Margins Empty = new Margins( 0, 0, 0, 0 );
	}
}
