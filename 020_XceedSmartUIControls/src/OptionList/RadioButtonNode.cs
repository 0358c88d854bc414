using System.Windows.Forms;
using System;
using System.Drawing;
using System.ComponentModel;

namespace Xceed.SmartUI.Controls.OptionList
{
	/// <summary>
	/// Represents a SmartItem designed to be used as a radio button node for the SmartOptionList SmartControl.
	/// </summary>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.ButtonBaseNode"/>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.CheckBoxNode"/>
  /// <seealso cref="Xceed.SmartUI.Controls.OptionList.SmartOptionList"/>
  /// <example>
  /// This example demonstrates how radio button nodes function in a smart option list:
  /// <code>[C#]
  /// SmartOptionList list1 = new SmartOptionList();
  /// 
  /// NormalNode node1 = new NormalNode();
  /// node1.Text = "Regular";
  /// 
  /// RadioButtonNode node2 = new RadioButtonNode();
  /// node2.Text = "Regular";
  /// node2.Checked = true;
  /// 
  /// RadioButtonNode node3 = new RadioButtonNode();
  /// node3.Text = "Italic";
  /// node3.Checked = false;
  /// 
  /// RadioButtonNode node4 = new RadioButtonNode();
  /// node4.Text = "Bold";
  /// node4.Checked = false;
  /// 
  /// RadioButtonNode node5 = new RadioButtonNode();
  /// node5.Text = "Width";
  /// node5.Grouped = false;
  /// 
  /// RadioButtonNode node6 = new RadioButtonNode();
  /// node6.Text = "Height";
  /// node6.Grouped = false;
  /// 
  /// list1.Items.Add(node1);
  /// node1.Items.Add(node2);
  /// node1.Items.Add(node3);
  /// node1.Items.Add(node4);
  /// list1.Items.Add(node5);
  /// list1.Items.Add(node6);
  /// 
  /// this.Controls.Add(list1);
  /// list1.Dock = DockStyle.Fill;
  /// list1.ExpandAll();
  /// 
  /// // Reference: Xceed.SmartUI(.dll)
  /// // Namespace: Xceed.SmartUI.Controls.OptionList
  /// // Members: SmartOptionList, NormalNode, RadioButtonNode
  /// </code>
  /// </example>

  [Description(
    "Represents a SmartItem designed to be used as a radio button node for " +
    "the SmartOptionList SmartControl."
  )]
	public class RadioButtonNode : ButtonBaseNode
	{
    // Constant values
    private static readonly object CheckedPropertyKey = new object();
    private static readonly object GroupedPropertyKey = new object();

    // Events
    private EventHandler m_checkedChanged;
    private EventHandler m_groupedChanged;

    /// <summary>
    /// Initializes a new instance of the RadioButtonNode class.
    /// </summary>
    public RadioButtonNode() : base() {}

    /// <summary>
    /// Initializes a new instance of the RadioButtonNode class.
    /// </summary>
    /// <param name="text">The label to be displayed for the node.</param>
    public RadioButtonNode( string text ) : base( text ) {}

    /// <summary>
    /// Initializes a new instance of the RadioButtonNode class.
    /// </summary>
    /// <param name="imageIndex">The index to be used for the image of the node.</param>
    public RadioButtonNode( int imageIndex ) : base( imageIndex ) {}
    
    /// <summary>
    /// Initializes a new instance of the RadioButtonNode class.
    /// </summary>
    /// <param name="text">The label to be displayed for the node.</param>
    /// <param name="imageIndex">The index to be used for the image of the node.</param>
    public RadioButtonNode( string text, int imageIndex ) : base( text, imageIndex ) {}
    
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
          // The value is stored before the siblings are cleared and before the event fires, so
          // handlers already see the new Checked.
          SetPropertyValue(
            CheckedPropertyKey,
            value
          );

          if( Grouped )
          {
            if( value == true )
            {
              // Only becoming checked touches the group. The siblings raise their own
              // CheckedChanged before this node does.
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
    DefaultValue( true ),
    Browsable( true ),
    Localizable( false ),
    Description( "Indicates if the node is part of a group." )
    ]
    public bool Grouped
    {
      get
      {
        // Unlike CheckBoxNode, Grouped reads true when it was never set. New radio nodes are
        // therefore exclusive with adjacent radio siblings without any setup.
        return ( bool )GetPropertyValue(
          GroupedPropertyKey,
          true
        );
      }
      set
      {
        if( value != Grouped )
        {
          // Changing Grouped leaves Checked alone on this node and its siblings. Exclusivity is
          // enforced only on the next check.
          this.SetPropertyValue(
            GroupedPropertyKey,
            value
          );

          OnGroupedChanged( EventArgs.Empty );
        }
      }
    }

    #endregion

    #endregion //Properties

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        // The description is fixed regardless of Checked.
        return( "Check" );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return( new RadioButtonNodeAccessibleObject( this ) );

    }


    #region Methods
    #region PaintForeground
    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // The node is drawn the same way in every UIStyle, inside the CheckBoxWidth column.
      e.SmartPaint.DrawRadioButton(
        new Rectangle(
        1,
        0,
        CheckBoxWidth - 1,
        e.Bounds.Height
      ),
      this.Checked );

      base.PaintForeground( e );
    }

    #endregion PaintForeground

    protected override void OnClick( SmartItemClickEventArgs e )
    {
      if( ParentSmartControl != null && !SmartDesignMode )
      {
        // A grouped node can only be checked by a click, never unchecked.
        if( Grouped )
        {
          // Cannot uncheck the node if part of a group,
          // always check it
          Checked = true;
        }
        else
        {
          // A non-grouped radio node toggles on each click, like a check box.
          Checked = !Checked;
        }
      }

      base.OnClick( e );
    }

    #region UncheckGroup
    /// <summary>
    /// A group is the unbroken run of grouped RadioButtonNode siblings around the checked node in
    /// its collection; any other item type or a non-grouped node ends the run. Example: in [R1, R2,
    /// R3, N, R4] with default Grouped, checking R2 unchecks R1 and R3, while R4 lies past N and
    /// stays as it is.
    /// </summary>
    private void UncheckGroup( SmartItem itemChecked )
    {
      SmartItemCollection itemColl = this.ContainingCollection;
      // A node that is in no collection has no siblings, so only its own value changes.
      if( itemColl == null )
        return;

      RadioButtonNode item = null;

      // Iterate upwards
      for( int i = itemChecked.Index - 1; i >= 0; i-- )
      {
        item = itemColl[i] as RadioButtonNode;
        if( item == null || !item.Grouped )
          break;

        // Setting false never calls UncheckGroup again, and nodes that are already unchecked
        // return early, so unchecking does not cascade.
        item.Checked = false;
      }

      // Iterate downwards
      for( int i = itemChecked.Index + 1; i < itemColl.Count; i++ )
      {
        item = itemColl[i] as RadioButtonNode;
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
