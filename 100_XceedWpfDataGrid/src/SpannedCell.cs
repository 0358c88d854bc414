/*
 * Shows one piece of content across several grid cells. SpannedCell keeps a Set of
 * SpannedCellFragment objects, each wrapping a Cell, and listens to that set and to its
 * ISpannedCellConfiguration through WPF weak event managers. A change to the set re-picks the
 * parent cell and re-coerces Visibility, which stays Collapsed until at least two fragments exist.
 * A change to the configuration copies its template, selector, string format and alignments onto
 * the inherited ContentControl properties. The constructor assigns the set, and that assignment is
 * what attaches the collection listener.
 */
using Xceed.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;
using Collections = System.Collections;

namespace Xceed.Wpf.DataGrid {
  public class SpannedCell : ContentControl, IWeakEventListener {
    /// <summary>
    /// Hash-based set that raises CollectionChanged only when its contents really change: adding a
    /// duplicate, removing a missing item or clearing an empty set raises nothing.
    /// </summary>
    private sealed class Set<T> : ICollection<T>, INotifyCollectionChanged {
      private readonly HashSet<T> m_collection = new HashSet<T>();

      #region INotifyCollectionChanged Implementation
      public event NotifyCollectionChangedEventHandler CollectionChanged;
      private void OnCollectionChanged( NotifyCollectionChangedEventArgs e ) {
        // Copies the handler into a local first, so a subscriber removed between the null check
        // and the call cannot cause a null invocation.
        var collectionChanged = this.CollectionChanged;
        if( collectionChanged == null )
          return;

        collectionChanged( this, e );
      }
      #endregion

      #region ICollection<T> Members

      public int Count {
        get {
          return m_collection.Count;
        }
      }

      bool ICollection<T>.IsReadOnly {
        get {
          return false;
        }
      }

      public void Add( T item ) {
        if( m_collection.Add( item ) )
          this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, item ) );
      }

      /// <summary>
      /// Clearing reports a single Reset rather than one Remove per item, so listeners must re-read
      /// the whole set.
      /// </summary>
      public void Clear() {
        if( m_collection.Count > 0 ) {
          m_collection.Clear();
          this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
        }
      }

      public bool Contains( T item ) {
        return m_collection.Contains( item );
      }

      public void CopyTo( T[] array, int arrayIndex ) {
        m_collection.CopyTo( array, arrayIndex );
      }

      public bool Remove( T item ) {
        if( m_collection.Remove( item ) ) {
          this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, item ) );
          return true;
        }
        return false;
      }

      #endregion

      #region IEnumerable<T> Members

      /// <summary>
      /// Items come back in whatever order the HashSet yields, with no promised order, which
      /// decides which fragment UpdateParentCell treats as first.
      /// </summary>
      public IEnumerator<T> GetEnumerator() {
        return m_collection.GetEnumerator();
      }

      #endregion

      #region IEnumerable Members

      Collections.IEnumerator Collections.IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
      }

      #endregion

    }
    /// <summary>
    /// Registers the properties once per type. Fragments is read-only and can be written only
    /// through the private key, and its change callback rewires listeners. The Visibility override
    /// adds CoerceVisibility so the fragment count can force Collapsed.
    /// </summary>
    static SpannedCell() {
      RowContainerStyleProperty = DependencyProperty.Register( "RowContainerStyle", typeof( Style ), typeof( SpannedCell ),
        new FrameworkPropertyMetadata( null ) );

      CellContainerStyleProperty = DependencyProperty.Register( "CellContainerStyle", typeof( Style ), typeof( SpannedCell ),
        new FrameworkPropertyMetadata( null ) );

      FragmentsPropertyKey = DependencyProperty.RegisterReadOnly( "Fragments", typeof( ICollection<SpannedCellFragment> ), typeof( SpannedCell ), 
                        new FrameworkPropertyMetadata( null, new PropertyChangedCallback( SpannedCell.OnFragmentsChanged ) ) );
      FragmentsProperty = SpannedCell.FragmentsPropertyKey.DependencyProperty;

      SpannedCell.ConfigurationProperty = DependencyProperty.Register( "Configuration", typeof( ISpannedCellConfiguration ), typeof( SpannedCell ),
        new FrameworkPropertyMetadata( SpannedCell.OnConfigurationChanged ) );

      UIElement.VisibilityProperty.OverrideMetadata( typeof( SpannedCell ), new FrameworkPropertyMetadata( null, SpannedCell.CoerceVisibility ) );
    }

    /// <summary>
    /// Assigning the set here runs OnFragmentsChanged, which subscribes this cell to it and, with
    /// no fragments yet, clears any parent cell.
    /// </summary>
    public SpannedCell() {
      this.Fragments = new Set<SpannedCellFragment>();
    }

    public Style RowContainerStyle {
      get {
        return (Style)this.GetValue( RowContainerStyleProperty );
      }
      set {
        this.SetValue( RowContainerStyleProperty, value );
      }
    }

    public Style CellContainerStyle {
      get {
        return (Style)this.GetValue( CellContainerStyleProperty );
      }
      set {
        this.SetValue( CellContainerStyleProperty, value );
      }
    }

    /// <summary>
    /// Within this class only the constructor assigns it. Callers change the fragments by mutating
    /// the returned set, which raises the weak events handled below.
    /// </summary>
    internal ICollection<SpannedCellFragment> Fragments {
      get {
        return ( ICollection<SpannedCellFragment> )this.GetValue( FragmentsProperty );
      }
      private set {
        this.SetValue( FragmentsPropertyKey, value );
      }
    }

    /// <summary>
    /// Moves the weak collection listener from the old set to the new one, then recomputes the
    /// parent cell. A value that does not implement INotifyCollectionChanged is simply not
    /// observed.
    /// </summary>
    private static void OnFragmentsChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e ) {
      var spannedCell = sender as SpannedCell;
      if( spannedCell != null ) {
        var oldCollection = e.OldValue as INotifyCollectionChanged;
        if( oldCollection != null ) {
          CollectionChangedEventManager.RemoveListener( oldCollection, spannedCell );
        }

        var newCollection = e.NewValue as INotifyCollectionChanged;
        if( newCollection != null ) {
          CollectionChangedEventManager.AddListener( newCollection, spannedCell );
        }
        spannedCell.UpdateParentCell();
      }
    }

    internal ISpannedCellConfiguration Configuration {
      get {
        return ( ISpannedCellConfiguration )this.GetValue( ConfigurationProperty );
      }
      set {
        this.SetValue( ConfigurationProperty, value );
      }
    }

    /// <summary>
    /// Passing String.Empty to PropertyChangedEventManager subscribes to every property of the
    /// configuration, so any change re-runs ApplyConfiguration. A null new configuration clears all
    /// applied values.
    /// </summary>
    private static void OnConfigurationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e ) {
      var spannedCell = sender as SpannedCell;
      if( spannedCell != null ) {
        var oldConfiguration = ( ISpannedCellConfiguration )e.OldValue;
        var newConfiguration = ( ISpannedCellConfiguration )e.NewValue;

        if( oldConfiguration != null ) {
          PropertyChangedEventManager.RemoveListener( oldConfiguration, spannedCell, String.Empty );
        }

        if( newConfiguration != null ) {
          PropertyChangedEventManager.AddListener( newConfiguration, spannedCell, String.Empty );
        }

        spannedCell.ApplyConfiguration( newConfiguration );
      }
    }

    /// <summary>
    /// Lets the view choose the default style key for SpannedCell; subclasses can override it.
    /// </summary>
    protected internal virtual void PrepareDefaultStyleKey( ViewBase view ) {
      ViewBase.SetDefaultStyleKey( this, view, typeof( SpannedCell ), DefaultStyleKeyProperty );
    }

    /// <summary>
    /// Forces Collapsed when the set is missing or holds zero or one fragment. For example, with
    /// three fragments the requested visibility passes through unchanged.
    /// </summary>
    private static object CoerceVisibility( DependencyObject sender, object baseValue ) {
      var spannedCell = sender as SpannedCell;
      if( spannedCell != null ) {
        var fragments = spannedCell.Fragments;
        if( ( fragments == null ) || ( fragments.Count <= 1 ) )
          return Visibility.Collapsed;
      }

      return baseValue;
    }

    /// <summary>
    /// Keeps the current parent cell if it belongs to any fragment; otherwise it adopts the cell of
    /// the first fragment enumerated, or clears the parent when there are none. Example: parent A
    /// with fragments {B, A} returns early at A, while parent A with fragments {B, C} becomes
    /// whichever of B and C the set yields first.
    /// </summary>
    private void UpdateParentCell() {
      var fragments = this.Fragments;

      var parentCell = Cell.GetParentCell( this );

      Cell cell = null;
      if( fragments != null ) {
        foreach( var fragment in fragments ) {
          var newParentCell = fragment.Cell;

          // Returning here skips the assignment below, so a parent that is still among the
          // fragments is never replaced.
          if( parentCell == newParentCell )
            return;

          if( cell == null ) {
            cell = newParentCell;
          }
        }
      }

      if( cell != null ) {
        Cell.SetParentCell( this, cell );
      } else {
        Cell.ClearParentCell( this );
      }
    }

    /// <summary>
    /// Each of the five values is set locally when the configuration provides it and cleared
    /// otherwise. A removed or null setting therefore falls back to the style or inherited value
    /// rather than keeping the last one applied.
    /// </summary>
    private void ApplyConfiguration( ISpannedCellConfiguration configuration ) {
      DataTemplate contentTemplate = null;
      DataTemplateSelector contentTemplateSelector = null;
      string contentStringFormat = null;
      HorizontalAlignment? horizontalContentAlignment = null;
      VerticalAlignment? verticalContentAlignment = null;

      if( configuration != null ) {
        contentTemplate = configuration.ContentTemplate;
        contentTemplateSelector = configuration.ContentTemplateSelector;
        contentStringFormat = configuration.ContentStringFormat;
        horizontalContentAlignment = configuration.HorizontalContentAlignment;
        verticalContentAlignment = configuration.VerticalContentAlignment;
      }

      if( contentTemplate != null ) {
        this.ContentTemplate = contentTemplate;
      } else {
        this.ClearValue( ContentTemplateProperty );
      }

      if( contentTemplateSelector != null ) {
        this.ContentTemplateSelector = contentTemplateSelector;
      } else {
        this.ClearValue( ContentTemplateSelectorProperty );
      }

      if( contentStringFormat != null ) {
        this.ContentStringFormat = contentStringFormat;
      } else {
        this.ClearValue( ContentStringFormatProperty );
      }

      if( horizontalContentAlignment != null ) {
        // The null check above guarantees a value, so this always returns the configured
        // alignment.
        var value = horizontalContentAlignment.GetValueOrDefault();
        this.HorizontalContentAlignment = value;
      } else {
        this.ClearValue( HorizontalContentAlignmentProperty );
      }

      if( verticalContentAlignment != null ) {
        var value = verticalContentAlignment.GetValueOrDefault();
        this.VerticalContentAlignment = value;
      } else {
        this.ClearValue( VerticalContentAlignmentProperty );
      }
    }

    /// <summary>
    /// Ignores which property changed and reapplies the whole configuration.
    /// </summary>
    private void OnConfigurationPropertyChanged( object sender, PropertyChangedEventArgs e ) {
      this.ApplyConfiguration( this.Configuration );
    }

    /// <summary>
    /// Both the parent cell and the visibility depend on the fragments, so each collection change
    /// refreshes both.
    /// </summary>
    private void OnFragmentsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e ) {
      this.UpdateParentCell();
      this.CoerceValue( VisibilityProperty );
    }

    #region IWeakEventListener Members

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e ) {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    /// <summary>
    /// Dispatches by manager type and ignores events whose sender is no longer the current
    /// configuration or fragment set, as can happen after a replacement. Both known managers report
    /// handled even for such a stale sender; any other manager returns false.
    /// </summary>
    private bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e ) {

      if( typeof( PropertyChangedEventManager ) == managerType ) {

        var config = this.Configuration;

        if( sender == config ) {
          this.OnConfigurationPropertyChanged( sender, ( PropertyChangedEventArgs )e );
        }

      } else if( typeof( CollectionChangedEventManager ) == managerType ) {

        var fragments = this.Fragments;

        if( sender == fragments ) {
          this.OnFragmentsCollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
        }

      } else {
        return false;
      }

      return true;
    }

    #endregion

    /// <summary>
    /// Dependency property identifiers, assigned by the static constructor.
    /// </summary>
    static public readonly DependencyProperty RowContainerStyleProperty;
    static public readonly DependencyProperty CellContainerStyleProperty;
    static private readonly DependencyPropertyKey FragmentsPropertyKey;

    /// <summary>
    /// Read-side identifier of the read-only Fragments property; only FragmentsPropertyKey can set
    /// its value.
    /// </summary>
    static internal readonly DependencyProperty FragmentsProperty;
    static internal readonly DependencyProperty ConfigurationProperty;
  }
}
