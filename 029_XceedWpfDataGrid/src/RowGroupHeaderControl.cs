/*
 * Provides an abstract group header that shows a data row in its template. A subclass supplies the
 * Row through CreateRow, and the header creates it once on first access. It binds the row's
 * Foreground and Background to RowForeground and RowBackground, then hands the row to the
 * RowPresenter found as PART_RowHost whenever the template is applied. Reading Cells also forces
 * the row into existence.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [TemplatePart( Name = "PART_RowHost", Type = typeof( RowPresenter ) )]
  public abstract class RowGroupHeaderControl : GroupHeaderControl
  {
    public static readonly DependencyProperty RowBackgroundProperty =
       DependencyProperty.Register( "RowBackground",
                                    typeof( Brush ),
                                    typeof( RowGroupHeaderControl ),
                                    new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty RowForegroundProperty =
        DependencyProperty.Register( "RowForeground",
                                     typeof( Brush ),
                                     typeof( RowGroupHeaderControl ),
                                     new FrameworkPropertyMetadata( null ) );
    public static readonly DependencyProperty ShowGroupLabelProperty =
        DependencyProperty.Register( "ShowGroupLabel", typeof( bool ), typeof( RowGroupHeaderControl ), new FrameworkPropertyMetadata( false ) );

    private Row m_row;
    /// <summary>
    /// Set to this instance the first time Row is read; it is only the create-once flag, and the
    /// row itself lives in m_row.
    /// </summary>
    private object m_isRowCreated;
    private RowPresenter m_rowHost;

    public Brush RowBackground
    {
      get
      {
        return ( Brush )this.GetValue( RowBackgroundProperty );
      }
      set
      {
        this.SetValue( RowBackgroundProperty, value );
      }
    }
    public Brush RowForeground
    {
      get
      {
        return ( Brush )this.GetValue( RowForegroundProperty );
      }
      set
      {
        this.SetValue( RowForegroundProperty, value );
      }
    }
    public bool ShowGroupLabel
    {
      get
      {
        return ( bool )this.GetValue( ShowGroupLabelProperty );
      }
      set
      {
        this.SetValue( ShowGroupLabelProperty, value );
      }
    }
    public CellCollection Cells
    {
      get
      {
        return this.Row.Cells;
      }
    }

    protected Row Row
    {
      get
      {
        // Only the caller that swaps null for this runs CreateRow and InitializeRow; every later
        // read goes straight to the stored row.
        if( Interlocked.CompareExchange( ref this.m_isRowCreated, this, null ) == null )
        {
          this.m_row = this.CreateRow();

          if( this.m_row == null )
            throw new System.InvalidOperationException( "The Row object returned by the CreateRow() method cannot be null." );

          this.InitializeRow( this.m_row );
        }

        return this.m_row;
      }
    }

    protected abstract Row CreateRow();

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Make sure to 
      // unlink RowHost's Row before enforcing new value
      RowPresenter oldRowHost = this.m_rowHost;

      this.m_rowHost = this.GetTemplateChild( "PART_RowHost" ) as RowPresenter;

      // When the template yields the same presenter, or none both times, nothing is reassigned.
      if( oldRowHost != this.m_rowHost )
      {
        if( oldRowHost != null )
        {
          oldRowHost.Row = null;
        }

        if( this.m_rowHost != null )
        {
          // Reading Row here creates the row if no earlier access did.
          this.m_rowHost.Row = this.Row;
        }
      }
    }

    protected virtual void InitializeRow( Row row )
    {
      if( row == null )
        throw new System.ArgumentNullException( "row" );

      var foregroundBinding = new Binding()
      {
        Path = new PropertyPath( RowForegroundProperty ),
        Source = this
      };

      var backgroundBinding = new Binding()
      {
        Path = new PropertyPath( RowBackgroundProperty ),
        Source = this
      };

      // The bindings use this header as their source, so later changes to RowForeground or
      // RowBackground flow to the row; an override that skips the base call loses them.
      BindingOperations.SetBinding( row, Control.ForegroundProperty, foregroundBinding );
      BindingOperations.SetBinding( row, Control.BackgroundProperty, backgroundBinding );
    }

    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      // Passes RowGroupHeaderControl rather than the runtime type, so every subclass resolves the
      // same view-specific default style.
      ViewBase.SetDefaultStyleKey( this, view, typeof( RowGroupHeaderControl ), FrameworkElement.DefaultStyleKeyProperty );
    }
  }
}
