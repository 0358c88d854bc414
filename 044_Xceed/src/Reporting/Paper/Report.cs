/*
 * Describes a report as a component that holds a collection of pages and a name, with designer and
 * renderer types given in its attributes. Every constructor reduces its input to a PageCollection
 * and passes it to Initialize. Initialize replaces null with an empty collection, so Pages is
 * never null after construction. CalculateTotalNumberOfPages starts false.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
	[ 
	  Designer( "Xceed.Reporting.Design.ReportDesigner, Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( IRootDesigner ) ), 
	  PropertyTab( "Xceed.Reporting.Design.NavigationTab, Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", PropertyTabScope.Document ), 
	  DefaultRenderer( typeof( ReportRenderer ) )
	]
	internal class Report : Component
	{
		#region Variables --------------------------------------------------
		protected PageCollection PagesInternal;
		/// <summary>
		/// Public field; every constructor resets it to false through Initialize.
		/// </summary>
		public bool CalculateTotalNumberOfPages;
		/// <summary>
		/// Public backing field for Name, so it can be set without going through the property.
		/// </summary>
		public string NameInternal;
		#endregion

		#region Constructors -----------------------------------------------
		public Report()
			: base()
		{
			Initialize( null );
		}

		public Report( PageCollection pages )
			: base()
		{
			Initialize( pages );
		}

		public Report( Page page )
			: base()
		{
			// A single page is wrapped in a one-item array before the collection is built.
			PageCollection pages = new PageCollection( new Page[] { page } );
			Initialize( pages );
		}

		public Report( Page[] pages )
			: base()
		{
			PageCollection pageCollection = new PageCollection( pages );
			Initialize( pageCollection );
		}

		private void Initialize( PageCollection pages )
		{
			// Covers the parameterless constructor and a null collection passed in explicitly.
			if ( pages == null )
				pages = new PageCollection();

			PagesInternal = pages;
			CalculateTotalNumberOfPages = false;
		}
		#endregion

		#region Properties -------------------------------------------------
		#region Pages Property
		[
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		]
		public PageCollection Pages
		{
			get
			{
				return PagesInternal;
			}
		}
		#endregion

		#region Name Property
		public string Name
		{
			get
			{
				return NameInternal;
			}
			set
			{
				NameInternal = value;
			}
		}
		#endregion
		#endregion
	}
}
