/*
 * Paints a cell by loading its value into one hosted WinForms control and drawing that control
 * into the grid's Graphics, instead of keeping a live control for each cell. PaintCellValue raises
 * SettingControlValue so handlers can apply the value themselves; otherwise the property named at
 * construction is set by reflection, converting the value when needed. It then resizes the control
 * to the cell and copies the cell's merged back and fore colors, unless the control set its own.
 * Finally it draws the control and its children recursively, either by invoking their protected
 * OnPaint or by sending WM_PRINT into a bitmap. Any exception makes PaintCellValue return false.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Xceed.Utils.Win32;

namespace Xceed.Grid.Editors
{
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  public class ControlViewer : ICellViewer
  {
    private static readonly Type PaintEventArgsType = typeof( PaintEventArgs );

    /// <summary>
    /// The Win32 WM_PRINT message and its PRF flags ask a control that does not user-paint to
    /// render its non-client area, client area, background and children into a device context.
    /// </summary>
    private const uint WM_PRINT = 0x0317;
    private const int PRF_NONCLIENT = 0x0002;
    private const int PRF_CLIENT = 0x0004;
    private const int PRF_ERASEBKGND = 0x0008;
    private const int PRF_CHILDREN = 0x0010;

    /// <summary>
    /// The one control reused for every painted cell. It is resized and recolored on each paint.
    /// </summary>
    private Control m_control;
    private string m_propertyName = string.Empty;
    private SettingControlValueEventHandler m_settingControlValueEventHandler;
    /// <summary>
    /// Null when PropertyName is empty. In that case only SettingControlValue handlers can apply a
    /// value.
    /// </summary>
    private PropertyInfo m_property;
    private MethodInfo m_onPaintMethod;
    /// <summary>
    /// Cached result of the control's protected GetStyle(UserPaint). When true, m_onPaintMethod
    /// holds its OnPaint.
    /// </summary>
    private bool m_userPaint = true;
    /// <summary>
    /// Ensures the explicit-color check in ApplyCellStyle runs only on the first paint.
    /// </summary>
    private bool m_ambientnessChecked;
    private bool m_useCellBackColor = true;
    private bool m_useCellForeColor = true;

    /// <summary>
    /// An empty propertyName is accepted, but a name missing from the control's type throws.
    /// GetStyle is protected, so it is reached by reflection; if that fails, the control is assumed
    /// to paint itself.
    /// </summary>
    public ControlViewer( Control control, string propertyName )
    {
      if( control == null )
      {
        throw new ArgumentNullException( "control" );
      }

      if( propertyName == null )
      {
        throw new ArgumentNullException( "propertyName" );
      }

      if( propertyName.Length > 0 )
      {
        this.m_property = control.GetType().GetProperty( propertyName );

        if( this.m_property == null )
        {
          throw new ArgumentException( "A property of the specified name does not exist on the control.", "propertyName" );
        }
      }

      this.m_control = control;
      this.m_propertyName = propertyName;

      // figure out if the user is drawing the control
      try
      {
        this.m_userPaint = ( bool )this.m_control.GetType().GetMethod( "GetStyle", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( this.m_control, new object[] { ControlStyles.UserPaint } );
      }
      catch
      {
        m_userPaint = true;
      }

      if( m_userPaint )
      {
        this.m_onPaintMethod = m_control.GetType().GetMethod( "OnPaint", BindingFlags.Instance | BindingFlags.NonPublic );
      }
    }

    public Control Control
    {
      get
      {
        return this.m_control;
      }
    }

    public string PropertyName
    {
      get
      {
        return this.m_propertyName;
      }
    }

    /// <summary>
    /// Add and remove are synchronized so that concurrent subscriptions cannot lose a delegate.
    /// </summary>
    public event SettingControlValueEventHandler SettingControlValue
    {
      [MethodImpl( MethodImplOptions.Synchronized )]
      add
      {
        this.m_settingControlValueEventHandler = ( SettingControlValueEventHandler )Delegate.Combine( this.m_settingControlValueEventHandler, value );
      }

      [MethodImpl( MethodImplOptions.Synchronized )]
      remove
      {
        this.m_settingControlValueEventHandler = ( SettingControlValueEventHandler )Delegate.Remove( this.m_settingControlValueEventHandler, value );
      }
    }

    /// <summary>
    /// Handlers run first, and any handler that sets Handled stops the reflective assignment. A
    /// null value is assigned as null. DBNull is tried as-is and replaced by null if the property
    /// rejects it. Assignable values go in directly; anything else is converted, so a string "12"
    /// becomes 12 for an int property. Handled is then set so PaintCellValue goes on to paint.
    /// </summary>
    protected virtual void OnSettingControlValue( SettingControlValueEventArgs e )
    {
      if( this.m_settingControlValueEventHandler != null )
      {
        this.m_settingControlValueEventHandler( this, e );
      }

      if( !e.Handled && ( this.m_property != null ) )
      {
        object v = e.Value;

        if( v == null )
        {
          this.m_property.SetValue( this.m_control, null, new object[ 0 ] );
        }
        else if( v == DBNull.Value )
        {
          try
          {
            this.m_property.SetValue( this.m_control, DBNull.Value, new object[ 0 ] );
          }
          catch
          {
            this.m_property.SetValue( this.m_control, null, new object[ 0 ] );
          }
        }
        else if( this.m_property.PropertyType.IsAssignableFrom( v.GetType() ) )
        {
          this.m_property.SetValue( this.m_control, v, new object[ 0 ] );
        }
        else
        {
          this.m_property.SetValue( this.m_control, Convert.ChangeType( e.Value, this.m_property.PropertyType, e.CustomFormatProvider ), new object[ 0 ] );
        }

        e.Handled = true;
      }
    }

    /// <summary>
    /// If no handler or property applied the value, the cell is left to other painting. The size is
    /// set before the colors and the paint, so OnPaint lays out to the cell's display size.
    /// Exceptions from conversion or painting are turned into false.
    /// </summary>
    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Cell cell )
    {
      try
      {
        SettingControlValueEventArgs eventArgs = new SettingControlValueEventArgs( cell.Value, cell.FormatProvider );
        OnSettingControlValue( eventArgs );

        if( !eventArgs.Handled )
        {
          return false;
        }

        this.m_control.Size = e.DisplayRectangle.Size;

        ApplyCellStyle( cell );

        PaintControl( this.m_control, this.m_onPaintMethod, this.m_userPaint, e.Graphics, Point.Empty );

        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// No fitted size is measured; both fitted-size methods return -1.
    /// </summary>
    int ICellViewer.GetFittedWidth( Cell cell )
    {
      return -1;
    }

    int ICellViewer.GetFittedHeight( Cell cell, AutoHeightMode mode )
    {
      return -1;
    }

    /// <summary>
    /// For user-painted controls, a graphics container saves state, translates to the control's
    /// location and clips to its bounds before OnPaint runs. The container stays open while
    /// children are painted, so each child's Location is applied relative to its parent's origin.
    /// Other controls render through WM_PRINT into a bitmap of the control's size, which is then
    /// drawn at that location.
    /// </summary>
    private void PaintControl( Control controlToPaint, MethodInfo onPaintMethod, bool userPaint, Graphics graphics, Point controlLocation )
    {
      GraphicsContainer scope = null;

      try
      {
        if( userPaint )
        {
          scope = graphics.BeginContainer();
          graphics.TranslateTransform( controlLocation.X, controlLocation.Y );
          graphics.SetClip( new Rectangle( 0, 0, controlToPaint.Width, controlToPaint.Height ), CombineMode.Intersect );
          onPaintMethod.Invoke( controlToPaint, new object[] { new PaintEventArgs( graphics, new Rectangle( 0, 0, controlToPaint.Width, controlToPaint.Height ) ) } );
        }
        else
        {
          using( Bitmap bitmap = new Bitmap( controlToPaint.Width, controlToPaint.Height ) )
          {
            using( Graphics memoryGraphics = Graphics.FromImage( bitmap ) )
            {
              IntPtr hdc = memoryGraphics.GetHdc();
              try
              {
                Messages.SendMessage( controlToPaint.Handle, WM_PRINT, hdc, ( IntPtr )( PRF_NONCLIENT | PRF_CHILDREN | PRF_CLIENT | PRF_ERASEBKGND ) );
              }
              finally
              {
                memoryGraphics.ReleaseHdc( hdc );
              }
            }

            graphics.DrawImage( bitmap, controlLocation );
          }
        }

        // Each child's paint style is probed the same way as in the constructor. Its OnPaint is
        // looked up with an exact PaintEventArgs signature before the recursive call.
        foreach( Control control in controlToPaint.Controls )
        {
          Type controlToPaintType = control.GetType();

          try
          {
            MethodInfo nextOnPaintMethod = controlToPaintType.GetMethod( "GetStyle", BindingFlags.Instance | BindingFlags.NonPublic );

            userPaint = ( bool )nextOnPaintMethod.Invoke( control, new object[] { ControlStyles.UserPaint } );
          }
          catch
          {
            userPaint = true;
          }

          if( userPaint )
          {
            onPaintMethod = controlToPaintType.GetMethod( "OnPaint", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.ExactBinding, null, new Type[] { ControlViewer.PaintEventArgsType }, new ParameterModifier[ 0 ] );
          }

          this.PaintControl( control, onPaintMethod, userPaint, graphics, control.Location );
        }
      }
      finally
      {
        if( scope != null )
        {
          graphics.EndContainer( scope );
        }
      }
    }

    /// <summary>
    /// TypeDescriptor's ShouldSerializeValue reports whether BackColor or ForeColor was set
    /// explicitly on the control; such colors are kept and never overwritten by the cell style.
    /// </summary>
    private void ApplyCellStyle( Cell cell )
    {
      if( !m_ambientnessChecked )
      {
        m_ambientnessChecked = true;

        // Check if the Control properties did not explicitly 
        // set their own values, so that cell formatting can 
        // be taken into account.
        System.ComponentModel.PropertyDescriptor propertyDescriptor;

        propertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties( this.m_control )[ "BackColor" ];

        if( ( propertyDescriptor != null ) && ( propertyDescriptor.ShouldSerializeValue( this.m_control ) ) )
        {
          this.m_useCellBackColor = false;
        }

        propertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties( this.m_control )[ "ForeColor" ];

        if( ( propertyDescriptor != null ) && ( propertyDescriptor.ShouldSerializeValue( this.m_control ) ) )
        {
          this.m_useCellForeColor = false;
        }
      }

      // No need to retrieve the colors unless at least one of them will be used
      if( !( this.m_useCellBackColor || this.m_useCellForeColor ) )
      {
        return;
      }

      StatelessVisualGridElementStyle cellStyle = cell.GetMergedDisplayVisualStyle();

      try
      {
        if( this.m_useCellBackColor )
        {
          Color backColor = cellStyle.BackColor;

          // Some controls reject a color with a partial alpha by throwing ArgumentException. The
          // retry forces full opacity, so a color of alpha 128 red becomes opaque red.
          try
          {
            this.m_control.BackColor = backColor;
          }
          catch( ArgumentException )
          {
            this.m_control.BackColor = Color.FromArgb( 255, backColor );
          }
        }

        if( this.m_useCellForeColor )
        {
          Color foreColor = cellStyle.ForeColor;

          try
          {
            this.m_control.ForeColor = foreColor;
          }
          catch( ArgumentException )
          {
            this.m_control.ForeColor = Color.FromArgb( 255, foreColor );
          }
        }
      }
      catch( ArgumentException )
      {
      }
    }
  }
}
