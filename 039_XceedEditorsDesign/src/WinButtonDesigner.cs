/*
 * Designer for WinButton. Its verbs are About... and Change Type..., plus Move before and Move
 * after for a button docked left or right inside a WinTextBoxBase. Initialize hooks the button's
 * Paint event and the selection service's SelectionChanged event. A selected button inside a
 * WinTextBoxBase is then drawn with a hatched overlay, and every selection change repaints the
 * button. Change Type sets ButtonType through the component change service.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using Xceed.UI;

namespace Xceed.Editors.Design
{
	internal partial class WinButtonDesigner : ControlDesigner
	{
		public WinButtonDesigner()
		{
			Licenser.Unlock();
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				DesignerVerbCollection verbs = new DesignerVerbCollection();
				// ctr is null unless the direct parent is a WinTextBoxBase, which is the only case
				// that offers the move verbs.
				WinTextBoxBase ctr = this.Control.Parent as WinTextBoxBase;

				verbs.AddRange( new DesignerVerb[] 
								{
					new DesignerVerb( "About...", new EventHandler( this.WinButtonDesigner_About ) )
				} );

				verbs.AddRange( new DesignerVerb[] 
								{
					new DesignerVerb( "Change Type...", new EventHandler( this.WinButtonDesigner_ChangeType ) )
				} );

				if( ctr != null )
				{
					DockStyle dockStyle = this.Control.Dock;

					if( ( dockStyle == DockStyle.Left )
						|| ( dockStyle == DockStyle.Right ) )
					{
						verbs.AddRange( new DesignerVerb[] 
										{
							new DesignerVerb( "Move before", new EventHandler( this.WinButtonDesigner_MoveLeft ) ),
							new DesignerVerb( "Move after", new EventHandler( this.WinButtonDesigner_MoveRight ) )
						} );
					}
				}

				return verbs;
			}
		}

		// Returns an empty collection rather than null.
		public override System.Collections.ICollection AssociatedComponents
		{
			// A new empty list on each read means no other component is copied or moved along with
			// the button.
			get
			{
				return new ArrayList();
			}
		}

		public override void OnSetComponentDefaults()
		{
			if( this.Control.Parent is WinButtonContainerControl )
			{
				// Under a WinButtonContainerControl the first nine characters of the name are
				// dropped, so a 14-character name gives a 5-character Text.
				this.Control.Text = this.Control.Name.Substring(9, (this.Control.Name.Length - 9));
			}
			else
			{
				this.Control.Text = this.Control.Name;
			}
		}

		public override bool CanBeParentedTo( IDesigner parentDesigner )
		{
			// Besides the parents the base designer allows, a button may be placed on another
			// WinButton.
			return base.CanBeParentedTo( parentDesigner ) || parentDesigner is WinButtonDesigner;
		}

		public override void Initialize( System.ComponentModel.IComponent component )
		{
			base.Initialize( component );
			
			// Handlers are attached only for components that are not inherited; the Paint hook
			// makes the overlay redraw on every repaint of the button.
			if (!Inherited)
			{
				( this.Component as WinButton ).Paint += new PaintEventHandler( this.PaintSelectedButtonAdornnments );
				( (ISelectionService)this.Component.Site.GetService(typeof(ISelectionService)) ).SelectionChanged += new EventHandler(this.SelectionChanged_PaintSelectedButtonAdornnments);
			}
		}

		protected override bool GetHitTest( Point point )
		{
			return base.GetHitTest( point );
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		protected override void OnPaintAdornments( PaintEventArgs pe )
		{
			// Inside a WinTextBoxBase the base adornments are skipped and only the selection
			// overlay is drawn, over the clip rectangle of the current paint.
			if( this.Control != null
				&& this.Control.Parent is WinTextBoxBase )
			{				
				ISelectionService selService = ( ISelectionService )(this.Component.Site.GetService( typeof( ISelectionService ) ));

				if( selService.GetComponentSelected( this.Component ) )
				{
					WinButton winButton = this.Component as WinButton;
					PaintSelectedElementRectangle( pe.Graphics, winButton.BackColor, pe.ClipRectangle );
				}
			}
			else
			{
				base.OnPaintAdornments( pe );
			}
		}
		
		private bool IsLightColor( Color color )
		{
			// Bright colors, or fairly bright saturated ones, count as light. Brightness 0.45 with
			// saturation 0.6 is light and gets a black highlight, while 0.45 with saturation 0.3
			// gets white.
			if( ( color.GetBrightness() > 0.5 )
				|| ( ( color.GetSaturation() > 0.5 )
				&& ( color.GetBrightness() > 0.4 ) ) )
				return true;

			return false;
		}

		private Color GetHighlightColor( Color colorToHighlight )
		{
			return IsLightColor( colorToHighlight ) ? Color.Black : Color.White;
		}

		private void PaintSelectedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
		{
			// The element's color defines the highlight color.
			Color highlightColor = GetHighlightColor( elementBackColor );

			// The hatch lines use alpha 100 and the gaps alpha 50, so the button stays visible
			// beneath the overlay.
			using( Brush brushHighlight = new HatchBrush( HatchStyle.LightDownwardDiagonal, 
				System.Drawing.Color.FromArgb(100, highlightColor), System.Drawing.Color.FromArgb(50, highlightColor) ) )
			{
				graphics.FillRectangle( brushHighlight, rectangle );
			}
		}

		protected void SelectionChanged_PaintSelectedButtonAdornnments( object sender, System.EventArgs pe )
		{
			// Repainting on each selection change adds or removes the overlay as the button's
			// selected state changes.
			WinButton winButton = this.Component as WinButton;
			if( winButton != null )
				winButton.Invalidate();
		}

		protected void PaintSelectedButtonAdornnments( object sender, PaintEventArgs pe )
		{
			this.OnPaintAdornments( pe );
		}


		private void WinButtonDesigner_About( object sender, EventArgs e )
		{
			AboutBox abb = new AboutBox();
			abb.ShowDialog();
		}

		private void WinButtonDesigner_ChangeType( object sender, EventArgs e )
		{
			WinButton winButton = this.Component as WinButton;
			ButtonTypeSelector btnTypeSelector = new ButtonTypeSelector( winButton.ButtonType, winButton.BackgroundImage,
				winButton.Image );

			if( btnTypeSelector.ShowDialog() == DialogResult.OK )
			{
				IComponentChangeService changeService = this.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;

				PropertyDescriptor prop = TypeDescriptor.GetProperties( this.Component )[ "ButtonType" ];
				// Setting ButtonType through its descriptor between the changing and changed calls
				// lets the designer record the edit for undo and serialization.
				changeService.OnComponentChanging( this.Component, prop );
				prop.SetValue( this.Component, btnTypeSelector.ButtonType );
				changeService.OnComponentChanged( this.Component, prop, null, null );
			}
		}
	} // End class WinButtonDesigner	
} // End namespace Xceed.Editors.Design
