/*
 * Describes one level of merged headers and holds the state that MergedColumnManagerRow reads: the
 * merged columns, which are the XAML content, a read-only visible-column view, a list by visible
 * position and a row configuration. Every dependency property change is re-raised as
 * PropertyChanged. Changes to the inherited DataGridContext or DetailConfiguration are also raised
 * under the names of the derived DataGridControl and ParentDetailConfiguration properties. A
 * header can belong to only one MergedHeaderCollection at a time, and its logical children are
 * tracked in a set to avoid duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid
{
  [ContentProperty( "MergedColumns" )]
  public class MergedHeader : FrameworkContentElement, ILogicalParent, INotifyPropertyChanged, IWeakEventListener
  {
    /// <summary>
    /// Property names raised when the inherited values behind the DataGridControl and
    /// ParentDetailConfiguration getters change, since those getters have no change notification of
    /// their own.
    /// </summary>
    internal const string DataGridControlPropertyName = "DataGridControl";
    internal const string ParentDetailConfigurationPropertyName = "ParentDetailConfiguration";

    static MergedHeader()
    {
      // Overriding metadata on these inherited keys is how the header learns that the grid context
      // or detail configuration it sits under has changed.
      DataGridControl.DataGridContextPropertyKey.OverrideMetadata( typeof( MergedHeader ), new FrameworkPropertyMetadata( MergedHeader.OnDataGridContextChanged ) );
      DataGridControl.DetailConfigurationPropertyKey.OverrideMetadata( typeof( MergedHeader ), new FrameworkPropertyMetadata( MergedHeader.OnDetailConfigurationChanged ) );
    }

    public MergedHeader()
    {
      // The merged column collection is given this header as its owner.
      this.MergedColumns = new MergedColumnCollection( this );
      // Starts as an empty read-only wrapper over a new observable collection.
      this.VisibleMergedColumns = new ReadOnlyColumnCollection( new ObservableColumnCollection() );
      this.MergedColumnsByVisiblePosition = new HashedLinkedList<ColumnBase>();
      this.MergedColumnManagerRowConfiguration = new ColumnManagerRowConfiguration();
    }

    public MergedColumnCollection MergedColumns
    {
      get;
    }

    public ReadOnlyColumnCollection VisibleMergedColumns
    {
      get;
    }

    internal HashedLinkedList<ColumnBase> MergedColumnsByVisiblePosition
    {
      get;
    }

    public ReadOnlyColumnCollection ColumnChooserMergedColumns
    {
      get
      {
        if( this.MergedColumns == null )
          return null;

        return this.MergedColumns.ColumnChooserColumns;
      }
    }

    internal DataGridControl DataGridControl
    {
      get
      {
        // Null whenever no DataGridContext has been inherited yet.
        return DataGridControl.GetDataGridContext( this )?.DataGridControl;
      }
    }

    internal DetailConfiguration ParentDetailConfiguration
    {
      get
      {
        return DataGridControl.GetDetailConfiguration( this );
      }
    }

    internal ColumnManagerRowConfiguration MergedColumnManagerRowConfiguration
    {
      get;
    }

    internal MergedHeaderCollection ContainingCollection
    {
      get
      {
        return m_containingCollection;
      }
      private set
      {
        // Setting the same collection again is a no-op, and null is always accepted. Moving
        // straight from one collection to another throws, so DetachFromContainingCollection must
        // run first.
        if( value == m_containingCollection )
          return;

        if ( (m_containingCollection != null) && (value != null) )
          throw new InvalidOperationException( "The MergedHeader is already contained in another MergedHeaderCollection." );

        m_containingCollection = value;
      }
    }

    /// <summary>
    /// A plain auto-property that raises no PropertyChanged when set.
    /// </summary>
    public int Level { get; internal set; }

    protected override IEnumerator LogicalChildren
    {
      get
      {
        // Children tracked through ILogicalParent are listed first, followed by the base logical
        // children.
        return m_logicalChildren.GetEnumerator().Concat( base.LogicalChildren );
      }
    }

    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
    {
      base.OnPropertyChanged( e );
      // Each dependency property change is forwarded to PropertyChanged under the property's own
      // name.
      this.OnPropertyChanged( e.Property.Name );
    }

    internal void AttachToContainingCollection( MergedHeaderCollection detailConfigurationCollection )
    {
      // The null check keeps attaching distinct from detaching, which is the only path that sets
      // null.
      if( detailConfigurationCollection == null )
        throw new ArgumentNullException( "detailConfigurationCollection" );

      this.ContainingCollection = detailConfigurationCollection;
    }

    internal void DetachFromContainingCollection()
    {
      this.ContainingCollection = null;
    }

    private static void OnDataGridContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var mergedHeader = sender as MergedHeader;
      if( mergedHeader == null )
        return;

      mergedHeader.OnPropertyChanged( MergedHeader.DataGridControlPropertyName );
    }

    private static void OnDetailConfigurationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var mergedHeader = sender as MergedHeader;
      if( mergedHeader == null )
        return;

      mergedHeader.OnPropertyChanged( MergedHeader.ParentDetailConfigurationPropertyName );
    }

    void ILogicalParent.AddLogicalChild( object child )
    {
      // Avoid LogicalChildren duplication.
      if( ( child == null ) || !m_logicalChildren.Add( child ) )
        return;

      this.AddLogicalChild( child );
    }

    void ILogicalParent.RemoveLogicalChild( object child )
    {
      // Only children previously added through ILogicalParent are removed from the logical tree.
      if( ( child == null ) || !m_logicalChildren.Remove( child ) )
        return;

      this.RemoveLogicalChild( child );
    }

    private readonly HashSet<object> m_logicalChildren = new HashSet<object>();
    private MergedHeaderCollection m_containingCollection;

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged( string propertyName )
    {
      this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
    }

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      // Reports every weak event as not handled unless a derived class overrides this.
      return false;
    }
  }
}
