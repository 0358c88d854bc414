/*
 * Design-time support for the calendar control: it limits resizing to the right and bottom edges,
 * hides the grid properties and offers an About verb. When a calendar is first created,
 * OnSetComponentDefaults makes two sited buttons, assigns them to NoneButton and TodayButton, and
 * places them along the bottom edge. It reports every property change through the component change
 * service. New component names come from CreateComponentName, which filters a base name through
 * MakeValidName and appends a number until the container has no match. The designer also listens
 * for ComponentChanged and repaints the calendar whenever one of its child buttons changes.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Xceed.Editors.Design
{
  /// <summary>
  /// Derives from ParentControlDesigner so the calendar can host child controls, such as its two
  /// buttons, at design time.
  /// </summary>
  internal class WinCalendarDesigner : ParentControlDesigner
  {
    /// <summary>
    /// Holds the change service this designer is subscribed to; it is set only through
    /// ComponentChangeService, so the ComponentChanged handler moves with it.
    /// </summary>
    private IComponentChangeService m_changeService;
    /// <summary>
    /// Raised while OnSetComponentDefaults runs and lowered in its finally block.
    /// </summary>
    private bool m_addingTroughVerb;

    public WinCalendarDesigner()
    {
      // Every designer instance calls Licenser.Unlock in its constructor, before Initialize runs.
      Licenser.Unlock();
    }

    /// <summary>
    /// Builds a new collection on every read, holding only the About verb.
    /// </summary>
    public override DesignerVerbCollection Verbs
    {
      get
      {
        DesignerVerbCollection verbs = new DesignerVerbCollection();

        verbs.AddRange( new DesignerVerb[]
        {
          new DesignerVerb( "About...", new EventHandler( this.WinCalendarDesigner_About ) )
        } );

        return verbs;
      }
    }

    public override SelectionRules SelectionRules
    {
      get
      {
        // Clears the left and top sizing flags from the base rules, so the control can be resized
        // only from its right and bottom edges while the other base rules stay as they are.
        return ( base.SelectionRules & ( ~( SelectionRules.LeftSizeable | SelectionRules.TopSizeable ) ) );
      }
    }

    /// <summary>
    /// Always reports an empty size and ignores assignments; PostFilterProperties also removes it
    /// from the property list, so it is never shown.
    /// </summary>
    [
    DefaultValue( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false )
    ]
    protected Size GridSize
    {
      get
      {
        return Size.Empty;
      }
      set
      {
        // Nothing, cannot surface
      }
    }

    /// <summary>
    /// Pinned to false so no design grid is drawn on the calendar's surface; writes are discarded.
    /// </summary>
    [
    DefaultValue( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false )
    ]
    protected override bool DrawGrid
    {
      get
      {
        return false;
      }
      set
      {
        // Cannot surface
      }
    }

    protected override void PostFilterProperties( IDictionary properties )
    {
      // Both grid entries are removed before the base filters the rest.
      properties.Remove( "DrawGrid" );
      properties.Remove( "GridSize" );

      base.PostFilterProperties( properties );
    }

    public override void Initialize( IComponent component )
    {
      base.Initialize( component );

      // Assigning through the property rather than the field also subscribes the ComponentChanged
      // handler.
      this.ComponentChangeService = (IComponentChangeService)GetService( typeof( IComponentChangeService ) );
    }

    /// <summary>
    /// Runs when a new calendar is created on the design surface; AddingTroughVerb stays up for the
    /// whole method, and the finally block lowers it even if a step throws.
    /// </summary>
    public override void OnSetComponentDefaults()
    {
      WinCalendar winCalendar = (WinCalendar)this.Component;
        
      this.AddingTroughVerb = true;
      try
      {
        // The last margin value, 17, equals the height given to each button below.
        winCalendar.Margins = new Margins(1, 1, 1, 17);
        
        WinButton none;
        
        // With a trailing number, the first name tried is winButtonNone1, then winButtonNone2 and
        // so on while the container already holds that name.
        string buttonName = CreateComponentName("WinButtonNone", true);
        IDesignerHost designerHost = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
        // Creating the button through the designer host sites it in the container, so it is
        // serialized with the form.
        none = designerHost.CreateComponent(typeof(WinButton), buttonName) as WinButton;  
        
        IComponentChangeService changeService = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
        PropertyDescriptor propertyToChange = TypeDescriptor.GetProperties(winCalendar)["NoneButton"];
        WinButton oldValue = winCalendar.NoneButton;
        // Each assignment is bracketed by OnComponentChanging and OnComponentChanged so the
        // designer sees the change and can persist it; here the previous NoneButton is passed as
        // the old value.
        changeService.OnComponentChanging(winCalendar, propertyToChange);
        winCalendar.NoneButton = none;
        changeService.OnComponentChanged(winCalendar, propertyToChange, oldValue, winCalendar.NoneButton);

        propertyToChange = TypeDescriptor.GetProperties( none )["BackColor"];
        changeService.OnComponentChanging( none, propertyToChange );
        none.BackColor = SystemColors.Control;
        // For the new button's own properties, the old value is reported as null.
        changeService.OnComponentChanged( none, propertyToChange, null, none.BackColor );

        propertyToChange = TypeDescriptor.GetProperties( none )["Text"];
        changeService.OnComponentChanging( none, propertyToChange );
        none.Text = "None";
        changeService.OnComponentChanged( none, propertyToChange, null, none.Text );
        
        propertyToChange = TypeDescriptor.GetProperties( none )["Anchor"];
        changeService.OnComponentChanging( none, propertyToChange );
        none.Anchor = AnchorStyles.Bottom;
        changeService.OnComponentChanged( none, propertyToChange, null, none.Anchor );
        
        propertyToChange = TypeDescriptor.GetProperties( none )["Location"];
        changeService.OnComponentChanging( none, propertyToChange );
        // Both buttons sit 20 pixels above the calendar's bottom edge with a height of 17: for a
        // calendar 200 high, the None button spans y 180 to 197 and x 65 to 124.
        none.Location = new Point(65, winCalendar.Height - 20);
        changeService.OnComponentChanged( none, propertyToChange, null, none.Location );

        propertyToChange = TypeDescriptor.GetProperties( none )["Size"];
        changeService.OnComponentChanging( none, propertyToChange );
        none.Size = new System.Drawing.Size(59, 17);
        changeService.OnComponentChanged( none, propertyToChange, null, none.Size );

        propertyToChange = TypeDescriptor.GetProperties( none )["CanSelect"];
        changeService.OnComponentChanging( none, propertyToChange );
        none.CanSelect = false;
        // CanSelect is reported as changing from true to false, using literal values rather than
        // values read from the button.
        changeService.OnComponentChanged( none, propertyToChange, true, false );

        propertyToChange = TypeDescriptor.GetProperties( winCalendar )["Controls"];
        changeService.OnComponentChanging( winCalendar, propertyToChange );
        // The button becomes a child control of the calendar, which is what
        // m_changeService_ComponentChanged checks through button.Parent.
        winCalendar.Controls.Add( none );
        changeService.OnComponentChanged( winCalendar, propertyToChange, null, null );


        // The Today button repeats the same steps with its own name, property and text, placed at
        // x 3 so it spans 3 to 62 and leaves a 3-pixel gap before the None button at 65.
        WinButton today;
        buttonName = CreateComponentName("WinButtonToday", true);
        today = designerHost.CreateComponent(typeof(WinButton), buttonName) as WinButton;
        propertyToChange = TypeDescriptor.GetProperties( winCalendar )["TodayButton"];
        oldValue = winCalendar.TodayButton;
        changeService.OnComponentChanging( winCalendar, propertyToChange );
        winCalendar.TodayButton = today;
        changeService.OnComponentChanged( winCalendar, propertyToChange, oldValue, winCalendar.TodayButton );

        propertyToChange = TypeDescriptor.GetProperties( today )["BackColor"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.BackColor = SystemColors.Control;
        changeService.OnComponentChanged( today, propertyToChange, null, today.BackColor );

        propertyToChange = TypeDescriptor.GetProperties( today )["Text"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.Text = "Today";
        changeService.OnComponentChanged( today, propertyToChange, null, today.Text );
        
        propertyToChange = TypeDescriptor.GetProperties( today )["Anchor"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.Anchor = AnchorStyles.Bottom;
        changeService.OnComponentChanged( today, propertyToChange, null, today.Anchor );
        
        propertyToChange = TypeDescriptor.GetProperties( today )["Location"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.Location = new Point(3, winCalendar.Height - 20);
        changeService.OnComponentChanged( today, propertyToChange, null, today.Location );

        propertyToChange = TypeDescriptor.GetProperties( today )["Size"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.Size = new System.Drawing.Size(59, 17);
        changeService.OnComponentChanged( today, propertyToChange, null, today.Size );

        propertyToChange = TypeDescriptor.GetProperties( today )["CanSelect"];
        changeService.OnComponentChanging( today, propertyToChange );
        today.CanSelect = false;
        changeService.OnComponentChanged( today, propertyToChange, true, false );

        propertyToChange = TypeDescriptor.GetProperties( winCalendar )["Controls"];
        changeService.OnComponentChanging( winCalendar, propertyToChange );
        winCalendar.Controls.Add( today );
        changeService.OnComponentChanged( winCalendar, propertyToChange, null, null );

      }
      finally
      {
        this.AddingTroughVerb = false;
      }
    }

    /// <summary>
    /// Returns a name unused in the host's container: baseName is filtered by MakeValidName, its
    /// first letter is lowered if it is an uppercase letter, and a numeric suffix is added or
    /// raised until no component has that name. WinButtonToday with trailingNumber gives
    /// winButtonToday1, or winButtonToday2 if that is taken; without trailingNumber the bare name
    /// is tried first and any suffix then starts at 1.
    /// </summary>
    protected string CreateComponentName( string baseName, bool trailingNumber )
    {
      if( baseName == null )
        throw new System.ArgumentNullException( "baseName" );

      IDesignerHost designerHost = (IDesignerHost)GetService( typeof( IDesignerHost ) );

      if( designerHost == null )
        throw new System.Exception( "Internal error designerHost is null." );

      string validName = this.MakeValidName( baseName );

      // A base name with no letter or underscore filters to empty and is rejected here.
      if( validName.Length == 0 )
        throw new System.Exception( "Internal error in the designer. (34)" );

      if( char.IsLetter( validName, 0 ) && char.IsUpper( validName, 0 ) )
        validName = validName.Substring( 0, 1 ).ToLower() + validName.Substring( 1 );

      string nameToTest = validName;
      int suffix = 0;
      if( trailingNumber )
      {
        nameToTest += "1";
        suffix = 1;
      }

      // Each pass asks the container by name, and the loop ends at the first free name.
      while( designerHost.Container.Components[nameToTest] != null )
        nameToTest = validName + ( ++suffix ).ToString();

      return nameToTest;
    }


    /// <summary>
    /// Exposes the flag to derived designers; in this class it is set only inside
    /// OnSetComponentDefaults.
    /// </summary>
    protected bool AddingTroughVerb
    {
      get
      {
        return m_addingTroughVerb;
      }
      set
      {
        m_addingTroughVerb = value;
      }
    }

    /// <summary>
    /// The getter fetches the service lazily through the setter when none is held yet, so the
    /// handler is attached at that point too; if GetService returns null, the next read tries
    /// again.
    /// </summary>
    public IComponentChangeService ComponentChangeService
    {
      get
      {
        if( m_changeService == null )
        {
          ComponentChangeService = (IComponentChangeService)GetService( typeof( IComponentChangeService ) );
        }

        return m_changeService;
      }
      set
      {
        if( m_changeService != null )
        {
          // The handler is detached from the current service first and reattached to whatever is
          // held afterward, so setting the same service again leaves a single subscription.
          m_changeService.ComponentChanged -= new ComponentChangedEventHandler( m_changeService_ComponentChanged );
        }

        if( !object.ReferenceEquals( value, m_changeService) )
        {
          m_changeService = value;
        }

        if( m_changeService != null )
        {
          m_changeService.ComponentChanged += new ComponentChangedEventHandler( m_changeService_ComponentChanged );
        }
      }
    }

    private void WinCalendarDesigner_About( object sender, EventArgs e )
    {
      // Shows the About box modally.
      new AboutBox().ShowDialog();
    }

    /// <summary>
    /// Keeps ASCII letters and underscores, keeps digits only after something has been kept, and
    /// drops every other character; for example 9Win-Button 2 becomes WinButton2.
    /// </summary>
    private string MakeValidName( string nameToValidate )
    {
      System.Text.StringBuilder validString = new System.Text.StringBuilder();

      foreach( char c in nameToValidate.ToCharArray() )
      {
        if( ( ( c >= 'A' ) && ( c <= 'Z' ) ) || ( ( c >= 'a' ) && ( c <= 'z' ) ) || ( c == '_' ) )
          validString.Append( c );
        else if( ( ( c >= '0' ) && ( c <= '9' ) ) && ( validString.Length > 0 ) )
          validString.Append( c );
      }

      return validString.ToString();
    }

    /// <summary>
    /// Repaints the calendar and its child controls when a WinButton whose parent is this calendar
    /// changes, so edits to either button show on the surface.
    /// </summary>
    private void m_changeService_ComponentChanged( object sender, ComponentChangedEventArgs e )
    {
      WinButton button = e.Component as WinButton;
      if( (button != null) && (button.Parent == this.Component ) )
      {
        WinCalendar calendar = this.Component as WinCalendar;
        if (calendar != null)
          calendar.Invalidate( true );
      }
    }
  }
}
