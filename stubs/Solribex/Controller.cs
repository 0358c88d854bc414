// Stand-in (see Core.cs): Solribex's model controller: a model type's information, its in-memory items and their
// create/update/delete, and the item wrappers the views edit.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Solribex.VirtualizingCollection;
using Solribex.VirtualizingCollection.Interfaces;

namespace Solribex.Controller
{
  public enum EnumViewModelActionType
  {
    View,
    Details,
    Edit,
    Insert,
    Update
  }

  public delegate void SelectedModelRemovedEventHandler( object sender );

  public delegate void CancelOrConfirmEditModelEventHandler( object sender );

  public interface IBaseItemWrapper
  {
    object ModelInstance { get; set; }
  }

  /// <summary>An item being edited: its model, the model as it was, and the clone the edits go to.</summary>
  public interface IEditableItemWrapper : IBaseItemWrapper
  {
    object OriginalInstance { get; }

    object ClonedInstance { get; }

    bool IsNew { get; }

    bool IsEdit { get; set; }

    void DisposeClone();

    void HideButtons();

    void UnregisterOnPropertyChanged( PropertyChangedEventHandler handler );
  }

  /// <summary>
  /// A model type: its name, type and items, kept in memory; tells its views when an item is
  /// removed and when an edit is confirmed or cancelled. DeviceTarget is the device the program's
  /// attributes are read for.
  /// </summary>
  public abstract class ModelInfo : SpecializedNotifyPropertyChanged
  {
    private event SelectedModelRemovedEventHandler SelectedModelRemoved;
    private event CancelOrConfirmEditModelEventHandler CancelOrConfirmEditModel;

    public static string DeviceTarget { get; set; }

    public string ModelName { get; set; }

    public abstract Type ModelType { get; }

    public abstract bool Insert( object model );

    public abstract bool Update( object model );

    public abstract bool Delete( object model );

    /// <summary>Takes the item out of the views (after a delete): its views close.</summary>
    public void RemoveItemFromList( object model )
    {
      if( this.SelectedModelRemoved != null )
        this.SelectedModelRemoved( model );
    }

    /// <summary>Loads the items (kept in memory here: tells the tree they are there).</summary>
    public void PopulateItems()
    {
      this.SetChanged( "Items" );
    }

    public void RegisterOnSelectedModelRemoved( SelectedModelRemovedEventHandler handler )
    {
      this.SelectedModelRemoved -= handler;
      this.SelectedModelRemoved += handler;
    }

    public void RegisterOnCancelOrConfirmEditModel( CancelOrConfirmEditModelEventHandler handler )
    {
      this.CancelOrConfirmEditModel -= handler;
      this.CancelOrConfirmEditModel += handler;
    }

    protected void OnCancelOrConfirmEditModel( object model )
    {
      if( this.CancelOrConfirmEditModel != null )
        this.CancelOrConfirmEditModel( model );
    }

    public ModelInfo Parent { get; set; }

    public abstract IItemsProviderBase GetItemsProvider();

    /// <summary>The models tree shows a model type by its name.</summary>
    public override string ToString()
    {
      return this.ModelName;
    }

    public ModelInfo GetParentInfoByType( Type modelType )
    {
      for( ModelInfo info = this; info != null; info = info.Parent )
        if( info.ModelType == modelType )
          return info;
      return null;
    }
  }

  public class ModelInfo<TModel, TModelKey> : ModelInfo where TModel : class, new()
  {
    public ModelInfo()
    {
      this.Items = new ObservableCollection<TModel>();
    }

    public ObservableCollection<TModel> Items { get; private set; }

    public override Type ModelType
    {
      get { return typeof( TModel ); }
    }

    public override bool Insert( object model )
    {
      TModel item = Unwrap( model );
      if( item == null || this.Items.Contains( item ) )
        return false;
      this.Items.Add( item );
      this.SetChanged( "ItemAdded" );
      return true;
    }

    /// <summary>Puts the edited model in place of the item equal to it (IEquatable on the key type), or of the same instance.</summary>
    public override bool Update( object model )
    {
      TModel item = Unwrap( model );
      if( item == null )
        return false;
      int index = this.Items.IndexOf( this.Items.FirstOrDefault( existing => object.ReferenceEquals( existing, item ) || existing.Equals( item ) ) );
      if( index < 0 )
        return false;
      this.Items[ index ] = item;
      this.SetChanged( "ItemUpdated" );
      this.OnCancelOrConfirmEditModel( item );
      return true;
    }

    public override bool Delete( object model )
    {
      TModel item = Unwrap( model );
      bool removed = ( item != null ) && this.Items.Remove( item );
      if( removed )
        this.SetChanged( "ItemRemoved" );
      return removed;
    }

    private static TModel Unwrap( object model )
    {
      IBaseItemWrapper wrapper = model as IBaseItemWrapper;
      return ( ( wrapper != null ) ? wrapper.ModelInstance : model ) as TModel;
    }

    /// <summary>A provider over the items as they are at each read, so a reloaded grid shows added, changed and removed items.</summary>
    public override IItemsProviderBase GetItemsProvider()
    {
      return new LiveItemsProvider( this.Items );
    }

    /// <summary>Wraps the model info's items at each read, keeping the wrapper of an item that is still there.</summary>
    private class LiveItemsProvider : ItemsProvider<EditableItemWrapper<TModel>>
    {
      private readonly IList<TModel> m_models;

      public LiveItemsProvider( IList<TModel> models )
      {
        m_models = models;
      }

      private void Refresh()
      {
        this.Items = m_models.Select( model => _items.FirstOrDefault( wrapper => object.ReferenceEquals( wrapper.ModelInstance, model ) ) ?? new EditableItemWrapper<TModel>( model ) ).ToList();
      }

      protected override IEnumerable<EditableItemWrapper<TModel>> Query()
      {
        this.Refresh();
        return base.Query();
      }

      public override System.Collections.IEnumerable Distinct( string propertyName, Type foreignType, Type unitType )
      {
        this.Refresh();
        return base.Distinct( propertyName, foreignType, unitType );
      }
    }
  }

  public class BaseItemWrapper<T> : SpecializedNotifyPropertyChanged, IBaseItemWrapper where T : class
  {
    private T m_modelInstance;

    public BaseItemWrapper( T modelInstance )
    {
      m_modelInstance = modelInstance;
    }

    /// <summary>Whether the item's action buttons show (the views bind to it).</summary>
    public bool AreButtonsVisible { get; private set; }

    public bool IsModelInstanceNullOrEmpty
    {
      get { return m_modelInstance == null; }
    }

    public void ShowButtons()
    {
      this.AreButtonsVisible = true;
      this.SetChanged( "AreButtonsVisible" );
    }

    public void HideButtons()
    {
      this.AreButtonsVisible = false;
      this.SetChanged( "AreButtonsVisible" );
    }

    public T ModelInstance
    {
      get { return m_modelInstance; }
      set { m_modelInstance = value; this.SetChanged( "ModelInstance" ); }
    }

    object IBaseItemWrapper.ModelInstance
    {
      get { return m_modelInstance; }
      set { this.ModelInstance = ( T )value; }
    }
  }

  /// <summary>An item being edited: the edits go to a clone of the model (ClonedInstance) until they are confirmed.</summary>
  public class EditableItemWrapper<T> : BaseItemWrapper<T>, IEditableItemWrapper where T : class
  {
    private T m_clone;

    public EditableItemWrapper( T modelInstance )
      : this( modelInstance, false, false )
    {
    }

    public EditableItemWrapper( T modelInstance, bool isNew, bool isEdit )
      : base( modelInstance )
    {
      this.IsNew = isNew;
      this.IsEdit = isEdit;
      this.IsLoaded = modelInstance != null;
    }

    public bool IsNew { get; set; }

    public bool IsEdit { get; set; }

    public bool IsLoaded { get; set; }

    public object OriginalInstance
    {
      get { return this.ModelInstance; }
    }

    public object ClonedInstance
    {
      get
      {
        if( m_clone == null && this.ModelInstance is ICloneable )
          m_clone = ( T )( ( ICloneable )this.ModelInstance ).Clone();
        return m_clone ?? this.ModelInstance;
      }
    }

    public void DisposeClone()
    {
      IDisposable disposable = m_clone as IDisposable;
      m_clone = null;
      if( disposable != null )
        disposable.Dispose();
    }

    /// <summary>The model takes the confirmed clone.</summary>
    public void RefreshModelInstance()
    {
      if( m_clone != null )
        this.ModelInstance = m_clone;
      m_clone = null;
    }
  }
}
