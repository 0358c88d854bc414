using System;

namespace Xceed.Reporting.Paper
{
	abstract partial class Element
	{
		/// <summary>
		///   Gets or sets a value indicating whether changes in the physical width of this element's widest
		///   horizontal divider will cause larger page layout iterations (more rescaling paths attempted)
		///   than changes in the physical height of this element's tallest renderer will.
		/// </summary>
		public bool FavorPhysicalWidth
		{
			// Bit 0x80 of Flags. Starts clear.
			get { return ( this.Flags & (int)FlagMasks.FavorPhysicalWidth ) != 0; }
			set
			{
				if( value )
					this.Flags |= (int)FlagMasks.FavorPhysicalWidth;
				else
					this.Flags &= ~(int)FlagMasks.FavorPhysicalWidth;
			}
		}

		/// <summary>
		///   Gets or sets a value indicating whether changes in the physical height of this element's tallest
		///   vertical divider will cause larger page layout iterations (more rescaling paths attempted)
		///   than changes in the physical width of this element's widest renderer will.
		/// </summary>
		public bool FavorPhysicalHeight
		{
			// Bit 0x100, the highest bit in use. New flags in derived classes start at
			// FirstUnusedFlagBit.
			get { return ( this.Flags & (int)FlagMasks.FavorPhysicalHeight ) != 0; }
			set
			{
				if( value )
					this.Flags |= (int)FlagMasks.FavorPhysicalHeight;
				else
					this.Flags &= ~(int)FlagMasks.FavorPhysicalHeight;
			}
		}

		/// <summary>
		/// Write-only and sets both favor flags to the same value.
		/// </summary>
		public bool FavorPhysicalSize
		{
			set { this.FavorPhysicalWidth = this.FavorPhysicalHeight = value; }
		}
	}
}
