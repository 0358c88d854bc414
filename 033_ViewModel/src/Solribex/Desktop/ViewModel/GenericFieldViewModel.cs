/*
 * Builds an editable WPF form for one model at runtime: properties carrying DisplayAttribute are
 * grouped into expandable CategoryControl sections, each holding a Grid of Titled* controls chosen
 * from the property's ColumnAttribute and bound to the selected model. Association properties
 * become TitledForeignKeyComboBox pickers, and InitializeFields registers each dependent picker's
 * UpdatedDependencyModelInfo with the pickers it depends on. After the fields are built, a
 * background thread initializes the association converters and posts back to the dispatcher to
 * hide the loading adorner, while CreateModelGrid puts the categories under an action bar and the
 * view's Content is set once Loaded fires. The class also relays removal of the selected item, and
 * cancel or confirm of a new item, from the ModelInfo to its own listeners, and refreshes the
 * wrapped instance when the ModelInfo reports an added or updated item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

using Solribex.Controller;
using Solribex.Data;
using Solribex.Desktop.Controls;
using Solribex.Desktop.Controls.Converter;
using Solribex.Desktop.Controls.Helpers;
using Solribex.Desktop.Controls.Interfaces;
using Solribex.Desktop.Controls.Validation;
using Solribex.Desktop.ViewModel.Helpers;
using Solribex.Internationalization;
using Solribex.Reflection;
using Solribex.UI;
using Solribex.VirtualizingCollection.Interfaces;

namespace Solribex.Desktop.ViewModel
{
    /// <summary>
    /// TModel must derive from TModelKey, and the refresh and removal paths cast instances to
    /// IEquatable&lt;TModelKey&gt; and IEquatable&lt;TModel&gt;, so a model that implements neither
    /// makes those casts throw InvalidCastException.
    /// </summary>
    public class GenericFieldViewModel<TModel, TModelKey> : EditableViewModel<TModel, TModelKey>, IGenericFieldViewModel where TModel : class, TModelKey, new() where TModelKey : class, ICloneable, IDisposable, System.Runtime.Serialization.ISerializable, DbReadable, new()
    {
        /// <summary>
        /// These three are built by CreateModelGrid and stay null until it runs; InitializeFields
        /// calls it only when addForeignKeys is true and at least one DisplayAttribute property is
        /// found.
        /// </summary>
        private Grid                        _oModelGrid;
        private ScrollViewer                _oModelScrollViewer;
        private FieldViewActions            _oModelActions;

        /// <summary>
        /// One entry per category built by InitializeFields; the inner dictionary maps a grid row
        /// index to the controls placed on that row, in the order they were added, and both the
        /// column rebalancing and the Loaded validation walk it.
        /// </summary>
        protected Dictionary<CategoryControl, Dictionary<int, List<Control>>> _lGridChildren = new Dictionary<CategoryControl, Dictionary<int, List<Control>>>();
        /// <summary>
        /// Property names that InitializeFields skips; filled without duplicates by
        /// AddPropertyToExclude.
        /// </summary>
        private List<string>                _lPropertiesToExclude = new List<string>();
        /// <summary>
        /// One converter per association property whose unit type has a parent ModelInfo;
        /// DoItemInitialization calls Init on each of them off the UI thread.
        /// </summary>
        private List<ModelAssociationConverter> _lModelAssociationConverter = new List<ModelAssociationConverter>();

        /// <summary>
        /// A new thread is created by every InitializeFields call that gets past its early return.
        /// </summary>
        private Thread                      _tItemInitialization;

        #region ViewModel implementation

        public Grid ModelGrid
        {
            get { return _oModelGrid; }
            // The setter raises no change notification, and CreateModelGrid replaces the grid with
            // a new one each time it runs.
            set { _oModelGrid = value; }
        }

        public ScrollViewer ModelScrollViewer
        {
            get { return _oModelScrollViewer; }
        }

        public FieldViewActions ModelActions
        {
            get { return _oModelActions; }
        }

        public Dictionary<CategoryControl, Dictionary<int, List<Control>>> GridChildren
        {
            get { return _lGridChildren; }
            set
            {
                // Notifies only when a different dictionary reference is assigned; changing the
                // contents of the current one raises nothing.
                if (_lGridChildren != value)
                {
                    _lGridChildren = value;
                    SetChanged("GridChildren");
                }
            }
        }
        #endregion

        #region SelectedModelRemovedEvent
        /// <summary>
        /// Private, so handlers can only be added through RegisterOnSelectedModelRemoved, which
        /// filters out duplicates.
        /// </summary>
        private event SelectedModelRemovedEventHandler SelectedModelRemovedEvent;

        public void OnSelectedModelRemoved(Object sender)
        {
            if (SelectedModelRemovedEvent != null)
                SelectedModelRemovedEvent(sender);
        }

        public void RegisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler)
        {
            // Adds the handler only when no delegate with the same method and target is already in
            // the list, so registering the same handler twice leaves a single entry.
            if (SelectedModelRemovedEvent == null)
                SelectedModelRemovedEvent += handler;
            else if (IsNotSelectedModelRemovedHandlerRegistered(handler))
                SelectedModelRemovedEvent += handler;
        }

        public void UnregisterOnSelectedModelRemoved(SelectedModelRemovedEventHandler handler)
        {
            // Matches on method and target rather than on delegate reference, so a handler created
            // anew for the same method still matches; GetInvocationList returns an array snapshot,
            // so removing inside the loop does not disturb the enumeration.
            if (SelectedModelRemovedEvent != null)
                foreach (Delegate eDelegate in SelectedModelRemovedEvent.GetInvocationList())
                    if (eDelegate.Method == handler.Method && eDelegate.Target == handler.Target)
                        SelectedModelRemovedEvent -= handler;
        }

        /// <summary>
        /// Returns true when there are no handlers or none has the same method and target.
        /// </summary>
        public Boolean IsNotSelectedModelRemovedHandlerRegistered(SelectedModelRemovedEventHandler handler)
        {
            if (SelectedModelRemovedEvent != null)
                foreach (Delegate eDelegate in SelectedModelRemovedEvent.GetInvocationList())
                    if (eDelegate.Method == handler.Method && eDelegate.Target == handler.Target)
                        return false;

            return true;
        }
        #endregion

        #region Constructor
        public GenericFieldViewModel()
            : base()
        {
 	        // This constructor only builds the fields and registers with no ModelInfo.
 	        InitializeFields();
        }
        public GenericFieldViewModel(ModelInfo selectedModelInfo)
            : base(selectedModelInfo)
        {
 	        InitializeFields();

            //  Gets notified when an item is removed from the parent VirtualizingCollection
            selectedModelInfo.RegisterOnSelectedModelRemoved(BaseViewModel_SelectedModelRemovedEvent);
        }

        public GenericFieldViewModel(ModelInfo selectedModelInfo, TModel selectedModel) :
            base(selectedModelInfo, selectedModel)
        {
 	        InitializeFields();

            //  Gets notified when an item is removed from the parent VirtualizingCollection
            selectedModelInfo.RegisterOnSelectedModelRemoved(BaseViewModel_SelectedModelRemovedEvent);
        }
        
        public GenericFieldViewModel(Boolean isNew, Boolean isEdit) : base(isNew, isEdit)
        {
            // Replaces the three collections with empty ones right before InitializeFields fills
            // them.
            _lGridChildren = new Dictionary<CategoryControl, Dictionary<int, List<Control>>>();
            _lPropertiesToExclude = new List<string>();
            _lModelAssociationConverter = new List<ModelAssociationConverter>();
            InitializeFields();
            // SelectedModelInfo here is whatever the base constructor set; nothing is registered
            // when it is null.
            if (SelectedModelInfo != null)
                SelectedModelInfo.RegisterOnCancelOrConfirmEditModel(BaseViewModel_CancelOrConfirmEditModelEvent);
        }

        public GenericFieldViewModel(ModelInfo selectedModelInfo, TModel selectedModel, Boolean isNew, Boolean isEdit)
            : base(selectedModelInfo, selectedModel, isNew, isEdit)
        {
 	        InitializeFields();

            // New items listen for cancel or confirm of the edit, existing items for their
            // removal; with a null ModelInfo the fields are still built but nothing is registered.
            if (selectedModelInfo != null)
                if (isNew) // if its a new model
                    selectedModelInfo.RegisterOnCancelOrConfirmEditModel(BaseViewModel_CancelOrConfirmEditModelEvent);
                else // if not
                    //  Gets notified when an item is removed from the parent VirtualizingCollection
                    selectedModelInfo.RegisterOnSelectedModelRemoved(BaseViewModel_SelectedModelRemovedEvent);
        }
        #endregion

        #region ViewModel_PropertyChanged
        public override void ViewModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Hierarchy changes are dropped here, before either the refresh or the base handler
            // sees them.
            if (e.PropertyName == "HasParents" || e.PropertyName == "Parents" || e.PropertyName == "HasChildren" || e.PropertyName == "Children")
                return;

            // Only notifications from a ModelInfo whose ModelType is exactly TModel trigger a
            // refresh; every other sender goes to the base handler.
            if (sender is ModelInfo && ((sender as ModelInfo).ModelType == typeof(TModel)))
            {
                // Dispatcher.FromThread returns null when the current thread has no dispatcher,
                // and then the refresh is posted to this view model's dispatcher; when it has one,
                // the refresh runs directly and is posted again asynchronously only if it throws
                // InvalidOperationException, which WPF raises on access from a thread that does
                // not own an object.
                if (System.Windows.Threading.Dispatcher.FromThread(System.Threading.Thread.CurrentThread) != null)
                    try { ExecuteRefreshSelectedModel(e.PropertyName); }
                    catch (InvalidOperationException)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() => ExecuteRefreshSelectedModel(e.PropertyName)));
                    }
                else
                    this.Dispatcher.BeginInvoke((Action)(() => ExecuteRefreshSelectedModel(e.PropertyName)));
            }
            else
                base.ViewModel_PropertyChanged(sender, e);
        }
        #endregion

        /// <summary>
        /// The action is the property name from the change notification; only ItemAdded and
        /// ItemUpdated do anything, and nothing happens while SelectedModel is null.
        /// </summary>
        public void ExecuteRefreshSelectedModel(String action)
        {
            if (SelectedModel != null)
            {
                if (action == "ItemAdded")
                {
                    // Replaces the wrapped instance with its Clone and then raises a SelectedModel
                    // change so bindings read it again.
                    SelectedModel.ModelInstance = SelectedModel.ModelInstance.Clone() as TModel;
                    SetChanged("SelectedModel");
                }
                else if (action == "ItemUpdated")
                {
                    // Matches by TModelKey equality, so the updated item is found even though it
                    // is a different object from the wrapped one; FirstOrDefault yields null when
                    // no item matches, and that null is what CreateItemWrapper receives.
                    TModel oUpdatedItem = SelectedModelInfo.Items.FirstOrDefault(oItem => ((IEquatable<TModelKey>)oItem).Equals(SelectedModel.ModelInstance));
                    
                    CreateItemWrapper(oUpdatedItem);

                    SetChanged("SelectedModel");
                }
            }
        }
        #region DeleteExecute
        public override Boolean DeleteModel()
        {
            // Listeners are told only after the base delete reports success; a failed delete
            // leaves them untouched.
            Boolean success = base.DeleteModel();

            if (success)
                OnSelectedModelRemoved(this);

            return success;
        }
        #endregion

        #region DeleteEvent
        /// <summary>
        /// Relays a removal only when the removed object has exactly the runtime type of
        /// EditableModel.ClonedInstance and equals it, so removals of other items from the same
        /// collection are ignored; the type check runs before the casts so they cannot fail on a
        /// different type.
        /// </summary>
        protected void BaseViewModel_SelectedModelRemovedEvent(Object sender)
        {
            if (SelectedModel != null)
                if (EditableModel.ClonedInstance != null)
                    if (EditableModel.ClonedInstance.GetType() == sender.GetType())
                        if (((IEquatable<TModel>)EditableModel.ClonedInstance).Equals((TModel)sender))
                            OnSelectedModelRemoved(this); 
        }
        /// <summary>
        /// Passes this view model on to the listeners in place of the original sender.
        /// </summary>
        protected void BaseViewModel_CancelOrConfirmEditModelEvent(Object sender)
        {
            OnCancelOrConfirmEditModel(this);
        }
        #endregion

        #region Init
        /// <summary>
        /// Affects only fields built by a later InitializeFields call; a name already in the list
        /// is not added twice.
        /// </summary>
        protected void AddPropertyToExclude(String propertyName)
        {
            if (!_lPropertiesToExclude.Contains(propertyName))
                _lPropertiesToExclude.Add(propertyName);
        }

        /// <summary>
        /// Reads SelectedModel, EditableModel and SelectedModelInfo, so all three must be set when
        /// it runs; each call adds new categories to _lGridChildren next to any already there. With
        /// addForeignKeys false, categories that begin with an association column are left out and
        /// CreateModelGrid is not called.
        /// </summary>
        public virtual void InitializeFields(Boolean addForeignKeys = true)
        {
            // Set to true when some category's last property produced a control; the rebalancing
            // and dependency wiring below run only in that case.
            Boolean bLastCategory = false;

            IEnumerable<IGrouping<String, PropertyInfoAndAttribute<DisplayAttribute>>> oModelProperties = null;

            // New models show only writable properties. Ordering before grouping matters: GroupBy
            // keeps groups in order of first appearance and elements in source order, so Orders 1
            // in group A, 2 in B and 3 in A give section A with fields 1 and 3, then section B
            // with field 2.
            if (EditableModel.IsNew)
                oModelProperties = AttributeExplorer.QueryProperties<DisplayAttribute>(SelectedModel.GetType())
                    .Where(oItem => oItem.Property.CanWrite)
                    .OrderBy(oItem => oItem.Attribute.Order)
                    .GroupBy(oItem => oItem.Attribute.GetLocalizedGroupName());
            else
                oModelProperties = AttributeExplorer.QueryProperties<DisplayAttribute>(SelectedModel.GetType())
                    .OrderBy(oItem => oItem.Attribute.Order)
                    .GroupBy(oItem => oItem.Attribute.GetLocalizedGroupName());

            // With no properties the method returns before any category, thread or grid is
            // created, so ModelGrid keeps its previous value.
            if (oModelProperties.Count() == 0)
                return;

            // dUnitTypesAndReferences maps a unit type to the first picker built for it.
            Dictionary<Type, TitledForeignKeyComboBox>                                              dUnitTypesAndReferences     = new Dictionary<Type, TitledForeignKeyComboBox>();
            // Unit or foreign type mapped to the listening pickers that receive dependency
            // ModelInfos during the wiring at the end.
            Dictionary<Type, List<TitledForeignKeyComboBox>>                                        dUpdatedDependencies        = new Dictionary<Type, List<TitledForeignKeyComboBox>>();
            // Type mapped to the source pickers with which the listening pickers of the same type
            // register their UpdatedDependencyModelInfo handler.
            Dictionary<Type, List<TitledForeignKeyComboBox>>                                        dForeignTypesAndReferences  = new Dictionary<Type, List<TitledForeignKeyComboBox>>();
            // Type mapped to (parent ModelInfo, property name) pairs that are handed through
            // AddDependencyModelInfo to the listening pickers of the same type.
            Dictionary<Type, List<KeyValuePair<ModelInfo, String>>>                                dDependencies               = new Dictionary<Type, List<KeyValuePair<ModelInfo, String>>>();

            foreach (IGrouping<String, PropertyInfoAndAttribute<DisplayAttribute>> oModelPropertiesCategory in oModelProperties)
            {
                #region foreach category
                // Materialized once so the loop can index it and compare against its Count.
                List<PropertyInfoAndAttribute<DisplayAttribute>> oModelPropertiesCategoryList = oModelPropertiesCategory.ToList();

                // Only the first property of the category is checked; when it is an association
                // column the whole category is skipped, even if its later properties are plain
                // columns.
                if (!addForeignKeys && oModelPropertiesCategoryList.Count > 0 && oModelPropertiesCategoryList[0] != null)
                {
                    PropertyInfoAndAttribute<ColumnAttribute>   oModelPropertyColumn = AttributeExplorer.QueryPropertyByName<ColumnAttribute>(SelectedModelInfo.ModelType, oModelPropertiesCategoryList[0].Property.Name);

                    if (oModelPropertyColumn != null)
                        if (AttributeExplorer.QueryFirstOrNullByTarget<AssociationAttribute>(oModelPropertyColumn.Property, ModelInfo.DeviceTarget) != null)
                            continue;
                }

                // Each section starts expanded and is titled with the group key, which is the
                // localized group name.
                CategoryControl             oFieldCategory  = new CategoryControl()
                                            {
                                                IsExpanded      = true,
                                                CategoryName    = oModelPropertiesCategory.Key 
                                            };
                
                // Registered before its fields are built so the row map below exists; the key is
                // this new control, so repeated calls never collide.
                _lGridChildren.Add(oFieldCategory, new Dictionary<int, List<Control>>());
                Grid                        oFieldGrid      = Constants.CreateDefaultGrid();

                // Placement cursor: iRow is the current grid row and iColumn the next free column
                // on it while sized fields are being packed.
                int                         iRow            = 0;
                int                         iColumn         = 0;

                for (int iCount = 0; iCount < oModelPropertiesCategoryList.Count; iCount++)
                {
                    PropertyInfoAndAttribute<DisplayAttribute>              oModelProperty  = oModelPropertiesCategoryList[iCount];

                    // RegisterNumber is never shown, read-only properties are hidden on new
                    // models, and excluded names are skipped; a skipped last property leaves
                    // bLastCategory unchanged.
                    if (oModelProperty.Property.Name == "RegisterNumber" || (EditableModel.IsNew && !oModelProperty.Property.CanWrite) || _lPropertiesToExclude.Contains(oModelProperty.Property.Name))
                        continue;

                    // Adds a row definition when the cursor has moved past the last one; unsized
                    // fields advance iRow without adding a row, so the next field adds it here.
                    if (oFieldGrid.RowDefinitions.Count == iRow)
                        oFieldGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                    TitledBaseControl                                       oComboBox       = null;
                    // Column metadata is looked up by name on SelectedModelInfo.ModelType, not on
                    // SelectedModel's type, and is null for properties without a ColumnAttribute.
                    PropertyInfoAndAttribute<ColumnAttribute>               oModelPropertyColumn    = AttributeExplorer.QueryPropertyByName<ColumnAttribute>(SelectedModelInfo.ModelType, oModelProperty.Property.Name);
                    Binding                                                 oItemBinding    = null;
                    Binding                                                 oIsEnabled      = null;

                    // Gives each control a name derived from its property, e.g.
                    // fieldControl_Description.
                    String                                                  strControlId    = String.Format("fieldControl_{0}", oModelProperty.Property.Name);

                    if (oModelPropertyColumn != null)
                    {
                        // Primary keys can be changed only while the model is new, other columns
                        // while it is being edited; the paths resolve against the DataContext,
                        // which CreateModelGrid binds to SelectedModel on the scroll viewer.
                        oIsEnabled = new Binding() 
                        {
                            Path = new PropertyPath(oModelPropertyColumn.Attribute.PrimaryKey ? "IsNew" : "IsEdit")
                        };

                        // Looks for an association that applies to ModelInfo.DeviceTarget on the
                        // same property.
                        AssociationAttribute                oAssociationPropertyColumn  = AttributeExplorer.QueryFirstOrNullByTarget<AssociationAttribute>(SelectedModelInfo.ModelType.GetProperty(oModelProperty.Property.Name), ModelInfo.DeviceTarget);

                        if (oAssociationPropertyColumn != null)
                        {
                            //  Find parents when ForeignType has an Association (eg: City (model) has a Province ForeignType but not Province as association, but the association is brought by City.Province)
                            ModelInfo unitTypeModelInfo = null;

                            #region foreach category


                            // A converter is created only when SelectedModelInfo has a parent of
                            // the association's unit type, and the binding then uses it as the
                            // last converter added to the list.
                            if ((unitTypeModelInfo = SelectedModelInfo.GetParentInfoByType(oAssociationPropertyColumn.UnitType)) != null)
                            {     
                                _lModelAssociationConverter.Add(new ModelAssociationConverter(oModelPropertyColumn, oAssociationPropertyColumn, SelectedModelInfo, oModelPropertiesCategoryList[iCount].Property.Name));

                                // The whole OriginalInstance is bound one way, so the picker never
                                // writes back through this binding.
                                oItemBinding     = new Binding("OriginalInstance")
                                    {
                                        Mode = BindingMode.OneWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                        Converter = _lModelAssociationConverter[_lModelAssociationConverter.Count - 1]
                                    };
                            }
                            else
                                oItemBinding     = new Binding("OriginalInstance")
                                    {
                                        Mode = BindingMode.OneWay,
                                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                    };

                            // Association pickers are enabled only for new models, overriding the
                            // primary key or edit rule set above.
                            oIsEnabled = new Binding() 
                            {
                                Path = new PropertyPath("IsNew")
                            };

                            // unitTypeModelInfo may be null here; the AssociationScanner is set
                            // only when it is not, since otherwise the binding has no converter.
                            oComboBox = new TitledForeignKeyComboBox(unitTypeModelInfo);
                            oComboBox.SetValue(TitledForeignKeyComboBox.SelectedModelProperty, SelectedModel);
                            if (unitTypeModelInfo != null)
                                oComboBox.SetValue(TitledForeignKeyComboBox.AssociationScannerProperty, oItemBinding.Converter);

                            #region create dependencies dictionaries
                            // When ForeignType differs from UnitType, the picker becomes a source
                            // under ForeignType, its (parent ModelInfo, property name) pair is
                            // recorded there, and the first picker for UnitType is remembered.
                            if (oAssociationPropertyColumn.ForeignType != oAssociationPropertyColumn.UnitType)
                            {
                                if (!dForeignTypesAndReferences.ContainsKey(oAssociationPropertyColumn.ForeignType))
                                    dForeignTypesAndReferences.Add(oAssociationPropertyColumn.ForeignType, new List<TitledForeignKeyComboBox>());

                                dForeignTypesAndReferences[oAssociationPropertyColumn.ForeignType].Add(oComboBox as TitledForeignKeyComboBox);

                                if (!dDependencies.ContainsKey(oAssociationPropertyColumn.ForeignType))
                                    dDependencies.Add(oAssociationPropertyColumn.ForeignType, new List<KeyValuePair<ModelInfo, String>>());

                                dDependencies[oAssociationPropertyColumn.ForeignType].Add(new KeyValuePair<ModelInfo, String>(unitTypeModelInfo, oModelProperty.Property.Name));

                                // Only the first picker per unit type is kept; later pickers with
                                // the same unit type are not remembered here.
                                if (!dUnitTypesAndReferences.ContainsKey(oAssociationPropertyColumn.UnitType))
                                    dUnitTypesAndReferences.Add(oAssociationPropertyColumn.UnitType, oComboBox as TitledForeignKeyComboBox);

                                // Walks the associations declared on the unit type itself. One
                                // whose ForeignType has a parent ModelInfo already paired under
                                // the current ForeignType, and already has a picker, makes that
                                // earlier picker a source under UnitType, records the pair under
                                // UnitType and makes the current picker a listener there;
                                // reassigning unitTypeModelInfo no longer affects the picker,
                                // which already exists.
                                List<PropertyInfoAndAttribute<AssociationAttribute>>    lAssociationsFromForeignType = AttributeExplorer.QueryPropertiesByTarget<AssociationAttribute>(oAssociationPropertyColumn.UnitType, ModelInfo.DeviceTarget).ToList();

                                if (lAssociationsFromForeignType.Count > 0)
                                {
                                    foreach (PropertyInfoAndAttribute<AssociationAttribute> oAssociation in lAssociationsFromForeignType)
                                    {
                                        //  se il tipo del ModelInfo associato a opair è uguale al tipo di un parente di questo ModelInfo
                                        if ((unitTypeModelInfo = SelectedModelInfo.GetParentInfoByType(oAssociation.Attribute.ForeignType)) != null)
                                        if (dDependencies[oAssociationPropertyColumn.ForeignType].IndexOf(oPair => oPair.Key == unitTypeModelInfo) > -1)
                                            if (dUnitTypesAndReferences.ContainsKey(oAssociation.Attribute.ForeignType))
                                            {
                                                if (!dForeignTypesAndReferences.ContainsKey(oAssociationPropertyColumn.UnitType))
                                                    dForeignTypesAndReferences.Add(oAssociationPropertyColumn.UnitType, new List<TitledForeignKeyComboBox>());

                                                dForeignTypesAndReferences[oAssociationPropertyColumn.UnitType].Add(dUnitTypesAndReferences[oAssociation.Attribute.ForeignType]);

                                                if (!dDependencies.ContainsKey(oAssociationPropertyColumn.UnitType))
                                                    dDependencies.Add(oAssociationPropertyColumn.UnitType, new List<KeyValuePair<ModelInfo, String>>());

                                                dDependencies[oAssociationPropertyColumn.UnitType].Add(new KeyValuePair<ModelInfo,String>(unitTypeModelInfo, oAssociation.Property.Name));

                                                if (!dUpdatedDependencies.ContainsKey(oAssociationPropertyColumn.UnitType))
                                                    dUpdatedDependencies.Add(oAssociationPropertyColumn.UnitType, new List<TitledForeignKeyComboBox>());

                                                dUpdatedDependencies[oAssociationPropertyColumn.UnitType].Add(oComboBox as TitledForeignKeyComboBox);
                                            }
                                    }
                                }
                            }
                            else
                            {
                                // When ForeignType equals UnitType, the picker is only a listener
                                // under that type. Example: picker P1 with UnitType U and
                                // ForeignType F is a source under F with pair (parent of U, P1's
                                // property); picker P2 with both types F listens under F, so the
                                // wiring below registers P2's handler on P1 and hands P2 that
                                // pair.
                                if (!dUpdatedDependencies.ContainsKey(oAssociationPropertyColumn.ForeignType))
                                    dUpdatedDependencies.Add(oAssociationPropertyColumn.ForeignType, new List<TitledForeignKeyComboBox>());

                                dUpdatedDependencies[oAssociationPropertyColumn.ForeignType].Add(oComboBox as TitledForeignKeyComboBox);
                            }
                            #endregion
                            #endregion
                        }
                    }
                    else if (oModelProperty.Property.CanWrite)
                        oIsEnabled = new Binding()
                        {
                            Path = new PropertyPath("IsEdit")
                        };

                    // Unless an association binding was built, the property is bound by name, two
                    // way when writable and one way otherwise.
                    if (oItemBinding == null)
                        oItemBinding = new Binding(String.Format("{0}", oModelPropertiesCategoryList[iCount].Property.Name))
                            {
                                Mode = (oModelPropertiesCategoryList[iCount].Property.CanWrite) ? BindingMode.TwoWay : BindingMode.OneWay,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                            };

                    // Pickers already exist here, so they get neither the DbType control choice
                    // nor the not-null validation. Columns that enforce not-null get non-nullable
                    // editors, the others nullable ones; any DbType not listed falls back to a
                    // string text box.
                    if (oComboBox == null)
                        if (oModelPropertyColumn == null)
                            oComboBox = new TitledStringTextBox();
                        else
                            if (oModelPropertyColumn.Attribute.EnforceNotNull)
                            {
                                if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Boolean)
                                    oComboBox = new TitledBoolCheckBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Binary)
                                    oComboBox = new TitledBinaryTextBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Date)
                                    oComboBox = new TitledDatePicker();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.DateTime)
                                    oComboBox = new TitledDateTimePicker();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Double)
                                    oComboBox = new TitledDoubleTextBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Int32)
                                    oComboBox = new TitledIntTextBox();
                                else
                                    oComboBox = new TitledStringTextBox();

                                // The rule validates the bound value, and NotifyOnTargetUpdated
                                // makes the binding raise TargetUpdated when the control receives
                                // a value.
                                oItemBinding.ValidationRules.Add(new NotNullValidationRules());
                                oItemBinding.NotifyOnTargetUpdated = true;

                                // While Validation.HasError is true, the tooltip shows the first
                                // error's content; assigning this Style replaces any Style the
                                // control had before.
                                Setter stValidation = new Setter()
                                {
                                    Property = Label.ToolTipProperty,
                                    Value = new Binding("(Validation.Errors)[0].ErrorContent") { RelativeSource = RelativeSource.Self }
                                };

                                Trigger tgrValidation = new Trigger()
                                {
                                    Property = Validation.HasErrorProperty,
                                    Value = true,
                                    Setters = { stValidation }
                                };

                                Style styValidation = new Style() { Triggers = { tgrValidation } };

                                oComboBox.Style = styValidation;

                                // Records the field in the base _lNotNullFields collection.
                                _lNotNullFields.Add(oModelProperty);
                            }
                            else
                            {
                                if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Boolean)
                                    oComboBox = new TitledNullableBoolCheckBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Binary)
                                    oComboBox = new TitledBinaryTextBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Date)
                                    oComboBox = new TitledNullableDatePicker();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.DateTime)
                                    oComboBox = new TitledNullableDateTimePicker();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Double)
                                    oComboBox = new TitledNullableDoubleTextBox();
                                else if (oModelPropertyColumn.Attribute.DbType == System.Data.DbType.Int32)
                                    oComboBox = new TitledNullableIntTextBox();
                                else
                                    oComboBox = new TitledStringTextBox();
                            }

                    oComboBox.Name = strControlId;

                    // Only writable properties with an enabling binding follow IsNew or IsEdit;
                    // every other control, read-only pickers included, is fixed as disabled.
                    if (oIsEnabled != null && oModelProperty.Property.CanWrite)
                        oComboBox.SetBinding(TitledStringTextBox.IsEnabledProperty, oIsEnabled);
                    else
                        oComboBox.SetValue(TitledStringTextBox.IsEnabledProperty, false);

                    // Binds the value and sets the title to the localized display name.
                    oComboBox.SetBinding(TitledBaseControl.ContentValueProperty, oItemBinding);
                    oComboBox.SetValue(TitledBaseControl.TitleProperty, oModelPropertiesCategoryList[iCount].Attribute.GetLocalizedDisplayName());

                    SizeAttribute   oSizeAtt            = AttributeExplorer.QueryFirstOrNull<SizeAttribute>(oModelProperty.Property);

                    // Sized fields are packed left to right and start a new row when the size
                    // would pass GRID_COLUMNSCOUNT; they do not advance iRow, so the next sized
                    // field can share the row.
                    if (oSizeAtt != null)
                    {
                        if (iColumn + oSizeAtt.Size > Constants.GRID_COLUMNSCOUNT)
                        {
                            oFieldGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            iRow++;
                            iColumn = 0;
                        }

                        Grid.SetRow(oComboBox, iRow);
                        Grid.SetColumn(oComboBox, iColumn);
                        Grid.SetColumnSpan(oComboBox, oSizeAtt.Size);
                        iColumn += oSizeAtt.Size;
                    }
                    else
                    {
                        // Unsized fields take a full row: they start a new row if the current one
                        // is partly used, then advance iRow so the next field goes below.
                        if (iColumn > 0)
                        {
                            oFieldGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                            iRow++;
                            iColumn = 0;
                        }

                        Grid.SetRow(oComboBox, iRow);
                        Grid.SetColumn(oComboBox, iColumn);
                        Grid.SetColumnSpan(oComboBox, Constants.GRID_COLUMNSCOUNT);
                        ++iRow;
                    }

                    oFieldGrid.Children.Add(oComboBox);

                    // Controls are grouped by the row they ended on, which is what the rebalancing
                    // below sums per row.
                    if (!_lGridChildren[oFieldCategory].ContainsKey(Grid.GetRow(oComboBox)))
                        _lGridChildren[oFieldCategory].Add(Grid.GetRow(oComboBox), new List<Control>());

                    _lGridChildren[oFieldCategory][Grid.GetRow(oComboBox)].Add(oComboBox);

                    // Reached only when the last property of this category was not skipped.
                    if (iCount == oModelPropertiesCategoryList.Count - 1)
                        bLastCategory = true;
                }

                oFieldCategory.Content = oFieldGrid;
                #endregion
            }


            // Started for every call that got this far, even with no converters, and receives the
            // model instance as it is now.
            _tItemInitialization = new Thread(DoItemInitialization);
            _tItemInitialization.Priority = ThreadPriority.Highest;
            _tItemInitialization.Start(SelectedModel.ModelInstance);

            if (bLastCategory)
            {
                // Rebalances every category in _lGridChildren, including those from earlier calls,
                // except ForeignKeysSelectionView sections.
                foreach (KeyValuePair<CategoryControl, Dictionary<int, List<Control>>> oFieldCategory in _lGridChildren)
                    if (!(oFieldCategory.Key is ForeignKeysSelectionView))
                        foreach (KeyValuePair<int, List<Control>> oFieldGridRow in oFieldCategory.Value)
                            #region foreach row
                        {
                            Int32 columnSpanned = 0;

                            foreach (Control oChildControl in oFieldGridRow.Value)
                                columnSpanned += Grid.GetColumnSpan(oChildControl);

                            // Columns left empty on this row once the spans of its controls are
                            // summed.
                            Int32 remainingColumns = Constants.GRID_COLUMNSCOUNT - columnSpanned;

                            if (remainingColumns > 0)
                            {
                                // Spreads the gap over the row's controls. Example: 5 remaining
                                // columns over 2 controls give columnWeight ceil(5/2) = 3; the
                                // first control grows by 3, the loop stops at 2 < 3, and the
                                // second grows by 2 and moves 3 columns right.
                                Int32 columnWeight = (Int32)Math.Ceiling((Double)remainingColumns / oFieldGridRow.Value.Count);

                                Int32 count = 0;
                                Int32 columnPredecessorsSum = 0;
                                Int32 newColumnSpan = 0;

                                // Takes at most one step per control, because columnWeight is at
                                // least remaining divided by the control count; each control after
                                // the first moves right by the columns already given to its
                                // predecessors.
                                while (remainingColumns > 0 && remainingColumns >= columnWeight)
                                {
                                    newColumnSpan = Grid.GetColumnSpan(oFieldGridRow.Value[count]) + columnWeight;
                                    Grid.SetColumnSpan(oFieldGridRow.Value[count], newColumnSpan);

                                    if (count > 0)
                                        Grid.SetColumn(oFieldGridRow.Value[count], Grid.GetColumn(oFieldGridRow.Value[count]) + columnPredecessorsSum);

                                    remainingColumns -= columnWeight;
                                    columnPredecessorsSum += columnWeight;
                                    count++;
                                }

                                // A leftover smaller than columnWeight goes to the next control,
                                // e.g. 7 over 3 controls gives 3, 3 and then 1.
                                if (count < oFieldGridRow.Value.Count)
                                {
                                    newColumnSpan = Grid.GetColumnSpan(oFieldGridRow.Value[count]) + remainingColumns;
                                    Grid.SetColumnSpan(oFieldGridRow.Value[count], newColumnSpan);

                                    if (count > 0)
                                        Grid.SetColumn(oFieldGridRow.Value[count], Grid.GetColumn(oFieldGridRow.Value[count]) + columnPredecessorsSum);
                                }
                            }
                        }
                            #endregion

                // Wiring needs a type present in all three dictionaries: each listening picker
                // registers its UpdatedDependencyModelInfo with every source picker of that type
                // and receives every pair recorded for it.
                foreach (KeyValuePair<Type, List<TitledForeignKeyComboBox>> oDependencies in dUpdatedDependencies)
                    if (dForeignTypesAndReferences.ContainsKey(oDependencies.Key))
                        if (dDependencies.ContainsKey(oDependencies.Key))
                            foreach (TitledForeignKeyComboBox oComboBox in oDependencies.Value)
                                #region foreach combobox
                            {
                                List<TitledForeignKeyComboBox>  lUpdatedDependencies    = dForeignTypesAndReferences[oDependencies.Key];

                                for (int iCount = 0; iCount < lUpdatedDependencies.Count; iCount++)
                                {
                                    lUpdatedDependencies[iCount].RegisterOnSelectedDependencyModelInfoChangedEvent(oComboBox.UpdatedDependencyModelInfo);
                                }

                                foreach (KeyValuePair<ModelInfo, String> oPair in dDependencies[oDependencies.Key])
                                    oComboBox.AddDependencyModelInfo(oPair.Key, oPair.Value);
                            }
                                #endregion
            }

            // Builds the outer grid only when foreign keys were requested.
            if (addForeignKeys)
                CreateModelGrid();
        }

        /// <summary>
        /// Runs on the background thread; with a null instance it does nothing, so the loading
        /// adorner stays visible.
        /// </summary>
        private void DoItemInitialization(Object args)
        {
            if (args != null)
            {
                lock (_lModelAssociationConverter)
                    foreach (ModelAssociationConverter scanner in _lModelAssociationConverter)
                        scanner.Init(args);

                // When InitializeFields runs on the dispatcher thread, this posted call cannot run
                // before that call, including CreateModelGrid, returns, so the adorner exists when
                // it is hidden.
                this.Dispatcher.BeginInvoke((Action)(OnItemInitialized));
            }
        }

        /// <summary>
        /// Replaces ModelGrid, the action bar and the scroll viewer on each call, and puts every
        /// category in _lGridChildren into them.
        /// </summary>
        public void CreateModelGrid()
        {
            ModelGrid = new Grid();

            #region Actions
            _oModelActions = new FieldViewActions()
            {
                BorderBrush = Brushes.LightGray,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
            _oModelActions.FieldViewActions_EditEvent += Edit_PreviewMouseLeftButtonUp;
            _oModelActions.FieldViewActions_CancelEvent += Cancel_PreviewMouseLeftButtonUp;
            _oModelActions.FieldViewActions_ConfirmEvent += Confirm_PreviewMouseLeftButtonUp;
            _oModelActions.FieldViewActions_InsertEvent += Insert_PreviewMouseLeftButtonUp;
            _oModelActions.FieldViewActions_DeleteEvent += Delete_PreviewMouseLeftButtonUp;
            // The action bar takes its item from the SelectedModel of the nearest ancestor
            // UserControl.
            _oModelActions.SetBinding(FieldViewActions.ItemWrapperProperty, new Binding("SelectedModel"){
                RelativeSource = new System.Windows.Data.RelativeSource(RelativeSourceMode.FindAncestor) {
                    AncestorType = typeof(UserControl)
                },
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            #endregion

            #region Model
            _oModelScrollViewer = new ScrollViewer() 
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch, 
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto 
            };
            // All field bindings built in InitializeFields resolve against this DataContext.
            _oModelScrollViewer.SetBinding(ScrollViewer.DataContextProperty, new Binding("SelectedModel"));

            Grid       _oCategoryGrid = new Grid(){ HorizontalAlignment = HorizontalAlignment.Stretch };

            // Each category gets its own auto-height row, in the order the dictionary enumerates.
            foreach (KeyValuePair<CategoryControl, Dictionary<int, List<Control>>> oFieldCategory in _lGridChildren)
            {
                _oCategoryGrid.Children.Add(oFieldCategory.Key);

                _oCategoryGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                Grid.SetRow(oFieldCategory.Key, _oCategoryGrid.RowDefinitions.Count - 1);
		    }

            // The LoadingWait adorner stays visible until OnItemInitialized hides it.
            _oModelAdornedControl = new AdornedControl() {
                Content = _oCategoryGrid, 
                AdornerContent = new LoadingWait(), 
                IsAdornerVisible = true };

            _oModelScrollViewer.Content = _oModelAdornedControl;
            #endregion

            #region Setting Model
            // An auto-height row for the action bar above a star row, so the scroll viewer takes
            // the remaining height.
            ModelGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            ModelGrid.Children.Add(_oModelActions);
            Grid.SetRow(_oModelActions, ModelGrid.RowDefinitions.Count - 1);

            ModelGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            ModelGrid.Children.Add(_oModelScrollViewer);
            Grid.SetRow(_oModelScrollViewer, ModelGrid.RowDefinitions.Count - 1);
            #endregion

            // Content is assigned only once the view is loaded.
            Loaded += FieldViewModel_Loaded;
        }

        public void FieldViewModel_Loaded(Object sender, RoutedEventArgs e)
        {
            // Unsubscribes first so the handler runs once per subscription.
            Loaded -= FieldViewModel_Loaded;
            
            Content = ModelGrid;

            // Passes every generated control to Validator.IsValid once the form is in place.
            foreach (KeyValuePair<CategoryControl, Dictionary<int, List<Control>>> oFieldCategory in _lGridChildren)
                foreach (KeyValuePair<int, List<Control>> oFieldGridRow in oFieldCategory.Value)
                    foreach (Control control in oFieldGridRow.Value)
                        Validator.IsValid(control);
        }
        #endregion

        /// <summary>
        /// Resets every writable DisplayAttribute property of SelectedModel, including properties
        /// that InitializeFields hid.
        /// </summary>
        protected override void CleanForm()
        {
            foreach (PropertyInfoAndAttribute<DisplayAttribute> oProperty in AttributeExplorer.QueryProperties<DisplayAttribute>(SelectedModel.GetType()).Where(oItem => oItem.Property.CanWrite))
            {
                Type propertyType       = oProperty.Property.PropertyType;
                // Value types get their default, e.g. 0 for int and false for bool;
                // Activator.CreateInstance returns null for a Nullable type, and reference types
                // are set to null.
                Object value            = (propertyType.IsValueType) ? Activator.CreateInstance(propertyType) : null;

                oProperty.Property.SetValue(SelectedModel, value);
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread after the converters are initialized: hides the adorner
        /// and raises IsLoaded on SelectedModel.
        /// </summary>
        private void OnItemInitialized()
        {
            _oModelAdornedControl.IsAdornerVisible = false;
            SelectedModel.SetChanged("IsLoaded");
        }
    }
}
