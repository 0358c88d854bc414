/*
 * Keeps an observable list of stat cell configurations in which each ResultPropertyName is present
 * and unique. It also keeps a dictionary alongside the list for lookup by name. Inserts and
 * replacements are checked before they reach the list. The dictionary is then updated from the
 * collection-changed notification, before subscribers receive the event. A reset rebuilds the
 * dictionary from the items currently held.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xceed.Wpf.DataGrid
{
  public sealed class StatCellConfigurationCollection : ObservableCollection<StatCellConfiguration>
  {
    /// <summary>
    /// Mirrors the items keyed by ResultPropertyName so lookups by name avoid a scan. It is updated
    /// from OnCollectionChanged, not from InsertItem or SetItem.
    /// </summary>
    readonly Dictionary<string, StatCellConfiguration> m_lookup = new Dictionary<string, StatCellConfiguration>();

    internal StatCellConfigurationCollection()
    {
    }

    /// <summary>
    /// Returns null both for a null name and for a name with no matching item, so callers cannot
    /// tell these two cases apart.
    /// </summary>
    public StatCellConfiguration this[ string resultPropertyName ]
    {
      get
      {
        if( resultPropertyName == null )
          return null;

        StatCellConfiguration item;

        return m_lookup.TryGetValue( resultPropertyName, out item ) ? item : null;
      }
    }

    public Boolean Contains( string resultPropertyName )
    {
      if( resultPropertyName == null )
        return false;

      return m_lookup.ContainsKey( resultPropertyName );
    }

    /// <summary>
    /// Validation runs before the base insert, so an invalid item never reaches the list or the
    /// lookup.
    /// </summary>
    protected override void InsertItem( int index, StatCellConfiguration item )
    {
      this.PrepareStatCellConfiguration( item );
      base.InsertItem( index, item );
    }

    /// <summary>
    /// The outgoing item is still in the lookup while validation runs. As a result, replacing an
    /// item with another that has the same ResultPropertyName throws.
    /// </summary>
    protected override void SetItem( int index, StatCellConfiguration item )
    {
      this.PrepareStatCellConfiguration( item );
      base.SetItem( index, item );
    }

    protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      // The lookup is updated before base.OnCollectionChanged raises the event, so handlers
      // already see the new names.
      switch( e.Action )
      {
        case NotifyCollectionChangedAction.Add:
          this.AddStatCellConfigurations( e.NewItems.Cast<StatCellConfiguration>() );
          break;

        case NotifyCollectionChangedAction.Remove:
          this.RemoveStatCellConfigurations( e.OldItems.Cast<StatCellConfiguration>() );
          break;

        case NotifyCollectionChangedAction.Replace:
          this.RemoveStatCellConfigurations( e.OldItems.Cast<StatCellConfiguration>() );
          this.AddStatCellConfigurations( e.NewItems.Cast<StatCellConfiguration>() );
          break;

        // Note: NotifyCollectionChangedAction.Move is not supported /
        // pertinent since we don't save positions.

        case NotifyCollectionChangedAction.Reset:
          this.ResetStatCellConfigurations();
          break;
      }

      base.OnCollectionChanged( e );
    }

    private void PrepareStatCellConfiguration( StatCellConfiguration item )
    {
      if( item is null )
        throw new ArgumentNullException( nameof( item ) );

      var resultPropertyName = item.ResultPropertyName;

      if( resultPropertyName is null )
        throw new ArgumentException( "The StatCellConfiguration must have a ResultPropertyName", nameof( item ) );

      if( this.Contains( resultPropertyName ) )
        throw new ArgumentException( "A StatCellConfiguration with the same ResultPropertyName already exists in the StatCellConfigurationCollection." );
    }

    private void AddStatCellConfigurations( IEnumerable<StatCellConfiguration> items )
    {
      foreach( var item in items )
      {
        m_lookup.Add( item.ResultPropertyName, item );
      }
    }

    private void RemoveStatCellConfigurations( IEnumerable<StatCellConfiguration> items )
    {
      foreach( var item in items )
      {
        m_lookup.Remove( item.ResultPropertyName );
      }
    }

    /// <summary>
    /// Rebuilds the lookup from the current items. After Clear the list is empty, so the lookup
    /// ends up empty too.
    /// </summary>
    private void ResetStatCellConfigurations()
    {
      m_lookup.Clear();
      this.AddStatCellConfigurations( this );
    }
  }
}
