/*
 * Holds the document catalog and writes it as a dictionary. The dictionary has Type, a reference
 * to the page tree, an optional Outlines reference, a PageMode name, and optional
 * ViewerPreferences and Metadata references. Pages is written without a null check, so it should
 * be assigned before the catalog is written. Outlines, ViewerPreferences and Metadata stay null
 * until set, and a null one is left out of the output.
 */
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	internal class Catalog : Object
	{
		#region Private fields
		private Pages _pages;
		private Outline _outlines;
		private CatalogPageMode _pageMode;
		private ViewerPreferences _vp;
		private Metadata _metadata;
		#endregion

		#region Constructors
		/// <summary>
		/// Defaults to UseNone, so a catalog built without a mode still writes a PageMode entry.
		/// </summary>
		internal Catalog()
			: this( CatalogPageMode.UseNone )
		{
		}

		internal Catalog( CatalogPageMode pageMode )
		{
			_pages = null;
			_outlines = null;
			_pageMode = pageMode;
			_vp = null;
			_metadata = null;
		}
		#endregion

		#region Internal properties
		internal Pages Pages
		{
			get { return _pages; }
			set { _pages = value; }
		}

		internal Outline Outlines
		{
			get { return _outlines; }
			set { _outlines = value; }
		}

		internal CatalogPageMode PageMode
		{
			get { return _pageMode; }
			set
			{
				_pageMode = value;
			}
		}

		internal ViewerPreferences ViewerPreferences
		{
			get { return _vp; }
			set { _vp = value; }
		}

		internal Metadata Metadata
		{
			get { return _metadata; }
			set { _metadata = value; }
		}

		#endregion

		#region Private methods
		protected override void WriteBody( IOutputStream stream )
		{
			Dictionary catalog = new Dictionary();
			catalog.WrapBound = 1;

			Dictionary.EntryCollection content = catalog.Content;

			content.Add( new Name( "Type" ), new Name( "Catalog" ) );
			content.Add( new Name( "Pages" ), new Reference( _pages ) );
			if ( _outlines != null )
			{
				content.Add( new Name( "Outlines" ), new Reference( _outlines ) );
			}

			// Each of the four listed modes maps to the PDF name with the same spelling. A value
			// outside these cases matches no branch and writes no PageMode entry.
			switch ( _pageMode )
			{
				case CatalogPageMode.UseNone:
					content.Add( new Name( "PageMode" ), new Name( "UseNone" ) );
					break;
				case CatalogPageMode.UseOutlines:
					content.Add( new Name( "PageMode" ), new Name( "UseOutlines" ) );
					break;
				case CatalogPageMode.UseThumbs:
					content.Add( new Name( "PageMode" ), new Name( "UseThumbs" ) );
					break;
				case CatalogPageMode.FullScreen:
					content.Add( new Name( "PageMode" ), new Name( "FullScreen" ) );
					break;
			}

			if ( _vp != null )
			{
				content.Add( new Name( "ViewerPreferences" ), new Reference( _vp ) );
			}

			// Written as a reference, so the metadata object must be numbered in the document for
			// this entry to resolve.
			if ( _metadata != null )
			{
				content.Add( new Xceed.Pdf.Atoms.Name( "Metadata" ), new Xceed.Pdf.Atoms.Reference( _metadata ) );
			}

			catalog.Write( stream );
		}
		#endregion
	}
}
