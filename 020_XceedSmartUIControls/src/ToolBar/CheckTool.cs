/*
 * Implements a toolbar tool that toggles a checked state on click and can act as one member of a
 * mutually exclusive group. Checked and Grouped are kept in the item's property bag under static
 * keys, and both default to false. A group is a contiguous run of Grouped CheckTools in the same
 * containing collection. Checking a grouped tool clears every other member of that run before
 * CheckedChanged is raised and the item is repainted. The accessibility object it creates reports
 * the checked state as Pressed.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Xceed.SmartUI;
using Xceed.SmartUI.Util;
using Xceed.SmartUI.UIStyle;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace Xceed.SmartUI.Controls.ToolBar
{
  [Description("Represents a SmartItem designed to be used as a checkable tool for the SmartToolBar SmartControl.")]
  public class CheckTool:
    Tool
  {
    public CheckTool() :
      base()
    {
    }

    public CheckTool( string text ) :
      base( text )
    {
    }

    public CheckTool( int imageIndex ) :
      base( imageIndex )
    {
    }

    public CheckTool( string text, int imageIndex ) :
      base( text, imageIndex )
    {
    }

    #region Checked methods

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the Checked property is changed." )]
    public event EventHandler CheckedChanged;

    protected virtual void OnCheckedChanged( EventArgs e )
    {
      if( this.CheckedChanged != null )
        this.CheckedChanged( this, e );
    }

    static readonly object CheckedPropertyKey = new object();

    [Category( "Appearance" )]
    [Description( "Indicates whether the SmartItem is in a checked state." )]
    [DefaultValue( false )]
    [MergableProperty( true )]
    [Localizable( false )]
    [Browsable( true )]
    public bool Checked
    {
      get
      {
        // Reads false until a value has been stored under the key.
        return (bool)this.GetPropertyValue( CheckedPropertyKey, false );
      }
      set
      {
        if( this.Checked != value )
        {
          // The new value is stored before neighbours are cleared, so group members reading this
          // tool during that pass already see it checked.
          this.SetPropertyValue( CheckedPropertyKey, value );

          if( this.Grouped == true )
          {
            // Only checking clears the group, so unchecking a grouped tool never cascades and a
            // group may end up with nothing checked.
            if( value == true )
            {
              UncheckGroup( this );
            }
          }

          // Neighbours raise their own CheckedChanged first, so this tool's event fires after the
          // whole group is updated.
          this.OnCheckedChanged( EventArgs.Empty );
          this.Invalidate();
        }
      }
    }
    #endregion

    #region Grouped method

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the Grouped property is changed." )]
    public event EventHandler GroupedChanged;

    protected virtual void OnGroupedChanged( EventArgs e )
    {
      if( this.GroupedChanged != null )
        this.GroupedChanged( this, e );
    }

    static readonly object GroupedPropertyKey = new object();

    [Category( "Behavior" )]
    [Description( "Indicated if the tool is part of a group" )]
    [DefaultValue( false )]
    [MergableProperty( true )]
    [Localizable( false )]
    [Browsable( true )]
    public bool Grouped
    {
      get
      {
        return (bool)this.GetPropertyValue( GroupedPropertyKey, false );
      }
      set
      {
        if( value != this.Grouped )
        {
          // Changing Grouped leaves the Checked state of this tool and its neighbours as it is.
          this.SetPropertyValue( GroupedPropertyKey, value );
          this.OnGroupedChanged( EventArgs.Empty );
        }
      }
    }
    #endregion

    #region Accessibility

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new CheckToolAccessibleObject( this );
    }
    #endregion

    #region Clicking method

    protected override void OnClick( SmartItemClickEventArgs e )
    {
      // Clicks only change state at run time inside a parent control, but base.OnClick still runs
      // in every case.
      if( ( this.ParentSmartControl != null ) && ( this.SmartDesignMode == false ) )
      {
        // Group Handling
        if( this.Grouped == true )
        {
          // A grouped tool acts like a radio button, so clicking a checked one keeps it checked.
          this.Checked = true;
        }
        else
        {
          this.Checked = !this.Checked;
        }
      }

      base.OnClick( e );
    }
    #endregion

    #region Private Method

    /// <summary>
    /// Walks outward from this tool in both directions and unchecks neighbours until it meets an
    /// item that is not a grouped CheckTool. For example, in [A grouped, B grouped, C plain Tool, D
    /// grouped], checking B unchecks A, stops at C and leaves D alone.
    /// </summary>
    private void UncheckGroup( SmartItem itemChecked )
    {
      SmartItemCollection collection = this.ContainingCollection;

      // A tool outside any collection has no group to clear.
      if( collection == null )
      {
        return;
      }

      // loop backwards
      CheckTool checkTool = null;
      for( int i = itemChecked.Index - 1; i >= 0; i-- )
      {
        checkTool = collection[i] as CheckTool;

        if( ( checkTool == null ) || ( checkTool.Grouped == false ) )
        {
          break;
        }

        // Setting false never re-enters UncheckGroup, so no recursion happens.
        checkTool.Checked = false;
      }

      // loop forwards
      for( int i = itemChecked.Index + 1; i < collection.Count; i++ )
      {
        checkTool = collection[i] as CheckTool;

        if( checkTool == null )
        {
          break;
        }

        if( checkTool.Grouped == false )
        {
          // Returning here ends the method just as the break in the backward loop would.
          return;
        }

        checkTool.Checked = false;
      }
    }
    #endregion
  }
}
