using Xceed.Utils.Drawing;
using System.Security.Permissions;

namespace Xceed.Grid
{
	/// <summary>
	/// Represents the glyph area to the left of each <see cref="T:Xceed.Grid.DetailGridManager"/>.
	/// </summary>
	public class DetailGridMargin : GroupMargin
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Xceed.Grid.DetailGridMargin"/> class.
		/// </summary>
		public DetailGridMargin()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Xceed.Grid.DetailGridMargin"/> class.
		/// </summary>
		protected DetailGridMargin( DetailGridMargin template, GroupBase parentGroup ) : base( template, parentGroup )
		{
		}

		///<summary>
		/// Creates a new instance of the <see cref="DetailGridMargin"/> class.
		///</summary>
		///<param name="parentGroup">The parent group that will own the new instance.</param>
		///<returns>A new instance of the <see cref="DetailGridMargin"/> class.</returns>
		protected internal override GroupMargin CreateInstance(
			GroupBase parentGroup )
		{
			return new DetailGridMargin( this, parentGroup );
		}

		/// <summary>
		/// Resolves which element supplies ambient values: the master grid itself, the parent data
		/// row of a detail grid, or the data row template of the grid that holds a view; null if
		/// any link is missing.
		/// </summary>
		public sealed override GridElement AmbientParent
		{
			get
			{
				DetailGrid detailGrid = this.ParentGrid;

				if( detailGrid == null )
					return null;

				// MasterGrid is owning the Margin.
				// Ambient parent is the grid.
				if( detailGrid is MasterGrid )
					return detailGrid;

				// This is a source DetailGrid.
				// Ambient parent is the parent DataRow.
				DataRow parentRow = detailGrid.ParentDataRow;
				if( parentRow == null )
				{
					// This is a View.
					// Ambient parent is the DetailGrid's DataRowTemplate.
					Xceed.Grid.Collections.IStructuredList parentStructure = detailGrid.ContainingList;

					if( parentStructure == null )
						return null;

					// A view has no parent row, so the template comes from the detail grid that
					// owns the list holding this grid.
					detailGrid = parentStructure.Parent as DetailGrid;

					if( detailGrid == null )
						return null;

					return detailGrid.DataRowTemplate;
				}

				return parentRow;
			}
		}

		public override bool IsBackColorAmbient
		{
			get
			{
				// Back color counts as ambient only while no explicit value would be serialized.
				return ( !this.ShouldSerializeBackColor() );
			}
		}

		//Permission to perform the operation only if it can guarantee that its caller is signed
		//with the class key of the assembly that contains the current method.
		[StrongNameIdentityPermissionAttribute( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		internal override bool GetCanBePaintable()
		{
			GroupBase ParentGroup = this.ParentGroup;

			// Paintable only when the parent group is; a null parent group makes the margin never
			// paintable.
			if( ( ParentGroup != null ) && ParentGroup.GetCanBePaintableAssumingParentIsPaintable() )
				return base.GetCanBePaintable();
			else
				return false;
		}

		//Permission to perform the operation only if it can guarantee that its caller is signed
		//with the class key of the assembly that contains the current method.
		[StrongNameIdentityPermissionAttribute( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		internal override bool GetPaintable()
		{
			GroupBase ParentGroup = this.ParentGroup;

			// Same rule as GetCanBePaintable, applied to the current paintable state.
			if( ( ParentGroup != null ) && ParentGroup.GetPaintableAssumingParentIsPaintable() )
				return base.GetPaintable();
			else
				return false;
		}

		protected override bool DefaultVisible
		{
			get
			{
				DetailGrid detailGrid = this.ParentGrid;

				// On the master grid the margin shows by default only when there is at least one
				// data row and detail grids exist.
				if( ( detailGrid != null ) && ( detailGrid is MasterGrid ) )
					return ( ( detailGrid.GetDataRowsCore().Count > 0 ) && ( detailGrid.HaveDetailGrids ) );

				return base.DefaultVisible;
			}
		}

		public override Borders Borders
		{
			get
			{
				Borders borders = Xceed.Grid.Borders.Empty;

				GridControl gridControl = this.GridControl;

				if( gridControl != null )
				{
					// The right border matches the grid line width, truncated to whole pixels;
					// with no grid control every border is zero.
					int lineWidth = (int)gridControl.GridLinePen.Width;
					borders.Right = lineWidth;
				}

				return borders;
			}
		}
	}
}
