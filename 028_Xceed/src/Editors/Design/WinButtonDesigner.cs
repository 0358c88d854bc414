/*
 * Design-time behaviour for WinButton controls: it offers About, Change Type and, for side buttons
 * of a WinTextBoxBase, Move before/after verbs, and draws a hatched selection overlay. Initialize
 * hooks the button's Paint event and the selection service, so each selection change invalidates
 * the button and its repaint calls OnPaintAdornments. The move handlers reorder docked side
 * buttons through z-order and the Dock property. After a move, they reselect the control and bring
 * the parent's text area to the front.
 */
using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Editors;
using Xceed.Utils;
using Xceed.Utils.Exceptions;
using System.Drawing.Drawing2D;

namespace Xceed.Editors.Design
{
  internal class WinButtonDesigner : ControlDesigner
  { 
    public WinButtonDesigner()
      :base()      
    {
      Licenser.Unlock();
    }


    #region methods overridden from ControlDesigner

    /// <summary>
    /// The verb list is rebuilt on each read, so the move verbs appear only while the button sits
    /// in a WinTextBoxBase and is docked Left or Right. "Move before" maps to the MoveLeft handler
    /// and "Move after" to MoveRight.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        WinTextBoxBase textboxArea = Control.Parent as WinTextBoxBase;

        verbs.AddRange( new DesignerVerb[] { new DesignerVerb( "About...", new EventHandler( this.WinButtonDesigner_About ) )});
        verbs.AddRange( new DesignerVerb[] { new DesignerVerb( "Change Type...", new EventHandler( this.WinButtonDesigner_ChangeType ) )});
        

        if ( textboxArea != null )
        {
          DockStyle style = Control.Dock;
          if ( ( style == DockStyle.Left ) || ( style == DockStyle.Right ) )
          {
            verbs.AddRange( new DesignerVerb[] { new DesignerVerb( "Move before", new EventHandler( this.WinButtonDesigner_MoveLeft ) ) } );
            verbs.AddRange( new DesignerVerb[] { new DesignerVerb( "Move after", new EventHandler( this.WinButtonDesigner_MoveRight ) ) } ); 
          }
        }

        return verbs;
      }
    }

    /// <summary>
    /// Returns an empty list, so no child components are carried along with the button when the
    /// designer copies or drags it.
    /// </summary>
    public override ICollection AssociatedComponents
    {
      get
      {
        return new ArrayList();
      }
    }

    public override void OnSetComponentDefaults()
    {
      base.OnSetComponentDefaults();

      // Inside a WinButtonContainerControl the first nine characters of the generated name are
      // dropped, so the name must be at least nine characters long there. For example, a
      // 12-character name yields its last 3 characters as Text. Elsewhere the full name is used.
      WinButtonContainerControl winbutton = Control.Parent as WinButtonContainerControl;
      if ( winbutton != null )
      {
        Control.Text = Control.Name.Substring( 9, Control.Name.Length - 9 );
      }
      else
      {
        Control.Text = Control.Name;
      }
    }

    public override bool CanBeParentedTo( IDesigner parentDesigner )
    {
     // Uses a non-short-circuit OR, so both checks always run. The button may be parented wherever
     // the base designer allows it, and also under another WinButtonDesigner.
     return base.CanBeParentedTo( parentDesigner ) | ( parentDesigner is WinButtonDesigner );

    }

    public override void Initialize( IComponent component )
    {
      base.Initialize (component);

      // Hooks are attached only for non-inherited components. The button's own Paint then draws
      // the overlay, and any selection change invalidates the button so the overlay appears or
      // disappears.
      if ( !Inherited )
      {
        WinButton button = Component as WinButton;
        button.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintSelectedButtonAdornnments);

        ISelectionService selectionService = (ISelectionService)Component.Site.GetService( typeof( ISelectionService ) );      
        selectionService.SelectionChanged += new EventHandler(this.SelectionChanged_PaintSelectedButtonAdornnments);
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

    protected override void OnPaintAdornments(PaintEventArgs pe)
    {
      // For a side button of a WinTextBoxBase, the base adornments are replaced entirely. The
      // method returns early whether or not the button is selected, and the hatched overlay is
      // drawn only while it is selected.
      if ( this.Control != null )
      {
        WinTextBoxBase parent = Control.Parent as WinTextBoxBase;

        if ( parent != null )
        {
          ISelectionService selectionService = (ISelectionService) this.Component.Site.GetService( typeof( ISelectionService ) );          
          if ( selectionService.GetComponentSelected( this.Component ) )
          {
            WinButton button = Component as WinButton;
            PaintSelectedElementRectangle( pe.Graphics, button.BackColor, pe.ClipRectangle );
          }
          
          return;
        }
      }

      base.OnPaintAdornments( pe );
    }

    #endregion methods overridden from ControlDesigner

    #region private methods

    /// <summary>
    /// A colour counts as light when brightness is above 0.5, or when saturation is above 0.5 and
    /// brightness is above 0.4. For example, brightness 0.45 with saturation 0.6 is light and gets
    /// a black highlight, while brightness 0.3 gets white.
    /// </summary>
    private bool IsLightColor(Color color)
    {
      return ((( color.GetBrightness() > .5 ))
        || (( color.GetSaturation() > .5 )
        && ( color.GetBrightness() > .4 )));
    }

    private Color GetHighlightColor(Color colorToHighlight)
    {
      if  ( IsLightColor(colorToHighlight) )
      {
        return Color.Black;
      }
      else
      {
        return Color.White;
      }
    }

    private void PaintSelectedElementRectangle( Graphics graphics, Color elementBackColor, Rectangle rectangle )
    {
      Color highlightColor = GetHighlightColor(elementBackColor);
      // Both hatch colours are translucent, at alpha 100 for the lines and 50 for the gaps, so the
      // button stays visible under the overlay.
      using(Brush brush = new HatchBrush(HatchStyle.LightDownwardDiagonal, Color.FromArgb(100, highlightColor), Color.FromArgb(50, highlightColor)))
      {
        graphics.FillRectangle(brush, rectangle);

      }
    }
    #endregion private methods

    #region "MenuCommand" and "Event" Handlers

    /// <summary>
    /// Fires for every selection change in the designer, not only for this button. Invalidating
    /// forces a repaint that re-checks whether the button is selected.
    /// </summary>
    protected void SelectionChanged_PaintSelectedButtonAdornnments(object sender, System.EventArgs pe)
    {
      WinButton button = Component as WinButton;
      if ( button != null)
      {
        button.Invalidate();
      }
    }


    protected void PaintSelectedButtonAdornnments(object sender, System.Windows.Forms.PaintEventArgs pe)
    {
      OnPaintAdornments(pe);
    }

    private void WinButtonDesigner_About( object sender, System.EventArgs e )
    {	  	
      new AboutBox().ShowDialog();
    }

    /// <summary>
    /// The new type is set through its PropertyDescriptor, between OnComponentChanging and
    /// OnComponentChanged, so the designer host is notified of the change. Old and new values are
    /// passed as null.
    /// </summary>
    private void WinButtonDesigner_ChangeType( object sender, System.EventArgs e )
    {
      WinButton button = Component as WinButton;
      
      ButtonTypeSelector selector = new ButtonTypeSelector( button.ButtonType, button.BackgroundImage, button.Image );      
      
      if ( selector.ShowDialog() == DialogResult.OK )
      {
        IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
        PropertyDescriptor property = TypeDescriptor.GetProperties(Component)["ButtonType"];
        changeService.OnComponentChanging(Component, property);
        property.SetValue(Component, selector.ButtonType);
        changeService.OnComponentChanged( Component, property, null, null );
      }
    }

    /// <summary>
    /// Works on a snapshot of SideButtons. For a Left-docked button, it brings the button to the
    /// front, then walks earlier entries from nearest to first. The nearest Left-docked one is
    /// skipped, and each further Left-docked one is brought to the front in turn. For example, with
    /// [A,B,C] all Left and C moving, B is skipped and A is brought to the front. Only when no
    /// earlier entry is Left-docked, as when A moves, does Dock switch to Right.
    /// </summary>
    private void WinButtonDesigner_MoveRight( object sender, System.EventArgs e )
    {
      WinButton button = Component as WinButton;
      WinTextBoxBase parent = ( button.Parent ) as WinTextBoxBase;
     
      Object[] array = new Object[parent.SideButtons.Count];
      parent.SideButtons.CopyTo(array, 0); 
      

      int index = parent.SideButtons.IndexOf( button );
     
      bool canMove = true;

      bool found = false;

      // Finding any earlier Left-docked entry clears canMove, so the button then only changes
      // z-order.
      if ( button.Dock == DockStyle.Left )
      {
        button.BringToFront();
        
        for ( int i = ( index - 1 ); i >= 0; i-- )
        {
          WinButton buttonInCollection = array[i] as WinButton;

          if ( buttonInCollection.Dock == DockStyle.Left  )
          {
            canMove = false;

            if ( found )
            {
              buttonInCollection.BringToFront();
            }
            else
            {
              found = true;
            }
          }
        }

        if ( canMove )
        {
          PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( button );
          PropertyDescriptor dock = properties.Find( "Dock", false );

          // Dock is set through its PropertyDescriptor rather than directly, so the change goes
          // through the component's designer-visible property.
          dock.SetValue( button, DockStyle.Right );
          parent.Invalidate();   
        }
      }
      else if ( button.Dock == DockStyle.Right )
      {
        // The Right-docked case mirrors the Left case using SendToBack over later entries, but it
        // never changes Dock.
        button.SendToBack();

        for ( int i = ( index + 1 ); i < array.GetLength(0) ; i++ )
        {
          WinButton buttonInCollection = array[i] as WinButton;

          if ( buttonInCollection.Dock == DockStyle.Right  )
          {
            if ( found )
            {
              buttonInCollection.SendToBack();
            }
            else
            {
              found = true;
            }
          }
        }
      }
        
      ISelectionService selectionService = (ISelectionService) this.Component.Site.GetService(typeof (ISelectionService));

      if (selectionService != null)
      { 
        // Clearing the selection before setting it again makes the selection service report a
        // fresh selection of this control.
        selectionService.SetSelectedComponents(null);
        selectionService.SetSelectedComponents(new Component[] {Control});
      }

      // WinForms docks controls from the back of the z-order to the front, so bringing the text
      // area to the front docks it after the side buttons.
      parent.TextBoxArea.BringToFront();
    }

    /// <summary>
    /// Mirror of MoveRight with Left and Right swapped. A Right-docked button with no earlier
    /// Right-docked entry switches to Left; otherwise only z-order changes.
    /// </summary>
    private void WinButtonDesigner_MoveLeft( object sender, System.EventArgs e )
    {
      WinButton button = Component as WinButton;
      WinTextBoxBase parent = ( button.Parent ) as WinTextBoxBase;
     
      Object[] array = new Object[parent.SideButtons.Count];
      parent.SideButtons.CopyTo(array, 0); 
      

      int index = parent.SideButtons.IndexOf( button );
     
      bool canMove = true;

      bool found = false;

      if ( button.Dock == DockStyle.Right )
      {
        button.BringToFront();
        
        for ( int i = ( index - 1 ); i >= 0; i-- )
        {
          WinButton buttonInCollection = array[i] as WinButton;

          if ( buttonInCollection.Dock == DockStyle.Right )
          {
            canMove = false;

            if ( found )
            {
              buttonInCollection.BringToFront();
            }
            else
            {
              found = true;
            }
          }
        }

        if ( canMove )
        {
          PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( button );
          PropertyDescriptor dock = properties.Find( "Dock", false );

          dock.SetValue( button, DockStyle.Left );
          parent.Invalidate();   
        }
      }
      else if ( button.Dock == DockStyle.Left )
      {
        button.SendToBack();

        for ( int i = ( index + 1 ); i < array.GetLength(0) ; i++ )
        {
          WinButton buttonInCollection = array[i] as WinButton;

          if ( buttonInCollection.Dock == DockStyle.Left  )
          {
            if ( found )
            {
              buttonInCollection.SendToBack();
            }
            else
            {
              found = true;
            }
          }
        }
      }
     
      // The text area is brought to the front before reselection here, while MoveRight does it
      // after; both end with the text area in front of the buttons.
      parent.TextBoxArea.BringToFront();
    

      ISelectionService selectionService = (ISelectionService) this.Component.Site.GetService(typeof (ISelectionService));

      if (selectionService != null)
      { 
        selectionService.SetSelectedComponents(null);
        selectionService.SetSelectedComponents(new Component[] {Control});
      }
    }

    #endregion

    
  }
}
