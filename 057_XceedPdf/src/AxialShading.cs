/*
 * Writes an axial shading dictionary (ShadingType 2) in DeviceRGB, whose colours come from an
 * optional Function object. Init must run before the body is written: it gives the function
 * _document, initialises it and adds it to the document, so that the Reference written to the body
 * points to a registered object.
 */
#region Using directives
using System.Drawing;

using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;
#endregion

namespace Xceed.Pdf
{
	internal class AxialShading : Shading
	{
		#region Private fields
		private RectangleF _coords;
		private Function _function;
		#endregion

		#region Constructors
		internal AxialShading()
		{
			// The default coordinates are a RectangleF at the origin with width 1 and height 0;
			// Atoms.Rectangle writes them as the Coords entry.
			_coords = new RectangleF( 0, 0, 1, 0 );
			_function = null;
		}
		#endregion

		#region Internal methods
		internal override void Init()
		{
			// Without a function nothing is added to the document, and WriteBody then leaves out
			// the Function key.
			if ( _function == null )
				return;

			_function.Document = _document;
			_function.Init();

			_document.Add( _function );
		}
		#endregion

		#region Internal properties
		internal RectangleF Coords
		{
			get { return _coords; }
			set { _coords = value; }
		}

		internal Function Function
		{
			get { return _function; }
			set { _function = value; }
		}
		#endregion

		#region Private methods
		protected override void WriteBody( IOutputStream stream )
		{
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;

			Dictionary.EntryCollection content = dictionary.Content;

			content.Add( new Name( "ShadingType" ), new Integer( 2 ) );		// Axial
			content.Add( new Name( "ColorSpace" ), new Name( "DeviceRGB" ) );
			content.Add( new Name( "AntiAlias" ), new Boolean( _antiAlias ) );

			content.Add( new Name( "Coords" ), new Xceed.Pdf.Atoms.Rectangle( _coords ) );
			if ( _function != null )
			{
				content.Add( new Name( "Function" ), new Reference( _function ) );
			}

			// The two true values ask the viewer to keep painting the end colours beyond both ends
			// of the axis.
			Array extend = new Array();
			extend.Content.Add( new Boolean( true ) );
			extend.Content.Add( new Boolean( true ) );
			content.Add( new Name( "Extend" ), extend );

			dictionary.Write( stream );
		}
		#endregion
	}
}
