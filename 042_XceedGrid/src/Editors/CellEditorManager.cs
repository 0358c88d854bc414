/*
 * Connects a grid cell to the Windows Forms control that edits it, in one of two modes: wrapping
 * an ICellEditor, to which most work is forwarded, or driving a template control through one named
 * property that is read and written by reflection. Each operation the grid calls (value,
 * appearance, activation, key and character queries, fitted size, bounds, validation) first runs a
 * virtual Core method, then raises an event whose arguments start from the Core result, and
 * returns whatever the handlers leave there. Handlers are stored in a lazily created table keyed
 * by private static objects, and the site is kept the same way in a lazily created property table.
 * SetControlValue should run before GetControlValue for the same edit, because the null flag it
 * records decides how an empty string is read back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.UI;
using Xceed.Utils;
using Xceed.Utils.Collections;

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Implements IComponent so it can be sited in a designer container, but is kept out of the
  /// toolbox and off the design surface.
  /// </summary>
  [DesignTimeVisible( false )]
  [ToolboxItem( false )]
  public class CellEditorManager : IComponent, IDisposable
  {
    /// <summary>
    /// The template control is checked by the chained constructor first. An empty propertyName is
    /// accepted and leaves no property, so in that mode SetControlValueCore writes nothing and
    /// GetControlValueCore always returns the cell's NullValue. A non-empty name must match a
    /// public property on the control's runtime type, otherwise ArgumentException is thrown.
    /// </summary>
    public CellEditorManager( Control templateControl, string propertyName,
      bool inPlace, bool handleActivationClick )
      : this( templateControl, inPlace, handleActivationClick )
    {
      if( propertyName == null )
        throw new ArgumentNullException( "propertyName" );

      if( propertyName.Length > 0 )
      {
        m_property = templateControl.GetType().GetProperty( propertyName );
        if( m_property == null )
          throw new ArgumentException( "A property of the specified name does not exist on the control.", "propertyName" );
      }
    }

    /// <summary>
    /// A control that is not yet parented has no BindingContext of its own, so one is created here
    /// to give bindings on the template control a context before it is placed in the grid.
    /// </summary>
    protected CellEditorManager( Control templateControl, bool inPlace, bool handleActivationClick )
    {
      if( templateControl == null )
        throw new ArgumentNullException( "templateControl" );

      if( templateControl.BindingContext == null )
        templateControl.BindingContext = new BindingContext();

      m_templateControl = templateControl;
      m_inPlace = inPlace;
      m_handleActivationClick = handleActivationClick;
    }

    /// <summary>
    /// Editor mode: the BindingContext goes on the editor itself when it is a control, and on its
    /// Control otherwise. The template control stays null, so TemplateControl returns null and
    /// Dispose has no control to dispose.
    /// </summary>
    internal CellEditorManager( ICellEditor cellEditor )
    {
      if( cellEditor == null )
        throw new ArgumentNullException( "cellEditor" );

      Control control = cellEditor as Control;
      if( control != null && control.BindingContext == null )
        control.BindingContext = new BindingContext();
      if( control == null && cellEditor.Control != null && cellEditor.Control.BindingContext == null )
        cellEditor.Control.BindingContext = new BindingContext();

      m_cellEditor = cellEditor;
    }

    /// <summary>
    /// Leaves every field at its default, so the Core methods take their fallback branches: values
    /// come back as the cell's NullValue, and fitted sizes as -1.
    /// </summary>
    private CellEditorManager()
    {
    }

    /// <summary>
    /// Dispose(false) does nothing, because all the cleanup is inside the disposing branch.
    /// </summary>
    ~CellEditorManager()
    {
      Dispose( false );
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Runs under a lock on this instance. The container removal comes first, as the existing note
    /// explains; then the template control is disposed and cleared, so a second call skips it.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
      if( disposing )
      {
        lock( this )
        {
          // Always remove the object from the container (if any!) first
          // since handlers of the Disposed event, of the RemovedFrom event
          // and of the RemovingFrom event may access properties of this instance,
          // thus preventing them from fully reseting its state to its initial values.
          IContainer container = Container;
          if( container != null )
          {
            container.Remove( this );
          }

          if( m_templateControl != null )
          {
            // Dispose must run on the thread that owns the control's handle, so from any other
            // thread it is queued with BeginInvoke and may complete after this method returns.
            if( m_templateControl.InvokeRequired == true )
            {
              m_templateControl.BeginInvoke( new voidDelegate( m_templateControl.Dispose ) );
            }
            else
            {
              m_templateControl.Dispose();
            }

            m_templateControl = null;
          }

          // Raised while the lock is still held and after the template control has been disposed
          // or queued for disposal.
          RaiseEvent( DisposedEventKey, EventArgs.Empty );
        }
      }
    }

    #region Site Property

    /// <summary>
    /// Kept in the property table instead of a field; assigning null removes the entry, and
    /// RemovePropertyValue drops the whole table once it is empty.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public virtual ISite Site
    {
      get
      {
        return GetPropertyValue( SitePropertyKey ) as ISite;
      }
      set
      {
        if( value == null )
        {
          RemovePropertyValue( SitePropertyKey );
        }
        else
        {
          this.Properties[ SitePropertyKey ] = value;
        }
      }
    }

    #endregion Site Property

    #region Container Property

    /// <summary>
    /// Null whenever the manager is not sited.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IContainer Container
    {
      get
      {
        ISite site = this.Site;
        if( site != null )
          return site.Container;

        return null;
      }
    }

    #endregion Container Property

    #region Disposed Event

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Advanced )]
    public event EventHandler Disposed
    {
      add
      {
        Events.AddHandler( DisposedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( DisposedEventKey, value );
      }
    }

    #endregion Disposed Event

    #region DesignMode Protected Property

    /// <summary>
    /// True only when a site exists and that site reports design mode.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected bool DesignMode
    {
      get
      {
        ISite site = this.Site;

        return ( ( site != null )
          && ( site.DesignMode == true ) );
      }
    }

    #endregion DesignMode Protected Property

    #region GetService Protected Method

    /// <summary>
    /// Without a site, every service request returns null.
    /// </summary>
    protected virtual object GetService( Type service )
    {
      ISite site = this.Site;

      if( site != null )
        return site.GetService( service );
      else
        return null;
    }
    #endregion GetService Protected Method

    /// <summary>
    /// Null in editor mode and after Dispose.
    /// </summary>
    public Control TemplateControl
    {
      get
      {
        return m_templateControl;
      }
    }

    /// <summary>
    /// In editor mode the editor's own InPlace answer wins, and the constructor flag is ignored.
    /// </summary>
    [Browsable( false )]
    public bool InPlace
    {
      get
      {
        if( m_cellEditor != null )
          return m_cellEditor.InPlace;
        else
          return this.m_inPlace;
      }
    }

    /// <summary>
    /// Returns SingleInstance unless a derived class overrides it.
    /// </summary>
    protected internal virtual CreateControlMode CreateControlMode
    {
      get
      {
        return CreateControlMode.SingleInstance;
      }
    }

    /// <summary>
    /// The base version ignores the control, cell and mouse position; the answer is either the
    /// editor's setting or the constructor flag.
    /// </summary>
    protected internal virtual bool HandleActivationClick( Control control, Cell cell, Point mousePosition )
    {
      if( this.m_cellEditor != null )
        return this.m_cellEditor.HandleActivationClick;
      else
        return this.m_handleActivationClick;
    }

    /// <summary>
    /// Hands back the editor's existing control or the template control itself; no new control is
    /// built here.
    /// </summary>
    protected internal virtual Control CreateControl()
    {
      if( m_cellEditor != null )
        return m_cellEditor.Control;
      else
        return m_templateControl;
    }

    /// <summary>
    /// The Core step runs first, so SettingControlValue handlers see a control that already holds
    /// the cell's value and can overwrite it. When a handler is attached, control must not be null,
    /// because CellEditorEventArgs rejects a null control.
    /// </summary>
    protected internal void SetControlValue( Control control, Cell cell )
    {
      this.SetControlValueCore( control, cell );

      Delegate handler = GetEventHandler( SettingControlValueEventKey );
      if( handler != null )
      {
        RaiseEvent( handler, new CellEditorEventArgs( control, cell ) );
      }
    }

    /// <summary>
    /// In template mode with no property, nothing is written.
    /// </summary>
    protected virtual void SetControlValueCore( Control control, Cell cell )
    {
      if( m_cellEditor != null )
      {
        m_cellEditor.SetControlValue( cell.Value, cell.FormatProvider );
      }
      else if( m_property != null )
      {
        object cellValue = cell.Value;
        Type controlValueType = m_property.PropertyType;
        // Short-circuiting means Equals runs only on a real, non-DBNull value. Example: with
        // NullValue set to -1, a cell value of -1 counts as null. The flag is kept per manager,
        // not per cell, and GetControlValueCore reads it.
        m_valueWasNull = ( cellValue == null ) || ( cellValue == DBNull.Value ) || cellValue.Equals( cell.NullValue );

        // A string property receives an empty string rather than null, so text controls show a
        // blank instead of receiving null.
        if( m_valueWasNull && ( controlValueType == SystemTypes.StringType ) )
        {
          m_property.SetValue( control, String.Empty, new object[] { } );
          return;
        }

        if( m_valueWasNull )
        {
          m_property.SetValue( control, null, new object[] { } );
          return;
        }

        // A value whose runtime type already fits is assigned unchanged. Otherwise it is converted
        // first; for example, an int 42 aimed at a string property goes through
        // XceedConvert.ChangeType using the cell's format provider.
        if( controlValueType.IsAssignableFrom( cellValue.GetType() ) )
        {
          m_property.SetValue( control, cellValue, new object[] { } );
        }
        else
        {
          m_property.SetValue( control, XceedConvert.ChangeType( cellValue, controlValueType, cell.FormatProvider ), new object[] { } );
        }
      }
    }

    [Category( "Data" )]
    [Description( "Raised when the value of a cell is about to be assigned to the control used to edit its content." )]
    public event CellEditorEventHandler SettingControlValue
    {
      add
      {
        Events.AddHandler( SettingControlValueEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( SettingControlValueEventKey, value );
      }
    }

    /// <summary>
    /// Handlers receive the Core result in CellValue, and whatever they leave there becomes the
    /// return value.
    /// </summary>
    protected internal object GetControlValue( Control control, Cell cell, Type returnDataType )
    {
      object dataValue = this.GetControlValueCore( control, cell, returnDataType );

      Delegate handler = GetEventHandler( GettingControlValueEventKey );
      if( handler != null )
      {
        GettingEditorControlValueEventArgs e = new GettingEditorControlValueEventArgs( control, cell, returnDataType, dataValue );
        RaiseEvent( handler, e );
        dataValue = e.CellValue;
      }

      return dataValue;
    }

    /// <summary>
    /// Null results collapse to the cell's NullValue, and that value is returned without conversion
    /// to returnDataType.
    /// </summary>
    protected virtual object GetControlValueCore( Control control, Cell cell, Type returnDataType )
    {
      object retVal;
      object nullValue = cell.NullValue;

      if( m_cellEditor != null )
      {
        retVal = m_cellEditor.GetControlValue();
      }
      else if( m_property != null )
      {
        // Undoes SetControlValueCore's null-to-empty mapping. Example: a DBNull cell loads "" into
        // a Text property; if it is still "" when read back, the cell's NullValue is returned
        // instead of an empty string. A cell that was "" to begin with reads back as "".
        if( ( m_valueWasNull ) && ( m_property.PropertyType == SystemTypes.StringType ) )
        {
          object propertyValue = m_property.GetValue( control, new object[] { } );

          if( propertyValue as string == string.Empty )
          {
            return nullValue;
          }

          retVal = propertyValue;
        }
        else
        {
          retVal = m_property.GetValue( control, new object[] { } );
        }
      }
      else
      {
        return nullValue;
      }

      if( retVal == null )
        return nullValue;

      // A value whose type already fits returnDataType is returned as is; anything else goes
      // through XceedConvert.ChangeType with the cell's format provider.
      if( returnDataType.IsAssignableFrom( retVal.GetType() ) )
      {
        return retVal;
      }

      return XceedConvert.ChangeType( retVal, returnDataType, cell.FormatProvider );
    }

    [Category( "Data" )]
    [Description( "Raised when retrieving the value assigned to the editor." )]
    public event GettingEditorControlValueEventHandler GettingControlValue
    {
      add
      {
        Events.AddHandler( GettingControlValueEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( GettingControlValueEventKey, value );
      }
    }

    /// <summary>
    /// As with SetControlValue, handlers run after the Core step and can override the colors and
    /// font it applied.
    /// </summary>
    protected internal void SetControlAppearance( Control control, Cell cell )
    {
      this.SetControlAppearanceCore( control, cell );

      Delegate handler = GetEventHandler( SettingControlAppearanceEventKey );
      if( handler != null )
      {
        RaiseEvent( handler, new CellEditorEventArgs( control, cell ) );
      }
    }

    /// <summary>
    /// In editor mode this step is delegated to the editor's ActivateControl. In template mode the
    /// control takes its colors and font from the cell's merged display style.
    /// </summary>
    protected virtual void SetControlAppearanceCore( Control control, Cell cell )
    {
      if( m_cellEditor != null )
      {
        m_cellEditor.ActivateControl( cell );
      }
      else
      {
        StatelessVisualGridElementStyle mergedStyle = cell.GetMergedDisplayVisualStyle();

        Color backColor = mergedStyle.BackColor;
        // Assigning a translucent BackColor throws on controls that do not support transparent
        // backgrounds; the retry forces full opacity, so ARGB(128, 255, 0, 0) becomes ARGB(255,
        // 255, 0, 0).
        try
        {
          control.BackColor = backColor;
        }
        catch
        {
          control.BackColor = System.Drawing.Color.FromArgb( 255, backColor );
        }

        Color foreColor = mergedStyle.ForeColor;
        // Handled the same way as the back color: if the assignment throws, it is retried with
        // alpha set to 255.
        try
        {
          control.ForeColor = foreColor;
        }
        catch
        {
          control.ForeColor = System.Drawing.Color.FromArgb( 255, foreColor );
        }

        control.Font = mergedStyle.Font;
      }
    }

    [Category( "Appearance" )]
    [Description( "Raised to set the appearance of the control that will be used to edit the content of its corresponding cell." )]
    public event CellEditorEventHandler SettingControlAppearance
    {
      add
      {
        Events.AddHandler( SettingControlAppearanceEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( SettingControlAppearanceEventKey, value );
      }
    }

    /// <summary>
    /// ActivateControlCore is empty in this class, so by default activation does nothing beyond
    /// raising ActivatingControl.
    /// </summary>
    protected internal void ActivateControl( Control control, Cell cell )
    {
      this.ActivateControlCore( control, cell );

      Delegate handler = GetEventHandler( ActivatingControlEventKey );
      if( handler != null )
      {
        RaiseEvent( handler, new CellEditorEventArgs( control, cell ) );
      }
    }

    protected virtual void ActivateControlCore( Control control, Cell cell )
    {
    }

    [Category( "Behavior" )]
    [Description( "Raised to activate the control that will be used to edit the content of its corresponding cell." )]
    public event CellEditorEventHandler ActivatingControl
    {
      add
      {
        Events.AddHandler( ActivatingControlEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ActivatingControlEventKey, value );
      }
    }

    /// <summary>
    /// Mirrors ActivateControl: the base Core step is empty, and only DeactivatingControl handlers
    /// act.
    /// </summary>
    protected internal void DeactivateControl( Control control, Cell cell )
    {
      this.DeactivateControlCore( control, cell );

      Delegate handler = GetEventHandler( DeactivatingControlEventKey );
      if( handler != null )
      {
        RaiseEvent( handler, new CellEditorEventArgs( control, cell ) );
      }
    }

    protected virtual void DeactivateControlCore( Control control, Cell cell )
    {
    }

    [Category( "Behavior" )]
    [Description( "Raised to deactivate the control that was used to edit the content of its corresponding cell." )]
    public event CellEditorEventHandler DeactivatingControl
    {
      add
      {
        Events.AddHandler( DeactivatingControlEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( DeactivatingControlEventKey, value );
      }
    }

    /// <summary>
    /// Without an editor the Core answer is false, so only a QueryActivationKey handler can make a
    /// key activate a template control.
    /// </summary>
    protected internal bool IsActivationKey( Cell cell, Keys keyData )
    {
      bool isActivationKey = this.IsActivationKeyCore( cell, keyData );

      Delegate handler = GetEventHandler( QueryActivationKeyEventKey );
      if( handler != null )
      {
        QueryEditorActivationKeyEventArgs e = new QueryEditorActivationKeyEventArgs( cell, keyData, isActivationKey );
        RaiseEvent( handler, e );
        isActivationKey = e.IsActivationKey;
      }

      return isActivationKey;
    }

    protected virtual bool IsActivationKeyCore( Cell cell, Keys keyData )
    {
      return ( ( m_cellEditor != null ) && ( m_cellEditor.IsActivationKey( keyData ) ) );
    }

    [Category( "Behavior" )]
    [Description( "Raised when a key is pressed to determine if it the editor is activated by the key." )]
    public event QueryEditorActivationKeyEventHandler QueryActivationKey
    {
      add
      {
        Events.AddHandler( QueryActivationKeyEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryActivationKeyEventKey, value );
      }
    }

    /// <summary>
    /// Same pattern as IsActivationKey: the Core answer is false without an editor, and handlers
    /// can replace it.
    /// </summary>
    protected internal bool IsActivationChar( Cell cell, char charCode )
    {
      bool isActivationChar = this.IsActivationCharCore( cell, charCode );

      Delegate handler = GetEventHandler( QueryActivationCharEventKey );
      if( handler != null )
      {
        QueryEditorActivationCharEventArgs e = new QueryEditorActivationCharEventArgs( cell, charCode, isActivationChar );
        RaiseEvent( handler, e );
        isActivationChar = e.IsActivationChar;
      }

      return isActivationChar;
    }

    protected virtual bool IsActivationCharCore( Cell cell, char charCode )
    {
      return ( ( m_cellEditor != null ) && ( m_cellEditor.IsActivationChar( charCode ) ) );
    }

    [Category( "Behavior" )]
    [Description( "Raised when a character is pressed to determine if it the editor is activated by the character." )]
    public event QueryEditorActivationCharEventHandler QueryActivationChar
    {
      add
      {
        Events.AddHandler( QueryActivationCharEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryActivationCharEventKey, value );
      }
    }

    protected internal bool IsInputKey( Control control, Cell cell, Keys keyData )
    {
      bool isInputKey = this.IsInputKeyCore( control, cell, keyData );

      Delegate handler = GetEventHandler( QueryInputKeyEventKey );
      if( handler != null )
      {
        QueryEditorInputKeyEventArgs e = new QueryEditorInputKeyEventArgs( control, cell, keyData, isInputKey );
        RaiseEvent( handler, e );
        isInputKey = e.IsInputKey;
      }

      return isInputKey;
    }

    /// <summary>
    /// Without an editor, a key is never an input key while the control lacks focus. When it has
    /// focus, the question goes to the innermost active control: first through IKeyboardHandling,
    /// otherwise through the protected IsInputKey found by reflection.
    /// </summary>
    protected virtual bool IsInputKeyCore( Control control, Cell cell, Keys keyData )
    {
      if( m_cellEditor != null )
      {
        return m_cellEditor.IsInputKey( keyData );
      }
      else if( control.ContainsFocus == true )
      {
        Control activeControl = GetActiveControl( control );

        if( activeControl != null )
        {
          IKeyboardHandling activeKeyboardHandlingControl = activeControl as IKeyboardHandling;
          if( activeKeyboardHandlingControl != null )
          {
            return activeKeyboardHandlingControl.IsInputKey( keyData );
          }
          else if( activeControl == control )
          {
            // The lookup is cached on first use; a control type without the method makes every key
            // count as an input key.
            if( m_isInputKeyMethod == null )
            {
              m_isInputKeyMethod = control.GetType().GetMethod( "IsInputKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
            }

            return ( m_isInputKeyMethod == null ) || ( (bool)( m_isInputKeyMethod.Invoke( control, new object[] { keyData } ) ) );
          }
          else
          {
            // Other active controls are looked up on every call, and a missing method again means
            // true.
            MethodInfo isInputKeyMethodInfo = activeControl.GetType().GetMethod( "IsInputKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
            return ( isInputKeyMethodInfo == null ) || ( (bool)( isInputKeyMethodInfo.Invoke( activeControl, new object[] { keyData } ) ) );
          }
        }
        else
        {
          // No innermost active control was found, so the edited control itself is asked.
          MethodInfo isInputKeyMethodInfo = control.GetType().GetMethod( "IsInputKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
          return ( isInputKeyMethodInfo == null ) || ( (bool)( isInputKeyMethodInfo.Invoke( control, new object[] { keyData } ) ) );
        }
      }
      else
      {
        return false;
      }
    }

    [Category( "Behavior" )]
    [Description( "Raised to determine whether the specified key is a regular input key or a special key that requires preprocessing." )]
    public event QueryEditorInputKeyEventHandler QueryInputKey
    {
      add
      {
        Events.AddHandler( QueryInputKeyEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryInputKeyEventKey, value );
      }
    }

    protected internal bool IsInputChar( Control control, Cell cell, char charCode )
    {
      bool isInputChar = this.IsInputCharCore( control, cell, charCode );

      Delegate handler = GetEventHandler( QueryInputCharEventKey );
      if( handler != null )
      {
        QueryEditorInputCharEventArgs e = new QueryEditorInputCharEventArgs( control, cell, charCode, isInputChar );
        RaiseEvent( handler, e );
        isInputChar = e.IsInputChar;
      }

      return isInputChar;
    }

    /// <summary>
    /// Same decision path as IsInputKeyCore, applied to characters through IsInputChar, with
    /// m_isInputCharMethod as the cache.
    /// </summary>
    protected virtual bool IsInputCharCore( Control control, Cell cell, char charCode )
    {
      if( m_cellEditor != null )
      {
        return m_cellEditor.IsInputChar( charCode );
      }
      else if( control.ContainsFocus == true )
      {
        Control activeControl = GetActiveControl( control );

        if( activeControl != null )
        {
          IKeyboardHandling activeKeyboardHandlingControl = activeControl as IKeyboardHandling;
          if( activeKeyboardHandlingControl != null )
          {
            return activeKeyboardHandlingControl.IsInputChar( charCode );
          }
          else if( activeControl == control )
          {
            if( m_isInputCharMethod == null )
            {
              m_isInputCharMethod = control.GetType().GetMethod( "IsInputChar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
            }

            return ( m_isInputCharMethod == null ) || ( (bool)( m_isInputCharMethod.Invoke( control, new object[] { charCode } ) ) );
          }
          else
          {
            MethodInfo isInputKeyMethodInfo = activeControl.GetType().GetMethod( "IsInputChar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
            return ( isInputKeyMethodInfo == null ) || ( (bool)( isInputKeyMethodInfo.Invoke( activeControl, new object[] { charCode } ) ) );
          }
        }
        else
        {
          MethodInfo isInputKeyMethodInfo = control.GetType().GetMethod( "IsInputChar", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
          return ( isInputKeyMethodInfo == null ) || ( (bool)( isInputKeyMethodInfo.Invoke( control, new object[] { charCode } ) ) );
        }
      }
      else
      {
        return false;
      }
    }

    [Category( "Behavior" )]
    [Description( "Raised to determine if a character is an input character that the editor recognizes." )]
    public event QueryEditorInputCharEventHandler QueryInputChar
    {
      add
      {
        Events.AddHandler( QueryInputCharEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryInputCharEventKey, value );
      }
    }

    /// <summary>
    /// The handler receives the Core width and may replace it; mode, graphics and printing go
    /// unused by the base Core and are passed on to handlers.
    /// </summary>
    protected internal int GetFittedWidth( Control control, Cell cell, AutoWidthMode mode, Graphics graphics, bool printing )
    {
      int width = this.GetFittedWidthCore( control, cell, mode, graphics, printing );

      Delegate handler = GetEventHandler( QueryFittedWidthEventKey );
      if( handler != null )
      {
        QueryEditorFittedWidthEventArgs e = new QueryEditorFittedWidthEventArgs( control, cell, mode,
          graphics, printing, width );
        RaiseEvent( handler, e );
        width = e.FittedWidth;
      }

      return width;
    }

    /// <summary>
    /// Template mode returns -1 unless a QueryFittedWidth handler supplies a width.
    /// </summary>
    protected virtual int GetFittedWidthCore( Control control, Cell cell, AutoWidthMode mode, Graphics graphics, bool printing )
    {
      if( m_cellEditor != null )
        return m_cellEditor.GetFittedWidth();

      return -1;
    }

    [Category( "Appearance" )]
    [Description( "Raised to calculate the fitted width of the editor in pixels." )]
    public event QueryEditorFittedWidthEventHandler QueryFittedWidth
    {
      add
      {
        Events.AddHandler( QueryFittedWidthEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryFittedWidthEventKey, value );
      }
    }

    protected internal int GetFittedHeight( Control control, Cell cell, AutoHeightMode mode, int cellDisplayWidth,
      Graphics graphics, bool printing )
    {
      int height = this.GetFittedHeightCore( control, cell, mode, cellDisplayWidth, graphics, printing );

      Delegate handler = GetEventHandler( QueryFittedHeightEventKey );
      if( handler != null )
      {
        QueryEditorFittedHeightEventArgs e = new QueryEditorFittedHeightEventArgs( control, cell, mode,
          cellDisplayWidth, graphics, printing, height );
        RaiseEvent( handler, e );
        height = e.FittedHeight;
      }

      return height;
    }

    /// <summary>
    /// Only mode reaches the editor; without an editor, -1 is returned unless a QueryFittedHeight
    /// handler replaces it.
    /// </summary>
    protected virtual int GetFittedHeightCore( Control control, Cell cell, AutoHeightMode mode, int cellDisplayWidth,
      Graphics graphics, bool printing )
    {
      if( m_cellEditor != null )
        return m_cellEditor.GetFittedHeight( mode );

      return -1;
    }

    [Category( "Appearance" )]
    [Description( "Raised to calculate the fitted height of the editor in pixels." )]
    public event QueryEditorFittedHeightEventHandler QueryFittedHeight
    {
      add
      {
        Events.AddHandler( QueryFittedHeightEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryFittedHeightEventKey, value );
      }
    }

    /// <summary>
    /// Bounds is passed by reference: the Core step may adjust it in place, handlers then receive
    /// the adjusted rectangle, and their Bounds becomes the final value.
    /// </summary>
    protected internal void CalculateEditorBounds( Control control, Cell cell, ref Rectangle bounds )
    {
      this.CalculateEditorBoundsCore( control, cell, ref bounds );

      Delegate handler = GetEventHandler( QueryEditorBoundsEventKey );
      if( handler != null )
      {
        QueryEditorBoundsEventArgs e = new QueryEditorBoundsEventArgs( control, cell, bounds );
        RaiseEvent( handler, e );
        bounds = e.Bounds;
      }
    }

    /// <summary>
    /// Only an editor that implements ICellEditorPositioning can change the bounds; in every other
    /// case the rectangle is left as passed in.
    /// </summary>
    protected virtual void CalculateEditorBoundsCore( Control control, Cell cell, ref Rectangle bounds )
    {
      ICellEditorPositioning cellEditorPositioning = m_cellEditor as ICellEditorPositioning;
      if( cellEditorPositioning != null )
      {
        cellEditorPositioning.CalculateEditorBounds( cell, ref bounds );
      }
    }

    [Category( "Appearance" )]
    [Description( "Raised when calculating the bounds of the editor." )]
    public event QueryEditorBoundsEventHandler QueryEditorBounds
    {
      add
      {
        Events.AddHandler( QueryEditorBoundsEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( QueryEditorBoundsEventKey, value );
      }
    }

    protected internal bool Validate( Control control, Cell cell )
    {
      bool isValid = this.ValidateCore( control, cell );

      Delegate handler = GetEventHandler( ValidatingEditorEventKey );
      if( handler != null )
      {
        // Handlers receive ValidateCore's result as the initial value, and their answer replaces it.
        ValidatingEditorEventArgs e = new ValidatingEditorEventArgs( control, cell, isValid );
        RaiseEvent( handler, e );
        isValid = e.Valid;
      }

      return isValid;
    }

    /// <summary>
    /// By default, validity depends only on the control tree, not on the cell.
    /// </summary>
    protected virtual bool ValidateCore( Control control, Cell cell )
    {
      return this.ValidateControl( control );
    }

    [Category( "Data" )]
    [Description( "Raised when validating the editor's value to determine if it can be assigned to its underlying cell." )]
    public event ValidatingEditorEventHandler Validating
    {
      add
      {
        Events.AddHandler( ValidatingEditorEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ValidatingEditorEventKey, value );
      }
    }

    /// <summary>
    /// Works depth first: children are validated before their parent, and the first failure stops
    /// the walk. Example: if a TextBox inside a Panel cancels its Validating event, false is
    /// returned before the Panel is checked.
    /// </summary>
    private bool ValidateControl( Control parentControl )
    {
      Control.ControlCollection controlCollection = parentControl.Controls;
      int count = controlCollection.Count;

      for( int i = 0; i < count; i++ )
      {
        Control control = controlCollection[ i ];

        if( this.ValidateControl( control ) == false )
        {
          return false;
        }
      }

      // Controls with CausesValidation off pass, but only after all their children have passed.
      if( parentControl.CausesValidation == false )
      {
        return true;
      }


      // The protected OnValidating raises the control's Validating event; it is called with a
      // fresh CancelEventArgs, and setting Cancel or throwing an exception both count as invalid.
      MethodInfo onValidating = parentControl.GetType().GetMethod( "OnValidating", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );

      if( onValidating != null )
      {
        try
        {
          System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();
          onValidating.Invoke( parentControl, new object[] { e } );

          if( e.Cancel == true )
          {
            return false;
          }
        }
        catch
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Created on first access; RaiseEvent and GetEventHandler read the field directly, so raising
    /// events never allocates the table.
    /// </summary>
    protected Xceed.Grid.Collections.EventHandlerTable Events
    {
      get
      {
        if( m_events == null )
          this.m_events = new Xceed.Grid.Collections.EventHandlerTable();

        return m_events;
      }
    }

    /// <summary>
    /// DynamicInvoke binds late, so a handler with the wrong signature fails only when it is
    /// invoked, and any exception a handler throws comes back wrapped in TargetInvocationException.
    /// </summary>
    protected void RaiseEvent( object eventKey, EventArgs e )
    {
      if( m_events == null )
        return;

      Delegate handler = m_events[ eventKey ];
      if( handler != null )
        handler.DynamicInvoke( new object[] { this, e } );
    }

    /// <summary>
    /// The caller must pass a non-null handler, as every caller here checks first.
    /// </summary>
    private void RaiseEvent( Delegate handler, EventArgs e )
    {
      handler.DynamicInvoke( new object[] { this, e } );
    }

    private Delegate GetEventHandler( object eventKey )
    {
      if( m_events == null )
        return null;

      return m_events[ eventKey ];
    }


    /// <summary>
    /// Created on first access; RemovePropertyValue sets it back to null once it is empty, and the
    /// next access rebuilds it.
    /// </summary>
    protected System.Collections.IDictionary Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new LightHashtable();

        return m_properties;
      }
    }

    protected object GetPropertyValue( object key )
    {
      if( m_properties == null )
        return null;

      return m_properties[ key ];
    }

    protected void RemovePropertyValue( object key )
    {
      if( m_properties == null )
        return;

      m_properties.Remove( key );

      if( m_properties.Count == 0 )
        m_properties = null;
    }

    /// <summary>
    /// Returns false until the table exists.
    /// </summary>
    protected bool IsPropertyDefined( object key )
    {
      if( m_properties == null )
        return false;

      return ( m_properties.IndexOf( key ) != -1 );
    }

    /// <summary>
    /// A sited instance shows as "site name [full type name]", for example "manager1
    /// [Xceed.Grid.Editors.CellEditorManager]"; an unsited one shows only the type name.
    /// </summary>
    public override string ToString()
    {
      ISite site = this.Site;
      if( site != null )
      {
        return site.Name + " [" + this.GetType().FullName + "]";
      }

      return this.GetType().FullName;
    }

    #region Internal properties

    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    #endregion internal properties

    /// <summary>
    /// Walks down through nested container controls by following each container's ActiveControl,
    /// and stops at the first active control that is not itself a container. Example: a form whose
    /// active control is a UserControl, whose active control is a TextBox, yields the TextBox. A
    /// container with no active control ends the walk with null.
    /// </summary>
    private Control GetActiveControl( Control parentControl )
    {
      IContainerControl containerControl = parentControl.GetContainerControl();

      while( containerControl != null )
      {
        Control activeControl = containerControl.ActiveControl;
        containerControl = activeControl as IContainerControl;

        if( ( activeControl != null ) && ( containerControl == null ) )
          return activeControl;
      }

      return null;
    }

    #region Static Fields

    /// <summary>
    /// A shared instance built with the parameterless constructor, with neither an editor nor a
    /// template control.
    /// </summary>
    internal static readonly CellEditorManager DefaultCellEditorManager = new DefaultCellEditorManagerClass();

    /// <summary>
    /// Each key is a distinct object matched by identity, so no two entries can collide.
    /// </summary>
    private static readonly object SitePropertyKey = new object();
    private static readonly object DisposedEventKey = new object();
    private static readonly object SettingControlValueEventKey = new object();
    private static readonly object GettingControlValueEventKey = new object();
    private static readonly object SettingControlAppearanceEventKey = new object();
    private static readonly object ActivatingControlEventKey = new object();
    private static readonly object DeactivatingControlEventKey = new object();
    private static readonly object QueryActivationKeyEventKey = new object();
    private static readonly object QueryActivationCharEventKey = new object();
    private static readonly object QueryInputKeyEventKey = new object();
    private static readonly object QueryInputCharEventKey = new object();
    private static readonly object QueryFittedWidthEventKey = new object();
    private static readonly object QueryFittedHeightEventKey = new object();
    private static readonly object QueryEditorBoundsEventKey = new object();
    private static readonly object ValidatingEditorEventKey = new object();

    /// <summary>
    /// Only reachable through DefaultCellEditorManager, and exists solely to expose the private
    /// constructor to that shared instance.
    /// </summary>
    private class DefaultCellEditorManagerClass : CellEditorManager
    {
      public DefaultCellEditorManagerClass()
      {
      }
    }

    #endregion Static Fields

    private Control m_templateControl;
    private bool m_inPlace;
    private ICellEditor m_cellEditor;
    private bool m_handleActivationClick;
    private PropertyInfo m_property;
    /// <summary>
    /// Written by SetControlValueCore and read by GetControlValueCore, so both calls must apply to
    /// the same edit.
    /// </summary>
    private bool m_valueWasNull;
    /// <summary>
    /// Resolved from the first control's type and reused for every later call.
    /// </summary>
    private MethodInfo m_isInputKeyMethod;
    private MethodInfo m_isInputCharMethod;

    private EventHandlerTable m_events;
    private LightHashtable m_properties;

    /// <summary>
    /// Matches Control.Dispose's signature so it can be passed to BeginInvoke.
    /// </summary>
    private delegate void voidDelegate();
  }
}
