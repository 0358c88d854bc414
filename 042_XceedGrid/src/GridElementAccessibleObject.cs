/*
 * Base class for accessibility objects of grid elements, each wrapping one GridElement. Every
 * public AccessibleObject member is a sealed override that marshals to the owning GridControl's
 * thread and then calls a protected Core method. Subclasses supply role, parent, description, name
 * and default action through abstract Core methods. They may also override the virtual Core
 * methods, whose defaults fall back to AccessibleObject's own behaviour. Navigation resolves first
 * and last child itself and hands the other directions to the parent when the parent implements
 * IAccessibleChildNavigationSupport.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Xceed.Grid
{
  internal abstract class GridElementAccessibleObject : AccessibleObject
  {
    /// <summary>
    /// One private delegate per Core signature, since Control.Invoke needs a Delegate and returns
    /// results boxed as object.
    /// </summary>
    private delegate AccessibleObject AccessibleNavigationDelegateAccessibleObject( AccessibleNavigation param );
    private delegate void AccessibleSelectionDelegateVoid( AccessibleSelection param );
    private delegate AccessibleObject DelegateAccessibleObject();
    private delegate AccessibleRole DelegateAccessibleRole();
    private delegate AccessibleStates DelegateAccessibleStates();
    private delegate int DelegateInt();
    private delegate Rectangle DelegateRectangle();
    private delegate string DelegateString();
    private delegate void DelegateVoid();
    private delegate AccessibleObject IntDelegateAccessibleObject( int param );    
    private delegate void StringDelegateVoid( string param );
    private delegate void StringIntRefDelegateVoid( StringIntRef param );

    /// <summary>
    /// Mutable holder for GetHelpTopic's out file name and return value. Invoke cannot hand an out
    /// argument back, so GetHelpTopicCore fills this instance on the UI thread and the caller reads
    /// both fields afterwards.
    /// </summary>
    protected class StringIntRef
    {
      public string StringValue = string.Empty;
      public int IntValue = 0;

      public StringIntRef()
      {
      }
    }

    #region DECLARATIONS

    /// <summary>
    /// Assigned only by the constructor, which rejects null, so the members dereference it without
    /// a check.
    /// </summary>
    private GridElement m_owner = null;

    #endregion

    #region CONSTRUCTOR

    public GridElementAccessibleObject( GridElement owner )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );

      m_owner = owner;
    }

    #endregion

    #region PUBLIC PROPERTIES

    public GridElement Owner
    {
      get
      {
        return m_owner;
      }
    }

    /// <summary>
    /// Sealed so subclasses change the role only through GetRoleCore and keep the thread check; the
    /// other sealed members follow the same pattern with their own Core method.
    /// </summary>
    public sealed override AccessibleRole Role
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        // When the element has no GridControl there is no thread to marshal to, and the Core
        // method runs on the caller's thread.
        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (AccessibleRole)grid.Invoke( new DelegateAccessibleRole( this.GetRoleCore ), null );
        }

        return this.GetRoleCore();
      }
    }

    protected abstract AccessibleRole GetRoleCore();

    public sealed override AccessibleObject Parent
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (AccessibleObject)grid.Invoke( new DelegateAccessibleObject( this.GetParentCore ), null );
        }

        return this.GetParentCore();
      }
    }

    protected abstract AccessibleObject GetParentCore();

    public sealed override AccessibleStates State
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (AccessibleStates)grid.Invoke( new DelegateAccessibleStates( this.GetStateCore ), null );
        }

        return this.GetStateCore();
      }
    }

    /// <summary>
    /// Adds ReadOnly when the element itself is read-only; subclass overrides call this first and
    /// add their own flags.
    /// </summary>
    protected virtual AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.State;

      if( m_owner.ReadOnly )
      {
        states |= AccessibleStates.ReadOnly;
      }

      return states;
    }

    public sealed override string Description
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetDescriptionCore ), null );
        }

        return this.GetDescriptionCore();
      }
    }

    protected abstract string GetDescriptionCore();

    public sealed override string Help
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetHelpCore ), null );
        }

        return GetHelpCore();
      }
    }

    protected virtual string GetHelpCore()
    {
      return base.Help;
    }

    public sealed override string Name
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetNameCore ), null );
        }

        return this.GetNameCore();
      }
      // The setter marshals too, passing the new name in Invoke's argument array.
      set
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          grid.Invoke( new StringDelegateVoid( this.SetNameCore ), new object[] { value } );
          return;
        }

        this.SetNameCore( value );
      }
    }

    protected abstract string GetNameCore();
    protected abstract void SetNameCore( string name );

    public sealed override string DefaultAction
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetDefaultActionCore ), null );
        }

        return this.GetDefaultActionCore();
      }
    }

    protected abstract string GetDefaultActionCore();

    public sealed override string Value
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetValueCore ), null );
        }

        return this.GetValueCore();
      }
      set
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          grid.Invoke( new StringDelegateVoid( this.SetValueCore ), new object[] { value } );
          return;
        }

        this.SetValueCore( value );
      }
    }

    protected virtual string GetValueCore()
    {
      return base.Value;
    }

    protected virtual void SetValueCore( string param )
    {
      base.Value = param;
    }

    /// <summary>
    /// Unlike the other members this one is not sealed, so a subclass may replace Bounds itself as
    /// well as GetBoundsCore.
    /// </summary>
    public override Rectangle Bounds
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (System.Drawing.Rectangle)grid.Invoke( new DelegateRectangle( this.GetBoundsCore ), null );
        }

        return this.GetBoundsCore();
      }
    }

    protected virtual Rectangle GetBoundsCore()
    {
      return base.Bounds;
    }

    public sealed override string KeyboardShortcut
    {
      get
      {
        GridControl grid = m_owner.GridControl;

        if( ( grid != null ) && grid.InvokeRequired )
        {
          return (string)grid.Invoke( new DelegateString( this.GetKeyboardShortcutCore ), null );
        }

        return this.GetKeyboardShortcutCore();
      }
    }

    protected virtual string GetKeyboardShortcutCore()
    {
      return base.KeyboardShortcut;
    }

    #endregion

    #region PUBLIC METHODS

    public sealed override AccessibleObject Navigate( AccessibleNavigation navdir )
    {
      GridControl grid = m_owner.GridControl;

      if( ( grid != null ) && grid.InvokeRequired )
      {
        // Invoke calls Navigate again on the UI thread, where InvokeRequired is false, so the
        // second call runs the body instead of marshaling once more.
        return (AccessibleObject)grid.Invoke( new AccessibleNavigationDelegateAccessibleObject( this.Navigate ), new object[] { navdir } );
      }

      switch( navdir )
      {
        case AccessibleNavigation.FirstChild:
          return this.GetChild( 0 );
        case AccessibleNavigation.LastChild:

          // With no children this asks for GetChild(-1), which the Core overrides in these classes
          // answer with null.
          return this.GetChild( this.GetChildCount() - 1 );
      }

      // All remaining directions go to the parent; a parent without
      // IAccessibleChildNavigationSupport gives null, and the ChildNavigate implementations shown
      // return null for Left and Right.
      IAccessibleChildNavigationSupport parentAccessibility = this.Parent as IAccessibleChildNavigationSupport;

      if( parentAccessibility == null )
        return null;

      return parentAccessibility.ChildNavigate( this, navdir );
    }

    public sealed override int GetHelpTopic( out string fileName )
    {
      GridControl grid = m_owner.GridControl;
      StringIntRef fileNameTopicIDRef = new StringIntRef();

      if( ( grid != null ) && grid.InvokeRequired )
      {
        // Invoke blocks until GetHelpTopicCore has filled the holder, so both fields are ready
        // when read here.
        grid.Invoke( new StringIntRefDelegateVoid( this.GetHelpTopicCore ), new object[] { fileNameTopicIDRef } );
        fileName = fileNameTopicIDRef.StringValue;
        return fileNameTopicIDRef.IntValue;
      }

      this.GetHelpTopicCore( fileNameTopicIDRef );

      fileName = fileNameTopicIDRef.StringValue;
      return fileNameTopicIDRef.IntValue;
    }

    /// <summary>
    /// Copies the base AccessibleObject help topic into the holder; subclass overrides call this
    /// first and then adjust the values.
    /// </summary>
    protected virtual void GetHelpTopicCore( StringIntRef fileNameTopicIDRef )
    {
      string fileName;

      int topicID = base.GetHelpTopic( out fileName );

      fileNameTopicIDRef.StringValue = fileName;
      fileNameTopicIDRef.IntValue = topicID;
    }

    public sealed override void Select( AccessibleSelection flags )
    {
      GridControl grid = m_owner.GridControl;

      if( ( grid != null ) && grid.InvokeRequired )
      {
        grid.Invoke( new AccessibleSelectionDelegateVoid( this.SelectCore ), new object[] { flags } );
        return;
      }

      this.SelectCore( flags );
    }

    /// <summary>
    /// Only TakeFocus is acted on here, and only when the element is a Cell; the selection flags
    /// have no effect at this level.
    /// </summary>
    protected virtual void SelectCore( AccessibleSelection flags )
    {
      if( ( ( (int)flags & (int)AccessibleSelection.TakeFocus ) != 0 ) )
      {
        Cell cell = Owner as Cell;

        if( cell == null )
          return;

        Row parentRow = cell.ParentRow;
        GridControl grid = cell.GridControl;

        // The cell becomes current only if the grid exists and both the cell and its parent row
        // may be current; otherwise the call does nothing.
        if( ( grid != null ) && ( parentRow != null ) && cell.CanBeCurrent && parentRow.CanBeCurrent )
        {
          grid.CurrentCell = cell;
        }
      }
    }

    public sealed override int GetChildCount()
    {
      GridControl grid = m_owner.GridControl;

      if( ( grid != null ) && grid.InvokeRequired )
      {
        return (int)grid.Invoke( new DelegateInt( this.GetChildCountCore ), null );
      }

      return this.GetChildCountCore();
    }

    /// <summary>
    /// Defers to AccessibleObject; subclasses with children override both this and GetChildCore so
    /// counts and indices agree.
    /// </summary>
    protected virtual int GetChildCountCore()
    {
      return base.GetChildCount();
    }

    public sealed override AccessibleObject GetChild( int index )
    {
      GridControl grid = m_owner.GridControl;

      if( ( grid != null ) && grid.InvokeRequired )
      {
        return (AccessibleObject)grid.Invoke( new IntDelegateAccessibleObject( this.GetChildCore ), new object[] { index } );
      }

      return this.GetChildCore( index );
    }

    protected virtual AccessibleObject GetChildCore( int index )
    {
      return base.GetChild( index );
    }

    public sealed override void DoDefaultAction()
    {
      GridControl grid = m_owner.GridControl;

      if( ( grid != null ) && grid.InvokeRequired )
      {
        grid.Invoke( new DelegateVoid( this.DoDefaultActionCore ), null );
        return;
      }

      this.DoDefaultActionCore();
    }

    protected virtual void DoDefaultActionCore()
    {
      base.DoDefaultAction();
    }

    #endregion
  }
}
