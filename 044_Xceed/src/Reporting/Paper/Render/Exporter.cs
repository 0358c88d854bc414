/*
 * Defines the drawing operations a report output target must implement, along with the shared
 * drawing state those operations read. A caller fills the public fields (bounds, text, font,
 * brush, pen, alignment, trimming) and then calls one of the abstract Export methods, which reads
 * them. Reset puts the fields back to their defaults between items. Disposal follows the standard
 * pattern: subclasses release their resources in the Dispose(bool) override.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper.Render
{
	internal abstract class Exporter : IDisposable
	{
		public bool					Continuous;
		/// <summary>
		/// Static, so this one black brush instance is shared by every Exporter and its subclasses.
		/// </summary>
		public static SolidBrush	SolidBrush = new SolidBrush( Color.Black );

		public RectangleD				Bounds;
		public string				Text;
		public bool					TextDirectionRightToLeft;
		public Font					Font;
		public Brush				Brush;
		public Pen					Pen;
		public Color				Color;
		public StringAlignment		HorizontalAlignment;
		public StringAlignment		VerticalAlignment;
		public StringTrimming		Trimming;
		public bool					WordWrap;
		public bool					ClipPartialLine;

		public string				Name;

		#region	Constructors ---------------------------------------

		/// <summary>
		/// Runs only when Dispose was never called, so subclasses get false and should release only
		/// unmanaged resources here.
		/// </summary>
		~Exporter()
		{
			this.Dispose( false );
		}

		#endregion	Constructors ---------------------------------------

		#region Methods ----------------------------------------------------
		public abstract void ExportText( bool multiline );

		public abstract void ExportImage( string filename, System.Drawing.Image image, ImageAttributes attributes, WrapMode wrapMode, RectangleD targetBounds, RectangleD portionBounds );

		public abstract void ExportFill();

		public abstract void ExportLine( double x1, double y1, double x2, double y2 );

		public abstract void ExportSpace();

		public void Dispose()
		{
			this.Dispose( true );
			// After an explicit Dispose, the finalizer is suppressed so Dispose(false) does not
			// run a second time.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose( bool disposeManagedResources )
		{
		}
  
		/// <summary>
		/// Text and Name become empty strings rather than null. Font, Brush and Pen become null, so
		/// they must be set again before an export that uses them. Continuous is set back to true.
		/// </summary>
		public virtual void Reset()
		{
			this.Continuous = true;

			this.Bounds = ( RectangleD ) RectangleF.Empty;
			this.Text = string.Empty;
  
			this.TextDirectionRightToLeft = false;
 
			this.HorizontalAlignment = StringAlignment.Near;
			this.VerticalAlignment = StringAlignment.Near;
			this.Trimming = StringTrimming.None;
			this.WordWrap = false;
			this.ClipPartialLine = false;
			this.Font = null;
			this.Brush = null;
			this.Pen = null;
			this.Color = Color.Black;

			this.Name = string.Empty;
		}
		#endregion

	}
}
