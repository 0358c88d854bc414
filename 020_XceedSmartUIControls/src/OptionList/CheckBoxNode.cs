using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Xceed.SmartUI.Controls.OptionList
{
  /// <summary>
  /// Represents a SmartItem designed to be used as a checkbox node for the SmartOptionList SmartControl.
  /// </summary>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.ButtonBaseNode"/>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.RadioButtonNode"/>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.SmartOptionList"/>
  /// <example>
  /// This example demonstrates how check box nodes function in a smart option list:
  /// <code>[C#]
  /// SmartOptionList list1 = new SmartOptionList();
  /// 
  /// CheckBoxNode node1 = new CheckBoxNode();
  /// node1.Text = "Enable Sound";
  /// node1.Checked = true;
  /// 
  /// CheckBoxNode node2 = new CheckBoxNode();
  /// node2.Text = "Use Color\r\nSettings";
  /// node2.Checked = true;
  /// 
  /// NormalNode node3 = new NormalNode();
  /// node3.Text = "Color";
  /// 
  /// CheckBoxNode node4 = new CheckBoxNode();
  /// node4.Text = "High Contrast";
  /// node4.Grouped = true;
  /// 
  /// CheckBoxNode node5 = new CheckBoxNode();
  /// node5.Text = "Full Color";
  /// node5.Grouped = true;
  /// 
  /// CheckBoxNode node6 = new CheckBoxNode();
  /// node6.Text = "Dynamic Effects";
  /// node6.Grouped = false;
  /// 
  /// list1.Items.Add(node1);
  /// list1.Items.Add(node2);
  /// list1.Items.Add(node3);
  /// node3.Items.Add(node4);
  /// node3.Items.Add(node5);
  /// node3.Items.Add(node6);
  /// 
  /// this.Controls.Add(list1);
  /// list1.Dock = DockStyle.Fill;
  /// list1.ExpandAll();
  /// 
  /// // Reference: Xceed.SmartUI(.dll)
  /// // Namespace: Xceed.SmartUI.Controls.OptionList
  /// // Members: SmartOptionList, NormalNode, CheckBoxNode
  /// </code>
  /// </example>

  [Description( "Represents a SmartItem designed to be used as a checkbox node for " +
              "the SmartOptionList SmartControl."
  )]
  public class CheckBoxNode : ButtonBaseNode
  {
    // Constant values
    private static readonly object CheckedPropertyKey = new object();
    /// <summary>
    /// Each key is a distinct object in the inherited property store, so these values never collide
    /// with RadioButtonNode's. A key that was never set reads back as the default passed to
    /// GetPropertyValue.
    /// </summary>
    private static readonly object GroupedPropertyKey = new object();

    // Events
    private EventHandler m_checkedChanged;
    private EventHandler m_groupedChanged;

    /// <summary>
    /// Initializes a new instance of the CheckBoxNode class.
    /// </summary>
    public CheckBoxNode() : base() {}

    /// <summary>
    /// Initializes a new instance of the CheckBoxNode class.
    /// </summary>
    /// <param name="text">The label to be displayed for the SmartItem.</param>
    public CheckBoxNode( string text ) : base( text ) {}

    /// <summary>
    /// Initializes a new instance of the CheckBoxNode class.
    /// </summary>
    /// <param name="imageIndex">The index to be used for the image of the SmartItem.</param>
    public CheckBoxNode( int imageIndex ) : base( imageIndex ) {}

    /// <summary>
    /// Initializes a new instance of the CheckBoxNode class.
    /// </summary>
    /// <param name="text">The label to be displayed for the SmartItem.</param>
    /// <param name="imageIndex">The index to be used for the image of the SmartItem.</param>
    public CheckBoxNode( string text, int imageIndex ) : base( text, imageIndex ) {}

    #region Properties

    #region Checked Property

    [Description( "Raised when the value of the Checked property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler CheckedChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_checkedChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_checkedChanged -= value;
      }
    }

    ///<summary>
    ///    Raises the CheckedChanged event.
    ///</summary>
    ///
    ///<param name="e">
    ///    An EventArgs that contains the event data. 
    ///</param>
    protected virtual void OnCheckedChanged( EventArgs e )
    {
      if( m_checkedChanged != null )
        m_checkedChanged( this, e );
    }

    [
    Localizable( false ),
    MergableProperty( true ),
    DefaultValue( false ),
    Description( "Indicates whether the SmartItem is in a checked state." ),
    Category( "Appearance" ),
    Browsable( true )
    ]
    public bool Checked
    {
      get
      {
        return ( bool )GetPropertyValue(
          CheckedPropertyKey,
          false
        );
      }
      set
      {
        if( Checked != value )
        {
          // The new value is stored before the siblings are cleared and before the event fires, so
          // Checked already reads the new value inside sibling handlers and CheckedChanged
          // handlers.
          SetPropertyValue(
            CheckedPropertyKey,
            value
          );

          if( Grouped )
          {
            if( value == true )
            {
              // Only becoming checked touches the group. Unchecking a grouped node from code can
              // leave the group with nothing checked. The siblings raise their own CheckedChanged
              // before this node does.
              UncheckGroup( this );
            }
          }

          OnCheckedChanged( EventArgs.Empty );
          Invalidate();
        }
      }
    }

    #endregion //Checked Property

    #region Grouped Property

    [Description( "Raised when the value of the Grouped property is changed." )]
    [Category( "Property Changed" )]
    [Browsable( true )]
    public event EventHandler GroupedChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        m_groupedChanged += value;
      }
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        m_groupedChanged -= value;
      }
    }

    ///<summary>
    ///    Raises the GroupedChanged event.
    ///</summary>
    ///
    ///<param name="e">
    ///    An EventArgs that contains the event data. 
    ///</param>
    protected virtual void OnGroupedChanged( EventArgs e )
    {
      if( m_groupedChanged != null )
        m_groupedChanged( this, e );
    }

    [
    Category( "Behavior" ),
    MergableProperty( true ),
    DefaultValue( false ),
    Browsable( true ),
    Localizable( false ),
    Description( "Indicates if the node is part of a group." )
    ]
    public bool Grouped
    {
      get
      {
        return ( bool )GetPropertyValue(
          GroupedPropertyKey,
          false
        );
      }
      set
      {
        // Changing Grouped leaves Checked alone on this node and its siblings. Exclusivity is
        // enforced only when a grouped node next becomes checked.
        if( value != Grouped )
        {
          this.SetPropertyValue(
            GroupedPropertyKey,
            value
          );

          OnGroupedChanged( EventArgs.Empty );
        }
      }
    }

    #endregion

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        return Checked ? "Uncheck" : "Check";
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return( new CheckBoxNodeAccessibleObject( this ) );

    }
    #endregion //Properties

    #region Methods
    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // The Classic style draws its own 13-pixel box, centred vertically using integer division.
      // For Bounds.Height 20 the outline sits at (2, 5) and is 11 by 11, and the mark is drawn at
      // (4, 7).
      if( e.SmartPaint.UIStyle == Xceed.SmartUI.UIStyle.UIStyle.Classic )
      {
        const int imagesize = 13;

        // Draw the Box
        e.SmartPaint.DrawRectangle(
          SystemColors.ControlText,
          new Rectangle(
            2,
            2 + ( e.Bounds.Height - imagesize ) / 2,
            imagesize - 2,
            imagesize - 2
          )
        );

        // Should we draw the Check Mark?
        if( this.Checked )
        {
          // Load the checkmark
          using( Bitmap image = new Bitmap(
            typeof( SmartItem ),
            "CheckMark.ico"
          ) )
          using( Bitmap bmpMask = e.SmartPaint.CreateBitmapMask(
                   SystemColors.ControlText,
                   image ) )
          {
            // The mark resource is recoloured to ControlText through a mask. Both bitmaps are
            // created and disposed on every paint.
            e.SmartPaint.DrawBitmap(
              bmpMask,
              1 + ( imagesize - 7 ) / 2,
              ( e.Bounds.Height / 2 ) - 3 );
          };
        };
      }
      else
      {
        // Every other style delegates to DrawCheckBox inside the CheckBoxWidth column.
        e.SmartPaint.DrawCheckBox(
          new Rectangle(
          1,
          0,
          CheckBoxWidth - 1,
          e.Bounds.Height
        ),
        Checked ? CheckState.Checked : CheckState.Unchecked );
      }

      // Base drawing runs after the box has been drawn.
      base.PaintForeground( e );
    }
    #region OnClick
    protected override void OnClick( SmartItemClickEventArgs e )
    {
      // When the node is not hosted or the designer is active, a click changes nothing, but
      // base.OnClick still runs.
      if( ParentSmartControl != null && !SmartDesignMode )
      {
        // Grouped boxes behave like radio buttons. A click can only check them, so they are
        // unchecked only from code or by checking a neighbour in the group.
        if( Grouped )
        {
          // Cannot uncheck checkbox if part of a group,
          // always check it
          Checked = true;
        }
        else
        {
          Checked = !Checked;
        }
      }

      base.OnClick( e );
    }
    #endregion OnClick
    #region UncheckGroup
    /// <summary>
    /// A group is the unbroken run of grouped CheckBoxNode siblings around the checked node in its
    /// collection; any other item type or a non-grouped box ends the run. Example: in [A, B, N, C]
    /// with A, B and C grouped and N a NormalNode, checking B unchecks A but leaves C.
    /// </summary>
    private void UncheckGroup( SmartItem itemChecked )
    {
      SmartItemCollection itemColl = this.ContainingCollection;
      // A node that is in no collection has no siblings, so only its own value changes.
      if( itemColl == null )
        return;

      CheckBoxNode item = null;

      // Iterate upwards
      for( int i = itemChecked.Index - 1; i >= 0; i-- )
      {
        item = itemColl[i] as CheckBoxNode;
        if( item == null || !item.Grouped )
          break;

        // Setting false never calls UncheckGroup again, and siblings that are already unchecked
        // return early, so unchecking does not cascade.
        item.Checked = false;
      }

      // Iterate downwards
      for( int i = itemChecked.Index + 1; i < itemColl.Count; i++ )
      {
        item = itemColl[i] as CheckBoxNode;
        if( item == null )
          break;

        if( !item.Grouped )
          return;

        item.Checked = false;
      }
    }
    #endregion UncheckGroup

    #endregion //Methods

  }
}
