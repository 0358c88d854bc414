// Stand-in (see Core.cs): Solribex's model controller: a model type's information, its in-memory items and their
// create/update/delete, and the item wrappers the views edit.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Solribex.VirtualizingCollection;

namespace Solribex.Controller
{
  public interface IBaseItemWrapper
  {
    object ModelInstance { get; }
  }

  /// <summary>A model type: its name, type, device target and items, kept in memory.</summary>
  public abstract class ModelInfo : SpecializedNotifyPropertyChanged
  {
    public string ModelName { get; set; }

    public abstract Type ModelType { get; }

    public string DeviceTarget { get; set; }

    public ModelInfo Parent { get; set; }

    public abstract IItemsProviderBase GetItemsProvider();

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

    public override IItemsProviderBase GetItemsProvider()
    {
      return new ItemsProvider<EditableItemWrapper<TModel>>( this.Items.Select( model => new EditableItemWrapper<TModel>( model ) ) );
    }
  }

  public class BaseItemWrapper<T> : SpecializedNotifyPropertyChanged, IBaseItemWrapper where T : class
  {
    private T m_modelInstance;

    public BaseItemWrapper( T modelInstance )
    {
      m_modelInstance = modelInstance;
    }

    public T ModelInstance
    {
      get { return m_modelInstance; }
      set { m_modelInstance = value; this.SetChanged( "ModelInstance" ); }
    }

    object IBaseItemWrapper.ModelInstance
    {
      get { return m_modelInstance; }
    }
  }

  public class EditableItemWrapper<T> : BaseItemWrapper<T> where T : class
  {
    public EditableItemWrapper( T modelInstance )
      : base( modelInstance )
    {
    }

    public bool IsEdit { get; set; }
  }
}
