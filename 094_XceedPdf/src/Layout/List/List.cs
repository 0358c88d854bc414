/*
 * A bulleted or numbered list block that holds Items. Measure gives each item the list's full
 * inner width and stacks the items, with Interval added between neighbours. It then sets the list
 * height unless that height is fixed. Draw clips, paints the background, numbers each item by its
 * position and lets the item draw itself and its bullet. DropLayout clears each item's layout
 * before the list's own.
 */
using System;
using Xceed.Pdf.Layout;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.List
{
	public class List : Block
	{
		/// <summary>
		/// Shared by all items; each Item reads it for its indent and bullet drawing.
		/// </summary>
		private Bullets _bullets;
		private int _startNumber;
		/// <summary>
		/// Extra vertical gap placed between consecutive items only.
		/// </summary>
		private float _interval;
		private Xceed.Drawing.Color _itemColor;
		private ItemCollection _items;

		internal List ()
		{
			_bullets = new Bullets ();
			_startNumber = 1;
			_interval = 0F;
			_itemColor = Xceed.Drawing.Color.Transparent;
			_items = new ItemCollection ();
		}

		internal Bullets Bullets
		{
			get
			{
				return _bullets;
			}
		}

		internal int StartNumber
		{
			get
			{
				return _startNumber;
			}
			set
			{
				_startNumber = value;
			}
		}

		internal float Interval
		{
			get
			{
				return _interval;
			}
			set
			{
				_interval = value;
			}
		}

		internal Xceed.Drawing.Color ItemColor
		{
			get
			{
				return _itemColor;
			}
			set
			{
				_itemColor = value;
			}
		}

		internal ItemCollection Items
		{
			get
			{
				return _items;
			}
		}

		/// <summary>
		/// Links the item to this list as both parent and List, so its Measure and Draw can reach
		/// the bullets; it takes the full width.
		/// </summary>
		internal Item AddItem ()
		{
			Item item = new Item ();
			item.Parent = this;
			item.List = this;
			item.WidthPercentage = 100F;
			_items.Add (item);
			return item;
		}

		public override void Draw (Graphics graphics)
		{
			GraphicsState savedState = graphics.State;
			Xceed.Drawing.PointF viewPosition = ClientToView (0, 0);
			float viewX = viewPosition.X;
			float viewY = viewPosition.Y;

			graphics.SaveClip (viewX, viewY, _width, _height);
			DrawBackground (graphics, viewX, viewY, _width, _height, _backColor);
			// Items
			for (int idx = 0, size = _items.Size; idx < size; ++idx)
			{
				Item item = _items[idx];
				// Set from the current position on every draw, so inserts and removals renumber
				// the items with no other step.
				item.Index = idx;
				item.Draw (graphics);
			}
			DrawBorders (graphics, viewX, viewY, _width, _height, _borders);
			graphics.RestoreClip ();

			graphics.State = savedState;
		}

		public override void Measure (Graphics graphics)
		{
			float contentPosX = 0F;
			float contentPosY = _borders.Top.Width / 2F + _paddings.Top;
			for (int idx = 0, size = _items.Size; idx < size; ++idx)
			{
				Item item = _items[idx];
				contentPosX = _borders.Left.Width / 2F + _paddings.Left + item.Spacings.Left;
				contentPosY += item.Spacings.Top;
				item.Left = contentPosX;
				item.Top = contentPosY;
				// Every item's width is always set from the list, whatever its own settings.
				item.Width = _width - _borders.Left.Width / 2F - _borders.Right.Width / 2F - _paddings.Left - _paddings.Right - item.Spacings.Left - item.Spacings.Right;
				item.Measure (graphics);
				contentPosY += item.Height + item.Spacings.Bottom;
				// No gap after the last item. Example: three items with interval 5 add 10 in all.
				if (idx < size - 1)
				{
					contentPosY += _interval;
				}
			}
			contentPosY += _borders.Bottom.Width / 2F + _paddings.Bottom;
			if (!_heightIsFixed)
			{
				_height = contentPosY;
			}
		}

		public override void DropLayout ()
		{
			for (int idx = 0, size = _items.Size; idx < size; ++idx)
			{
				_items[idx].DropLayout ();
			}
			base.DropLayout ();
		}
	}
}
