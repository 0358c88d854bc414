/*
 * Edits a filter criterion that is either a single relational condition or an And/Or of two such
 * conditions, shown as a first operand, a logical operator and a second operand stacked
 * vertically, or as one notification element when the criterion cannot be shown that way. Changes
 * to FilterCriterion are pushed into three context objects (one logical operator, two operands)
 * that the templates bind to. Property changes on those contexts come back through weak
 * PropertyChanged listeners and rebuild a criterion, which is assigned back to FilterCriterion.
 * Two disposable guards stop each direction from feeding the other in a loop. Child elements are
 * built lazily from templates in EnsureTree during measure, and InvalidateTree schedules a
 * rebuild. DataType and Column choose the value editor template and the list of operators offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;
using Column = Xceed.Wpf.DataGrid.Column;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// Implements IWeakEventListener so that the editor can follow the contexts and the current
    /// column through PropertyChangedEventManager, and all those notifications arrive in
    /// OnReceiveWeakEvent.
    /// </summary>
    public class FilterExpressionTreeEditor : FrameworkElement, INotifyPropertyChanged, IWeakEventListener
    {
        /// <summary>
        /// Runs before any instance exists, so FilterOperatorDescriptions is filled before the
        /// instance constructor calls CreateFilterOperator. Most properties are shared with
        /// FilterExpressionEditor through AddOwner but get their own change callbacks here.
        /// </summary>
        static FilterExpressionTreeEditor()
        {
            // Default English text for each operator type. CreateFilterOperator and
            // UpdateFilterOperatorDescriptions fall back to this table when FilterOperatorsText
            // gives no entry for a type.
            FilterOperatorDescriptions = new Dictionary<Type, string>
            {
                { typeof(GreaterThanFilterCriterion), "Greater than" },
                { typeof(GreaterThanOrEqualToFilterCriterion), "Greater than or equal to" },
                { typeof(LessThanFilterCriterion), "Less than" },
                { typeof(LessThanOrEqualToFilterCriterion), "Less than or equal to" },
                { typeof(StartsWithFilterCriterion), "Starts with" },
                { typeof(EndsWithFilterCriterion), "Ends with" },
                { typeof(ContainsFilterCriterion), "Contains" },
                { typeof(EqualToFilterCriterion), "Equals" },
                { typeof(DifferentThanFilterCriterion), "Not equals" },
            };

            // A description created with no OperatorType or Description assigned.
            // GetUsableFilterCriterion offers it first for every non-null DataType, and the same
            // instance is shared by all editors.
            NullOperator = new FilterExpressionOperatorDescription();

            DataTypeProperty = FilterExpressionEditor.DataTypeProperty.AddOwner(typeof(FilterExpressionTreeEditor),
                new PropertyMetadata(OnDataTypeChanged));

            ColumnProperty = FilterExpressionEditor.ColumnProperty.AddOwner(typeof(FilterExpressionTreeEditor),
                new PropertyMetadata(OnColumnChanged));

            FilterCriterionProperty = FilterExpressionEditor.FilterCriterionProperty.AddOwner(typeof(FilterExpressionTreeEditor),
                new FrameworkPropertyMetadata(OnFilterCriterionChanged));

            LogicalOperatorTemplateProperty = DependencyProperty.Register("LogicalOperatorTemplate",
                typeof(DataTemplate), typeof(FilterExpressionTreeEditor),
                new UIPropertyMetadata(OnLogicalOperatorTemplateChanged));

            OperandTemplateProperty = DependencyProperty.Register("OperandTemplate",
                typeof(DataTemplate), typeof(FilterExpressionTreeEditor),
                new UIPropertyMetadata(OnOperandTemplateChanged));

            ValueTemplateProperty = DependencyProperty.Register("ValueTemplate",
                typeof(DataTemplate), typeof(FilterExpressionTreeEditor),
                new UIPropertyMetadata(OnValueTemplateChanged));

            NotDisplayableTemplateProperty = DependencyProperty.Register("NotDisplayableTemplate",
                typeof(DataTemplate), typeof(FilterExpressionTreeEditor),
                new UIPropertyMetadata(null, OnNotDisplayableTemplateChanged));

            // AndText and OrText have no callbacks here. They reach the logical operator context
            // only through the bindings set up in the constructor.
            AndTextProperty = FilterExpressionEditor.AndTextProperty.AddOwner(typeof(FilterExpressionTreeEditor));
            OrTextProperty = FilterExpressionEditor.OrTextProperty.AddOwner(typeof(FilterExpressionTreeEditor));

            FilterCriterionNotDisplayableTextProperty = FilterExpressionEditor.FilterCriterionNotDisplayableTextProperty.AddOwner(typeof(FilterExpressionTreeEditor));
            // When the override table changes, the text of the shared operator descriptions is
            // rewritten in place.
            FilterOperatorsTextProperty = FilterExpressionEditor.FilterOperatorsTextProperty.AddOwner(typeof(FilterExpressionTreeEditor),
                new UIPropertyMetadata(OnFilterOperatorsTextChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterExpressionTreeEditor),
                new FrameworkPropertyMetadata(typeof(FilterExpressionTreeEditor)));

            // Recomputes the default style key from the view of whichever grid the editor is
            // attached to, and with a null view when it is detached.
            DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata(typeof(FilterExpressionTreeEditor),
               new FrameworkPropertyMetadata(OnParentDataGridControlChanged));
        }

        /// <summary>
        /// Builds one description per operator type (nine entries) into m_operators. The same
        /// instances are later placed into m_operandOperators and into
        /// OperandContext.FilterOperator, so the list updates and the operator lookups compare by
        /// reference. The constructor also wires the contexts to this editor's properties and
        /// subscribes to their changes.
        /// </summary>
        public FilterExpressionTreeEditor()
        {
            foreach (var operatorDescription in GetAvailableFilterOperators())
            {
                m_operators.Add(operatorDescription.OperatorType, operatorDescription);
            }

            // Each binding uses this editor as Source, so the contexts follow this instance's
            // Column, AndText, OrText and FilterCriterionNotDisplayableText values.
            m_filterColumnBinding = new Binding() { Path = new PropertyPath(ColumnProperty), Source = this };
            m_andTextBinding = new Binding() { Path = new PropertyPath(AndTextProperty), Source = this };
            m_orTextBinding = new Binding() { Path = new PropertyPath(OrTextProperty), Source = this };
            m_notDisplayableTextBinding = new Binding() { Path = new PropertyPath(FilterCriterionNotDisplayableTextProperty), Source = this };

            // Both editor contexts follow Column. OperandEditorContext's change callback copies
            // the value into its ParentColumn.
            BindingOperations.SetBinding(m_firstOperandEditorContext, OperandEditorContext.ColumnProperty, m_filterColumnBinding);
            BindingOperations.SetBinding(m_secondOperandEditorContext, OperandEditorContext.ColumnProperty, m_filterColumnBinding);

            // Points each cell editor context at its operand's Value, so what is typed in a value
            // editor lands in OperandContext.Value and reaches OnOperandContextPropertyChanged.
            m_firstOperandEditorContext.ContentBinding = new Binding() { Path = new PropertyPath(OperandContext.ValueProperty), Source = m_firstOperandContext };
            m_secondOperandEditorContext.ContentBinding = new Binding() { Path = new PropertyPath(OperandContext.ValueProperty), Source = m_secondOperandContext };

            // Both operands share one read-only view of m_operandOperators. UpdateOperandOperators
            // edits that collection in place, so both lists change without being reassigned.
            var filterOperators = new ReadOnlyObservableCollection<FilterExpressionOperatorDescription>(m_operandOperators);
            m_firstOperandContext.FilterOperators = filterOperators;
            m_secondOperandContext.FilterOperators = filterOperators;

            BindingOperations.SetBinding(m_logicalOperatorContext, LogicalOperatorContext.AndTextProperty, m_andTextBinding);
            BindingOperations.SetBinding(m_logicalOperatorContext, LogicalOperatorContext.OrTextProperty, m_orTextBinding);

            // An empty property name subscribes to every property change. The handlers filter by
            // name themselves.
            PropertyChangedEventManager.AddListener(m_logicalOperatorContext, this, string.Empty);
            PropertyChangedEventManager.AddListener(m_firstOperandContext, this, string.Empty);
            PropertyChangedEventManager.AddListener(m_secondOperandContext, this, string.Empty);
        }

        #region DataType Property

        public Type DataType
        {
            get
            {
                return (Type)this.GetValue(DataTypeProperty);
            }
            set
            {
                this.SetValue(DataTypeProperty, value);
            }
        }

        /// <summary>
        /// Both the value template and the operator list depend on DataType.
        /// UpdateDefaultValueTemplate may flip IsForeignKey, whose setter already recomputes the
        /// operators, so the explicit call afterwards makes sure the list reflects the new DataType
        /// even when IsForeignKey did not change.
        /// </summary>
        protected virtual void OnDataTypeChanged(Type oldValue, Type newValue)
        {
            this.UpdateDefaultValueTemplate();
            this.UpdateOperandOperators();
        }

        private static void OnDataTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnDataTypeChanged((Type)e.OldValue, (Type)e.NewValue);
        }

        #endregion DataType Property

        #region Column Property

        public ColumnBase Column
        {
            get
            {
                return (ColumnBase)this.GetValue(ColumnProperty);
            }
            set
            {
                this.SetValue(ColumnProperty, value);
            }
        }

        /// <summary>
        /// Moves the weak listener from the old column to the new one, so that only the current
        /// column's CellEditor, CellEditorSelector and ForeignKeyConfiguration changes refresh the
        /// template. The operator list is recomputed here only indirectly, when the foreign-key
        /// status changes.
        /// </summary>
        protected virtual void OnColumnChanged(ColumnBase oldValue, ColumnBase newValue)
        {
            if (oldValue != null)
            {
                PropertyChangedEventManager.RemoveListener(oldValue, this, string.Empty);
            }

            if (newValue != null)
            {
               PropertyChangedEventManager.AddListener(newValue, this, string.Empty);
            }

            this.UpdateDefaultValueTemplate();
        }

        private static void OnColumnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnColumnChanged((ColumnBase)e.OldValue, (ColumnBase)e.NewValue);
        }

        #endregion Column Property

        #region FilterCriterion Property

        public FilterCriterion FilterCriterion
        {
            get
            {
                return (FilterCriterion)this.GetValue(FilterCriterionProperty);
            }
            set
            {
                this.SetValue(FilterCriterionProperty, value);
            }
        }

        protected virtual void OnFilterCriterionChanged(FilterCriterion oldValue, FilterCriterion newValue)
        {
            // m_preventUpdateContextFromFilterCriterion holds the criterion that
            // UpdateFilterCriterionFromContext is assigning, so that echo is skipped and the
            // contexts the user is editing stay untouched. Any other value, including null, is
            // pushed into the contexts. While that push runs, the second guard keeps context
            // notifications from rebuilding and reassigning the criterion halfway through.
            if (m_preventUpdateContextFromFilterCriterion == null || !object.Equals(m_preventUpdateContextFromFilterCriterion, newValue))
            {
                using (this.PreventUpdateFilterCriterionFromContext())
                {
                    this.UpdateContextFromFilterCriterion();
                }

                // The pushed criterion may have changed whether it is displayable, so the children
                // are rebuilt on the next measure.
                this.InvalidateTree();
            }
        }

        private static void OnFilterCriterionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnFilterCriterionChanged((FilterCriterion)e.OldValue, (FilterCriterion)e.NewValue);
        }

        #endregion FilterCriterion Property

        #region LogicalOperatorTemplate Property

        public DataTemplate LogicalOperatorTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(LogicalOperatorTemplateProperty);
            }
            set
            {
                this.SetValue(LogicalOperatorTemplateProperty, value);
            }
        }

        /// <summary>
        /// The existing child is removed first because CreateLogicalOperator refuses an occupied
        /// slot. Without that removal, EnsureTree would keep the element built from the old
        /// template.
        /// </summary>
        protected virtual void OnLogicalOperatorTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            this.RefreshLogicalOperator();
        }

        private static void OnLogicalOperatorTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnLogicalOperatorTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        #endregion LogicalOperatorTemplate Property

        #region OperandTemplate Property

        public DataTemplate OperandTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(OperandTemplateProperty);
            }
            set
            {
                this.SetValue(OperandTemplateProperty, value);
            }
        }

        /// <summary>
        /// Both operand elements are discarded so they are rebuilt from the new template on the
        /// next measure.
        /// </summary>
        protected virtual void OnOperandTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            this.RefreshOperands();
        }

        private static void OnOperandTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnOperandTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        #endregion OperandTemplate Property

        #region ValueTemplate Property

        public DataTemplate ValueTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ValueTemplateProperty);
            }
            set
            {
                this.SetValue(ValueTemplateProperty, value);
            }
        }

        /// <summary>
        /// An explicit ValueTemplate takes precedence over the one taken from the cell editor, so
        /// both operands are updated whenever either template changes.
        /// </summary>
        protected virtual void OnValueTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            this.UpdateEffectiveValueTemplate();
        }

        private static void OnValueTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnValueTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        #endregion ValueTemplate Property

        #region NotDisplayableTemplate Property

        public DataTemplate NotDisplayableTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(NotDisplayableTemplateProperty);
            }
            set
            {
                this.SetValue(NotDisplayableTemplateProperty, value);
            }
        }

        /// <summary>
        /// The notification element is discarded and rebuilt from the new template if the criterion
        /// is still not displayable.
        /// </summary>
        protected virtual void OnNotDisplayableTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
        {
            this.RefreshNotificationControl();
        }

        private static void OnNotDisplayableTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.OnNotDisplayableTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        #endregion NotDisplayableTemplate Property

        #region AndText Property

        public object AndText
        {
            get
            {
                return this.GetValue(AndTextProperty);
            }
            set
            {
                this.SetValue(AndTextProperty, value);
            }
        }

        #endregion AndText Property

        #region OrTextProperty Property

        public object OrText
        {
            get
            {
                return  this.GetValue(OrTextProperty);
            }
            set
            {
                this.SetValue(OrTextProperty, value);
            }
        }

        #endregion OrTextProperty Property

        #region FilterCriterionNotDisplayableText Property

        public object FilterCriterionNotDisplayableText
        {
            get
            {
                return this.GetValue(FilterCriterionNotDisplayableTextProperty);
            }
            set
            {
                this.SetValue(FilterCriterionNotDisplayableTextProperty, value);
            }
        }

        #endregion FilterCriterionNotDisplayableText Property

        #region FilterOperatorsText Property

        public IDictionary FilterOperatorsText
        {
            get
            {
                return (IDictionary)this.GetValue(FilterOperatorsTextProperty);
            }
            set
            {
                this.SetValue(FilterOperatorsTextProperty, value);
            }
        }

        /// <summary>
        /// The new texts are applied to the descriptions already held by m_operators, so selected
        /// operators keep their identity.
        /// </summary>
        private static void OnFilterOperatorsTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as FilterExpressionTreeEditor;
            if (editor == null)
                return;

            editor.UpdateFilterOperatorDescriptions();
        }

        #endregion FilterOperatorsText Property

        /// <summary>
        /// Counts only occupied slots. GetVisualChild walks the same filtered sequence, so the
        /// indices it accepts match this count.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return this.GetChildren().Count();
            }
        }

        /// <summary>
        /// Yields the occupied slots in slot order and skips empty ones.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                return new LogicalChildrenEnumerator(m_children);
            }
        }

        /// <summary>
        /// Holds the edit template of the cell editor chosen by GetCellEditor. The setter pushes it
        /// to the operands only when the value actually changes.
        /// </summary>
        private DataTemplate DefaultValueTemplate
        {
            get
            {
                return m_defaultValueTemplate;
            }
            set
            {
                if (value == m_defaultValueTemplate)
                    return;

                m_defaultValueTemplate = value;

                this.UpdateEffectiveValueTemplate();
            }
        }

        /// <summary>
        /// ValueTemplate wins. DefaultValueTemplate is used only while ValueTemplate is null.
        /// </summary>
        private DataTemplate EffectiveValueTemplate
        {
            get
            {
                return this.ValueTemplate ?? this.DefaultValueTemplate;
            }
        }

        private void UpdateEffectiveValueTemplate()
        {
            var effectiveValueTemplate = this.EffectiveValueTemplate;
            m_firstOperandContext.ValueTemplate = effectiveValueTemplate;
            m_secondOperandContext.ValueTemplate = effectiveValueTemplate;
        }

        /// <summary>
        /// Set from GetCellEditor's result. On a change, the operators are recomputed because a
        /// foreign-key editor limits them to equality and inequality.
        /// </summary>
        private bool IsForeignKey
        {
            get
            {
                return m_isForeignKey;
            }
            set
            {
                if (value == m_isForeignKey)
                    return;

                m_isForeignKey = value;

                this.UpdateOperandOperators();
            }
        }

        /// <summary>
        /// Starts true and is set by UpdateContextFromFilterCriterion. Flipping it invalidates the
        /// tree so that EnsureTree swaps between the operand elements and the notification element.
        /// </summary>
        private bool IsFilterCriterionDisplayable
        {
            get
            {
                return m_isFilterCriterionDisplayable;
            }
            set
            {
                if (value == m_isFilterCriterionDisplayable)
                    return;

                m_isFilterCriterionDisplayable = value;

                this.InvalidateTree();
            }
        }

        /// <summary>
        /// Slot accessors over m_children. Each may return null when its element has not been built
        /// or has been cleared.
        /// </summary>
        private FrameworkElement LogicalOperator
        {
            get
            {
                return m_children[LogicalOperatorIndex];
            }
        }

        private FrameworkElement FirstOperand
        {
            get
            {
                return m_children[FirstOperandIndex];
            }
        }

        private FrameworkElement SecondOperand
        {
            get
            {
                return m_children[SecondOperandIndex];
            }
        }

        private FrameworkElement NotificationControl
        {
            get
            {
                return m_children[NotificationControlIndex];
            }
        }

        /// <summary>
        /// Maps an index onto the occupied slots in order. With slots [first, null, second,
        /// notification], index 1 returns the second operand. A negative index, or one at or past
        /// the count, throws.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index >= 0)
            {
                var currentIndex = index;
                var children = this.GetChildren();

                foreach (var child in children)
                {
                    if (currentIndex == 0)
                        return child;

                    currentIndex--;
                }
            }

            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// EnsureTree runs first so the children match the current state before being measured. The
        /// elements that are shown get the available width and unbounded height, while the others
        /// get a zero constraint. Sizes are combined by AggregateSize: widths 100, 40 and 120 with
        /// heights 30, 20 and 30 give a desired size of 120 by 80.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            this.EnsureTree();

            var finalSize = new Size();
            var defaultConstraint = new Size();
            // Height is left unbounded because the three elements stack vertically and each should
            // report its natural height.
            var operandsConstraint = new Size(constraint.Width, double.PositiveInfinity);

            if (this.IsFilterCriterionDisplayable)
            {
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.FirstOperand, operandsConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.LogicalOperator, operandsConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.SecondOperand, operandsConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.NotificationControl, defaultConstraint));
            }
            else
            {
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.FirstOperand, defaultConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.LogicalOperator, defaultConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.SecondOperand, defaultConstraint));
                finalSize = this.AggregateSize(finalSize, this.MeasureElement(this.NotificationControl, operandsConstraint));
            }

            return finalSize;
        }

        /// <summary>
        /// When displayable, the elements are stacked at x 0 with their desired sizes. With heights
        /// 30 and 20, the logical operator is placed at y 30 and the second operand at y 50. The
        /// element not shown gets an empty rectangle at the origin. Otherwise the notification
        /// fills the whole final size.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var nothing = new Rect();

            if (this.IsFilterCriterionDisplayable)
            {
                Point offset = new Point();

                offset.Y += this.ArrangeElement(this.FirstOperand, offset).Height;
                offset.Y += this.ArrangeElement(this.LogicalOperator, offset).Height;
                offset.Y += this.ArrangeElement(this.SecondOperand, offset).Height;
                this.ArrangeElement(this.NotificationControl, nothing);
            }
            else
            {
                this.ArrangeElement(this.FirstOperand, nothing);
                this.ArrangeElement(this.LogicalOperator, nothing);
                this.ArrangeElement(this.SecondOperand, nothing);
                this.ArrangeElement(this.NotificationControl, new Rect(finalSize));
            }

            return finalSize;
        }

        /// <summary>
        /// Every dependency property change is also raised as PropertyChanged under the property's
        /// registered name.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            this.OnPropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// view is null when the editor has no parent grid.
        /// </summary>
        protected virtual void PrepareDefaultStyleKey(ViewBase view)
        {
            ViewBase.SetDefaultStyleKey(this, view, typeof(FilterExpressionTreeEditor), DefaultStyleKeyProperty);
        }

        /// <summary>
        /// This order only sets insertion order into m_operators. The order the user sees comes
        /// from GetUsableFilterCriterion.
        /// </summary>
        private static IEnumerable<FilterExpressionOperatorDescription> GetAvailableFilterOperators()
        {
            yield return CreateFilterOperator(typeof(GreaterThanFilterCriterion));
            yield return CreateFilterOperator(typeof(GreaterThanOrEqualToFilterCriterion));
            yield return CreateFilterOperator(typeof(LessThanFilterCriterion));
            yield return CreateFilterOperator(typeof(LessThanOrEqualToFilterCriterion));
            yield return CreateFilterOperator(typeof(StartsWithFilterCriterion));
            yield return CreateFilterOperator(typeof(EndsWithFilterCriterion));
            yield return CreateFilterOperator(typeof(ContainsFilterCriterion));
            yield return CreateFilterOperator(typeof(EqualToFilterCriterion));
            yield return CreateFilterOperator(typeof(DifferentThanFilterCriterion));
        }

        /// <summary>
        /// A type missing from the default table gets an empty description, never null.
        /// </summary>
        private static FilterExpressionOperatorDescription CreateFilterOperator(Type operatorType)
        {
            var description = FilterOperatorDescriptions.TryGetValue(operatorType, out string value) ? value : null;

            return new FilterExpressionOperatorDescription()
            {
                OperatorType = operatorType,
                Description = description ?? string.Empty
            };
        }

        /// <summary>
        /// Used to accept only one level of And/Or; a logical criterion nested inside another makes
        /// the criterion not displayable.
        /// </summary>
        private static bool IsLogicalFilterCriterion(FilterCriterion filterCriterion)
        {
            if (filterCriterion == null)
                return false;

            return (filterCriterion is AndFilterCriterion) || (filterCriterion is OrFilterCriterion);
        }

        /// <summary>
        /// True for reference types and for Nullable&lt;T&gt;. For example, string and int? give
        /// true, while int and an enum give false.
        /// </summary>
        private static bool IsNullableType(Type type)
        {
            return !type.IsValueType || ((type.IsGenericType) && (type.GetGenericTypeDefinition() == typeof(Nullable<>)));
        }

        private static void OnParentDataGridControlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var filterExpressionTreeEditor = sender as FilterExpressionTreeEditor;

            if (filterExpressionTreeEditor == null)
            {
                return;
            }

            var newParentDataGridControl = (DataGridControl)e.NewValue;
            var view = newParentDataGridControl?.GetView();

            filterExpressionTreeEditor.PrepareDefaultStyleKey(view);
        }

        /// <summary>
        /// An empty slot contributes a zero size, so it adds nothing to the stacked height.
        /// </summary>
        private Size MeasureElement(UIElement element, Size constraint)
        {
            if (element == null)
                return new Size();

            element.Measure(constraint);

            return element.DesiredSize;
        }

        /// <summary>
        /// Places the element at the offset with its own desired size rather than the final width,
        /// and returns that size so the caller can advance the offset.
        /// </summary>
        private Size ArrangeElement(UIElement element, Point offset)
        {
            if (element == null)
                return new Size();

            var finalSize = element.DesiredSize;
            element.Arrange(new Rect(offset, finalSize));

            return finalSize;
        }

        private Size ArrangeElement(UIElement element, Rect area)
        {
            if (element == null)
                return new Size();

            element.Arrange(area);

            return area.Size;
        }

        /// <summary>
        /// Widest child width, heights summed, matching the vertical stack in ArrangeOverride.
        /// </summary>
        private Size AggregateSize(Size finalSize, Size desiredSize)
        {
            return new Size(Math.Max(finalSize.Width, desiredSize.Width), finalSize.Height + desiredSize.Height);
        }

        /// <summary>
        /// Callers check first that the slot is empty. The element is registered as both a logical
        /// and a visual child so that it inherits properties and takes part in layout.
        /// </summary>
        private void AddChild(FrameworkElement element, int index)
        {
            m_children[index] = element;

            this.AddLogicalChild(element);
            this.AddVisualChild(element);
        }

        /// <summary>
        /// Does nothing on an empty slot. Otherwise it undoes both registrations made by AddChild
        /// and empties the slot.
        /// </summary>
        private void RemoveChild(int index)
        {
            var child = m_children[index];

            if (child == null)
                return;

            this.RemoveVisualChild(child);
            this.RemoveLogicalChild(child);

            m_children[index] = null;
        }

        private IEnumerable<FrameworkElement> GetChildren()
        {
            return m_children.Where((item) => item != null);
        }

        /// <summary>
        /// Builds at most once per InvalidateTree. It fails when the criterion is not displayable
        /// or either template is missing; otherwise it fills only the empty slots in the order
        /// logical operator, first operand, second operand. Any failure clears all three and shows
        /// the notification. On success the notification is removed and the current criterion is
        /// pushed into the contexts; that push can flip IsFilterCriterionDisplayable, which
        /// invalidates the tree again for another measure.
        /// </summary>
        private void EnsureTree()
        {
            if (m_treeCreated)
                return;

            // The flag is set before any work, so a re-entrant call during child creation returns
            // at once.
            m_treeCreated = true;

            var logicalOperatorTemplate = this.LogicalOperatorTemplate;
            var operandTemplate = this.OperandTemplate;

            var error = !this.IsFilterCriterionDisplayable || (logicalOperatorTemplate == null) || (operandTemplate == null);

            if (!error && (this.LogicalOperator == null))
            {
                error = !this.CreateLogicalOperator(logicalOperatorTemplate, m_logicalOperatorContext);
            }

            if (!error && this.FirstOperand == null)
            {
                error = !this.CreateFirstOperand(operandTemplate, m_firstOperandContext, m_firstOperandEditorContext);
            }

            if (!error && this.SecondOperand == null)
            {
                error = !this.CreateSecondOperand(operandTemplate, m_secondOperandContext, m_secondOperandEditorContext);
            }

            if (error)
            {
                this.ClearLogicalOperator();
                this.ClearFirstOperand();
                this.ClearSecondOperand();
                // No element is added if NotDisplayableTemplate is null or its content is not a
                // FrameworkElement.
                this.CreateNotificationControl(this.NotDisplayableTemplate);
            }
            else
            {
                this.ClearNotificationControl();
                this.UpdateContextFromFilterCriterion();
            }
        }

        /// <summary>
        /// Returns false when the template is null, the slot is already taken, or the loaded root
        /// is not a FrameworkElement. Any of these makes EnsureTree switch to the notification.
        /// </summary>
        private bool CreateLogicalOperator(DataTemplate template, LogicalOperatorContext context)
        {
            if (template == null)
                return false;

            if (m_children[LogicalOperatorIndex] != null)
                return false;

            var logicalOperator = template.LoadContent() as FrameworkElement;
            if (logicalOperator == null)
                return false;

            // The template binds to the context's FilterCriteriaMode, AndText and OrText.
            logicalOperator.DataContext = context;
            this.AddChild(logicalOperator, LogicalOperatorIndex);

            return true;
        }

        private bool CreateFirstOperand(DataTemplate template, OperandContext context, OperandEditorContext editorContext)
        {
            return this.CreateOperand(FirstOperandIndex, template, context, editorContext);
        }

        private bool CreateSecondOperand(DataTemplate template, OperandContext context, OperandEditorContext editorContext)
        {
            return this.CreateOperand(SecondOperandIndex, template, context, editorContext);
        }

        private bool CreateNotificationControl(DataTemplate template)
        {
            if (template == null)
                return false;

            if (m_children[NotificationControlIndex] != null)
                return false;

            var notificationControl = template.LoadContent() as FrameworkElement;
            if (notificationControl == null)
                return false;

            // The notification's DataContext follows FilterCriterionNotDisplayableText through a
            // binding, so changes to the text reach an element that already exists.
            BindingOperations.SetBinding(notificationControl, DataContextProperty, m_notDisplayableTextBinding);

            this.AddChild(notificationControl, NotificationControlIndex);

            return true;
        }

        /// <summary>
        /// Same failure rules as CreateLogicalOperator. The operand's DataContext is its
        /// OperandContext, and the attached cell editor context gives editors inside the template
        /// the column and the content binding for Value.
        /// </summary>
        private bool CreateOperand(int index, DataTemplate template, OperandContext context, OperandEditorContext editorContext)
        {
            if (template == null)
                return false;

            if (m_children[index] != null)
                return false;

            var operand = template.LoadContent() as FrameworkElement;
            if (operand == null)
                return false;

            operand.DataContext = context;

            Cell.SetCellEditorContext(operand, editorContext);

            this.AddChild(operand, index);

            return true;
        }

        private void ClearLogicalOperator()
        {
            this.RemoveChild(LogicalOperatorIndex);
        }

        private void ClearFirstOperand()
        {
            this.ClearOperand(FirstOperandIndex);
        }

        private void ClearSecondOperand()
        {
            this.ClearOperand(SecondOperandIndex);
        }

        private void ClearNotificationControl()
        {
            this.RemoveChild(NotificationControlIndex);
        }

        /// <summary>
        /// Detaches the cell editor context and the DataContext before removal, so the discarded
        /// element stops binding to the shared contexts. An empty slot is left as is.
        /// </summary>
        private void ClearOperand(int index)
        {
            var operand = m_children[index];

            if (operand == null)
                return;

            Cell.SetCellEditorContext(operand, null);

            operand.DataContext = null;

            this.RemoveChild(index);
        }

        private void RefreshLogicalOperator()
        {
            this.ClearLogicalOperator();
            this.InvalidateTree();
        }

        private void RefreshOperands()
        {
            this.ClearFirstOperand();
            this.ClearSecondOperand();
            this.InvalidateTree();
        }

        private void RefreshNotificationControl()
        {
            this.ClearNotificationControl();
            this.InvalidateTree();
        }

        /// <summary>
        /// Precedence: the column's CellEditorSelector, whose result is returned as is (even null)
        /// without trying the data type; then the column's CellEditor; then a foreign-key default
        /// editor; then the default editor for dataType; otherwise null. isForeignKey is true only
        /// when the chosen editor is the foreign-key default editor, either set explicitly on the
        /// column or used because the column had none.
        /// </summary>
        private CellEditor GetCellEditor(ColumnBase column, Type dataType, out bool isForeignKey)
        {
            isForeignKey = false;

            if (column != null)
            {
                var cellEditorSelector = column.CellEditorSelector;

                if (cellEditorSelector != null)
                {
                    return cellEditorSelector.SelectCellEditor(column,  null);
                }

                var cellEditor = column.CellEditor;

                if (column is Column dataGridColumn)
                {
                    var foreignKeyConfiguration = dataGridColumn.ForeignKeyConfiguration;

                    if (foreignKeyConfiguration != null)
                    {
                        var foreignKeyCellEditor = foreignKeyConfiguration.DefaultCellEditor;

                        if (foreignKeyCellEditor != null)
                        {
                            if (cellEditor != null)
                            {
                                isForeignKey = cellEditor == foreignKeyCellEditor;
                            }
                            else
                            {
                                cellEditor = foreignKeyCellEditor;
                                isForeignKey = true;
                            }
                        }
                    }
                }

                if (cellEditor != null)
                    return cellEditor;
            }

            if (dataType != null)
            {
                var cellEditor = DefaultCellEditorSelector.SelectCellEditor(dataType);

                if (cellEditor != null)
                    return cellEditor;
            }

            return null;
        }

        /// <summary>
        /// Builds the operators offered for a data type, with NullOperator first and equality and
        /// inequality last. int? gives null, &gt;, &gt;=, &lt;, &lt;=, =, ≠; string adds starts
        /// with, ends with and contains after the comparisons; bool, enums and foreign keys give
        /// only null, = and ≠. A null DataType gives an empty list.
        /// </summary>
        private IEnumerable<FilterExpressionOperatorDescription> GetUsableFilterCriterion(Type dataType, bool isForeignKey)
        {
            if (dataType == null)
                yield break;

            yield return NullOperator;

            if (dataType != typeof(bool))
            {
                var dataTypeMinusNullable = dataType;

                if (IsNullableType(dataType) && !isForeignKey)
                {
                    // Nullable.GetUnderlyingType returns null for reference types, so those keep
                    // their own type here.
                    dataTypeMinusNullable = Nullable.GetUnderlyingType(dataType) is Type underlyingType ? underlyingType : dataType;
                }

                // Enums are excluded explicitly because they implement IComparable through
                // System.Enum.
                if (typeof(IComparable).IsAssignableFrom(dataTypeMinusNullable) && !dataTypeMinusNullable.IsEnum && !isForeignKey)
                {
                    yield return m_operators[typeof(GreaterThanFilterCriterion)];
                    yield return m_operators[typeof(GreaterThanOrEqualToFilterCriterion)];
                    yield return m_operators[typeof(LessThanFilterCriterion)];
                    yield return m_operators[typeof(LessThanOrEqualToFilterCriterion)];
                }

                if (typeof(string).IsAssignableFrom(dataTypeMinusNullable) && !isForeignKey)
                {
                    yield return m_operators[typeof(StartsWithFilterCriterion)];
                    yield return m_operators[typeof(EndsWithFilterCriterion)];
                    yield return m_operators[typeof(ContainsFilterCriterion)];
                }
            }

            yield return m_operators[typeof(EqualToFilterCriterion)];
            yield return m_operators[typeof(DifferentThanFilterCriterion)];
        }

        /// <summary>
        /// Brings m_operandOperators to the required list while keeping the items that stay, so a
        /// FilterOperator already selected by an operand remains in its list. Items that Diff lists
        /// as added or removed are dropped first; then the insert pass walks the required list.
        /// With current [null, =, ≠] and required [null, &gt;, &gt;=, &lt;, &lt;=, =, ≠], positions
        /// 1 to 4 do not match, so &gt;, &gt;=, &lt; and &lt;= are inserted there, and the loop
        /// stops once the count reaches 7.
        /// </summary>
        private void UpdateOperandOperators()
        {
            var requiredFilterOperators = this.GetUsableFilterCriterion(this.DataType, this.IsForeignKey).ToList();

            var added = new HashSet<FilterExpressionOperatorDescription>();
            var removed = new HashSet<FilterExpressionOperatorDescription>();

            m_operandOperators.Diff(requiredFilterOperators, null, added, removed);

            if ((added.Count > 0) || (removed.Count > 0))
            {
                // Walks backwards so RemoveAt does not shift the items still to be visited.
                for (var i = m_operandOperators.Count - 1; i >= 0; i--)
                {
                    var operandOperator = m_operandOperators[i];

                    if (added.Contains(operandOperator) || removed.Contains(operandOperator))
                    {
                        m_operandOperators.RemoveAt(i);
                    }
                }
            }

            var requiredFilterOperatorsCount = requiredFilterOperators.Count;

            for (var i = 0; (i < requiredFilterOperatorsCount) && (m_operandOperators.Count < requiredFilterOperatorsCount); i++)
            {
                var operatorDescription = requiredFilterOperators[i];

                if ((i >= m_operandOperators.Count) || (m_operandOperators[i] != operatorDescription))
                {
                    m_operandOperators.Insert(i, operatorDescription);
                }
            }
        }

        /// <summary>
        /// At construction the texts come from CreateFilterOperator. This runs only when
        /// FilterOperatorsText changes, and it rewrites each shared description so both operand
        /// lists and any selected operator show the new text.
        /// </summary>
        private void UpdateFilterOperatorDescriptions()
        {
            var textOverridesForOperatorTypes = this.FilterOperatorsText;
            var filterOperatorDescriptions = FilterOperatorDescriptions;

            foreach (var operatordescription in m_operators.Values)
            {
                var operatorType = operatordescription.OperatorType;
                string description = null;

                // An override keyed by the operator Type wins over the default. An override entry
                // that is not a string yields an empty description rather than falling back to the
                // default.
                if ((textOverridesForOperatorTypes != null) && textOverridesForOperatorTypes.Contains(operatorType))
                {
                    description = textOverridesForOperatorTypes[operatorType] as string;
                }
                else if ((filterOperatorDescriptions != null) && filterOperatorDescriptions.ContainsKey(operatorType))
                {
                    description = filterOperatorDescriptions[operatorType];
                }

                operatordescription.Description = (description ?? string.Empty);
            }
        }

        /// <summary>
        /// A null cell editor leaves no default template, so the operands get ValueTemplate or
        /// null. The template is set before IsForeignKey, so the operator list is recomputed after
        /// the template is in place.
        /// </summary>
        private void UpdateDefaultValueTemplate()
        {
            var column = this.Column;
            var dataType = this.DataType;

            var cellEditor = this.GetCellEditor(column, dataType, out bool isForeignKey);

            this.DefaultValueTemplate = cellEditor?.EditTemplate;
            this.IsForeignKey = isForeignKey;
        }

        /// <summary>
        /// Accepts null, a single criterion, or an And/Or whose two children are not themselves
        /// And/Or. For And(GreaterThan 5, LessThan 10), the mode becomes And, the first operand
        /// gets &gt; with 5 and the second gets &lt; with 10. A nested And/Or clears all three
        /// contexts and marks the criterion not displayable. Children are not checked for being
        /// relational, so other kinds leave that operand without operator or value.
        /// </summary>
        private void UpdateContextFromFilterCriterion()
        {
            var filterCriterion = this.FilterCriterion;
            bool error;

            if (filterCriterion is AndFilterCriterion andFilterCriterion)
            {
                error = IsLogicalFilterCriterion(andFilterCriterion.FirstFilterCriterion) || IsLogicalFilterCriterion(andFilterCriterion.SecondFilterCriterion);

                if (!error)
                {
                    this.UpdateContextFromFilterCriterion(m_logicalOperatorContext, andFilterCriterion);
                    this.UpdateContextFromFilterCriterion(m_firstOperandContext, andFilterCriterion.FirstFilterCriterion);
                    this.UpdateContextFromFilterCriterion(m_secondOperandContext, andFilterCriterion.SecondFilterCriterion);
                }
            }
            else if (filterCriterion is OrFilterCriterion orFilterCriterion)
            {
                error = IsLogicalFilterCriterion(orFilterCriterion.FirstFilterCriterion) || IsLogicalFilterCriterion(orFilterCriterion.SecondFilterCriterion);

                if (!error)
                {
                    this.UpdateContextFromFilterCriterion(m_logicalOperatorContext, orFilterCriterion);
                    this.UpdateContextFromFilterCriterion(m_firstOperandContext, orFilterCriterion.FirstFilterCriterion);
                    this.UpdateContextFromFilterCriterion(m_secondOperandContext, orFilterCriterion.SecondFilterCriterion);
                }
            }
            else
            {
                error = false;

                // Clearing the mode returns it to its default, And, so a single criterion shows
                // And with an empty second operand.
                this.UpdateContextFromFilterCriterion(m_logicalOperatorContext, null);
                this.UpdateContextFromFilterCriterion(m_firstOperandContext, filterCriterion);
                this.UpdateContextFromFilterCriterion(m_secondOperandContext, null);
            }

            if (error)
            {
                this.UpdateContextFromFilterCriterion(m_logicalOperatorContext, null);
                this.UpdateContextFromFilterCriterion(m_firstOperandContext, null);
                this.UpdateContextFromFilterCriterion(m_secondOperandContext, null);
            }

            this.IsFilterCriterionDisplayable = !error;
        }

        private void UpdateContextFromFilterCriterion(LogicalOperatorContext context, FilterCriterion filterCriterion)
        {
            if (filterCriterion is AndFilterCriterion)
            {
                context.FilterCriteriaMode = FilterCriteriaMode.And;
            }
            else if (filterCriterion is OrFilterCriterion)
            {
                context.FilterCriteriaMode = FilterCriteriaMode.Or;
            }
            else
            {
                context.ClearValue(LogicalOperatorContext.FilterCriteriaModeProperty);
            }
        }

        /// <summary>
        /// Only a RelationalFilterCriterion carries a value. The operator is looked up by exact
        /// runtime type, so a subclass not among the nine types keeps its value but leaves the
        /// operator cleared.
        /// </summary>
        private void UpdateContextFromFilterCriterion(OperandContext context, FilterCriterion filterCriterion)
        {
            var relationalOperand = filterCriterion as RelationalFilterCriterion;

            if (relationalOperand != null)
            {
                context.Value = relationalOperand.Value;
            }
            else
            {
                context.ClearValue(OperandContext.ValueProperty);
            }

            var filterCriterionType = relationalOperand?.GetType();

            if ((filterCriterionType != null) && m_operators.TryGetValue(filterCriterionType, out var filterOperator))
            {
                context.FilterOperator = filterOperator;
            }
            else
            {
                context.ClearValue(OperandContext.FilterOperatorProperty);
            }
        }

        /// <summary>
        /// Builds a criterion from each operand and combines the two only when both exist;
        /// otherwise the first non-null one is used, preferring the first operand. For example,
        /// mode Or with first &gt; 5 and a second operand that has no operator yields just
        /// GreaterThan 5. The mode's coercion maps anything but And or Or to And, and any other
        /// enum value reaching the switch throws.
        /// </summary>
        private void UpdateFilterCriterionFromContext()
        {
            if (m_preventUpdateFilterCriterionFromContext)
                return;

            var firstFilterCriterion = this.CreateFilterCriterionFromOperand(m_firstOperandContext);
            var secondFilterCriterion = this.CreateFilterCriterionFromOperand(m_secondOperandContext);

            var filterCriterion = firstFilterCriterion ?? secondFilterCriterion;

            switch (m_logicalOperatorContext.FilterCriteriaMode)
            {
                case FilterCriteriaMode.None:
                    break;

                case FilterCriteriaMode.And:
                    if ((firstFilterCriterion != null) && (secondFilterCriterion != null))
                    {
                        filterCriterion = new AndFilterCriterion(firstFilterCriterion, secondFilterCriterion);
                    }

                    break;

                case FilterCriteriaMode.Or:
                    if ((firstFilterCriterion != null) && (secondFilterCriterion != null))
                    {
                        filterCriterion = new OrFilterCriterion(firstFilterCriterion, secondFilterCriterion);
                    }

                    break;

                default:
                    throw new NotSupportedException();
            }

            // Comparison uses the criterion's Equals, so an equal criterion is not reassigned and
            // raises no change.
            if (object.Equals(filterCriterion, this.FilterCriterion))
                return;

            if (filterCriterion != null)
            {
                // The guard marks this instance so OnFilterCriterionChanged skips pushing it back
                // into the contexts being edited.
                using (this.PreventUpdateContextFromFilterCriterion(filterCriterion))
                {
                    this.FilterCriterion = filterCriterion;
                }
            }
            else
            {
                // Assigning null is not guarded, so OnFilterCriterionChanged runs and resets all
                // three contexts to their defaults.
                this.FilterCriterion = null;
            }
        }

        /// <summary>
        /// Returns null when there is no operator, the operator has no type, the type cannot be
        /// created as a RelationalFilterCriterion, or creation throws. A null value is rejected for
        /// an unknown or non-nullable data type. It is kept as null for other nullable types,
        /// except string, which turns it into an empty string: DataType string with Contains and no
        /// value gives Contains with "", int gives no criterion, and int? gives a criterion with a
        /// null value.
        /// </summary>
        private FilterCriterion CreateFilterCriterionFromOperand(OperandContext context)
        {
            if (context == null)
                return null;

            var value = context.Value;

            if (value == null)
            {
                var dataType = this.DataType;

                if ((dataType != null) && IsNullableType(dataType))
                {
                    if (typeof(string).IsAssignableFrom(dataType))
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    return null;
                }
            }

            var filterOperator = context.FilterOperator;

            if (filterOperator == null)
                return null;

            var operatorType = filterOperator.OperatorType;

            if (operatorType == null)
                return null;

            try
            {
                // Needs a public parameterless constructor on the operator type; any exception
                // here is turned into a null result.
                var operatorInstance = Activator.CreateInstance(operatorType) as RelationalFilterCriterion;

                if (operatorInstance == null)
                    return null;

                operatorInstance.Value = value;

                return operatorInstance;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Both guards throw InvalidOperationException if one of the same kind is already active,
        /// so they cannot nest. Dispose clears the owner with Interlocked.Exchange, so a second
        /// Dispose does nothing.
        /// </summary>
        private IDisposable PreventUpdateContextFromFilterCriterion(FilterCriterion current)
        {
            return new PreventUpdateContextFromFilterCriterionDisposable(this, current);
        }

        private IDisposable PreventUpdateFilterCriterionFromContext()
        {
            return new PreventUpdateFilterCriterionFromContextDisposable(this);
        }

        /// <summary>
        /// Children are kept. EnsureTree reuses the existing ones and only fills empty slots, so a
        /// template change must clear its slot explicitly.
        /// </summary>
        private void InvalidateTree()
        {
            m_treeCreated = false;
            this.InvalidateMeasure();
        }

        private void OnLogicalOperatorContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            // A null or empty name means all properties changed and is treated like a mode change.
            if (string.IsNullOrEmpty(propertyName) || (propertyName == LogicalOperatorContext.FilterCriteriaModeProperty.Name))
            {
                this.UpdateFilterCriterionFromContext();
            }
        }

        private void OnOperandContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            // Only the chosen operator and the value affect the criterion; changes to
            // ValueTemplate or FilterOperators are ignored.
            if (string.IsNullOrEmpty(propertyName) ||
                (propertyName == OperandContext.FilterOperatorProperty.Name) ||
                (propertyName == OperandContext.ValueProperty.Name))
            {
                this.UpdateFilterCriterionFromContext();
            }
        }

        private void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            // Only properties read by GetCellEditor trigger a recomputation of the default value
            // template.
            if (string.IsNullOrEmpty(propertyName) ||
                (propertyName == ColumnBase.CellEditorProperty.Name) ||
                (propertyName == ColumnBase.CellEditorSelectorProperty.Name) ||
                (propertyName == Xceed.Wpf.DataGrid.Column.ForeignKeyConfigurationProperty.Name))
            {
                this.UpdateDefaultValueTemplate();
            }
        }

        #region PropertyChanged event (INotifyPropertyChanged)

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return this.OnReceiveWeakEvent(managerType, sender, e);
        }

        /// <summary>
        /// Returns false only for events from another manager. PropertyChanged events return true
        /// even when the sender matches none of the branches.
        /// </summary>
        protected virtual bool OnReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var propertyChangedEventArgs = (PropertyChangedEventArgs)e;

                if (sender == m_logicalOperatorContext)
                {
                    this.OnLogicalOperatorContextPropertyChanged(sender, propertyChangedEventArgs);
                }
                else if ((sender == m_firstOperandContext) || (sender == m_secondOperandContext))
                {
                    this.OnOperandContextPropertyChanged(sender, propertyChangedEventArgs);
                }
                else if (sender == this.Column)
                {
                    this.OnColumnPropertyChanged(sender, propertyChangedEventArgs);
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion PropertyChanged event (INotifyPropertyChanged)

        /// <summary>
        /// Reads the live array, not a snapshot, skipping empty slots. Current is null before the
        /// first MoveNext and after the end.
        /// </summary>
        private sealed class LogicalChildrenEnumerator : IEnumerator
        {
            private readonly FrameworkElement[] m_children;

            private int m_index;
            private FrameworkElement m_current;

            internal LogicalChildrenEnumerator(FrameworkElement[] children)
            {
                m_children = children;
            }

            public object Current
            {
                get
                {
                    return m_current;
                }
            }

            public bool MoveNext()
            {
                while (m_index < m_children.Length)
                {
                    m_current = m_children[m_index];
                    m_index++;

                    if (m_current != null)
                        return true;
                }

                m_current = null;

                return false;
            }

            public void Reset()
            {
                m_index = 0;
                m_current = null;
            }
        }

        /// <summary>
        /// Holds the And/Or choice shown by the logical operator template, together with the texts
        /// it displays. Every dependency property change is also raised as PropertyChanged so that
        /// the editor's weak listener sees it.
        /// </summary>
        private sealed class LogicalOperatorContext : DependencyObject, INotifyPropertyChanged
        {
            public static readonly DependencyProperty FilterCriteriaModeProperty = DependencyProperty.Register("FilterCriteriaMode",
                typeof(FilterCriteriaMode), typeof(LogicalOperatorContext),
                new FrameworkPropertyMetadata(FilterCriteriaMode.And, FrameworkPropertyMetadataOptions.AffectsRender,
                    null, CoerceFilterCriteriaMode));

            public static readonly DependencyProperty AndTextProperty = FilterExpressionEditor.AndTextProperty.AddOwner(typeof(LogicalOperatorContext));
            public static readonly DependencyProperty OrTextProperty = FilterExpressionEditor.OrTextProperty.AddOwner(typeof(LogicalOperatorContext));

            public FilterCriteriaMode FilterCriteriaMode
            {
                get
                {
                    return (FilterCriteriaMode)this.GetValue(FilterCriteriaModeProperty);
                }
                set
                {
                    this.SetValue(FilterCriteriaModeProperty, value);
                }
            }

            /// <summary>
            /// Anything other than And or Or, such as None, is coerced to And, which is also the
            /// default value.
            /// </summary>
            private static object CoerceFilterCriteriaMode(DependencyObject sender, object baseValue)
            {
                var context = sender as LogicalOperatorContext;
                if (context == null)
                    return baseValue;

                switch ((FilterCriteriaMode)baseValue)
                {
                    case FilterCriteriaMode.And:
                    case FilterCriteriaMode.Or:
                        return baseValue;
                }

                return FilterCriteriaMode.And;
            }

            public object AndText
            {
                get
                {
                    return this.GetValue(AndTextProperty);
                }
                set
                {
                    this.SetValue(AndTextProperty, value);
                }
            }

            public object OrText
            {
                get
                {
                    return this.GetValue(OrTextProperty);
                }
                set
                {
                    this.SetValue(OrTextProperty, value);
                }
            }

            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);

                this.OnPropertyChanged(e.Property.Name);
            }

            #region PropertyChanged event (INotifyPropertyChanged)

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion PropertyChanged event (INotifyPropertyChanged)
        }

        /// <summary>
        /// Holds one operand's chosen operator, its value, the shared list of operators and the
        /// value template. Each dependency property change is repeated as PropertyChanged for the
        /// editor's weak listener.
        /// </summary>
        private sealed class OperandContext : DependencyObject, INotifyPropertyChanged
        {
            public static readonly DependencyProperty FilterOperatorProperty = DependencyProperty.Register("FilterOperator",
                typeof(FilterExpressionOperatorDescription), typeof(OperandContext),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

            public static readonly DependencyProperty FilterOperatorsProperty = DependencyProperty.Register("FilterOperators",
                typeof(IList), typeof(OperandContext),
                new PropertyMetadata(null));

            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
                typeof(object), typeof(OperandContext),
                new PropertyMetadata(null));

            /// <summary>
            /// Shares the identity of the editor's ValueTemplate property; the editor sets it
            /// directly through UpdateEffectiveValueTemplate.
            /// </summary>
            public static readonly DependencyProperty ValueTemplateProperty = FilterExpressionTreeEditor.ValueTemplateProperty.AddOwner(typeof(OperandContext));

            public FilterExpressionOperatorDescription FilterOperator
            {
                get
                {
                    return (FilterExpressionOperatorDescription)this.GetValue(FilterOperatorProperty);
                }
                set
                {
                    this.SetValue(FilterOperatorProperty, value);
                }
            }

            public IList FilterOperators
            {
                get
                {
                    return (IList)this.GetValue(FilterOperatorsProperty);
                }
                set
                {
                    this.SetValue(FilterOperatorsProperty, value);
                }
            }

            public object Value
            {
                get
                {
                    return this.GetValue(ValueProperty);
                }
                set
                {
                    this.SetValue(ValueProperty, value);
                }
            }

            public DataTemplate ValueTemplate
            {
                get
                {
                    return (DataTemplate)this.GetValue(ValueTemplateProperty);
                }
                set
                {
                    this.SetValue(ValueTemplateProperty, value);
                }
            }

            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);

                this.OnPropertyChanged(e.Property.Name);
            }

            #region PropertyChanged event (INotifyPropertyChanged)

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion PropertyChanged event (INotifyPropertyChanged)
        }

        /// <summary>
        /// Column has no public setter; it changes only through the binding to the editor's Column
        /// set up in the constructor, and each change is copied into ParentColumn.
        /// </summary>
        private sealed class OperandEditorContext : CellEditorContext
        {
            internal static readonly DependencyProperty ColumnProperty = FilterExpressionTreeEditor.ColumnProperty.AddOwner(typeof(OperandEditorContext),
                new UIPropertyMetadata(OnColumnChanged));

            internal ColumnBase Column
            {
                get
                {
                    return (ColumnBase)this.GetValue(ColumnProperty);
                }
            }

            private static void OnColumnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                var context = sender as OperandEditorContext;
                if (context == null)
                    return;

                context.ParentColumn = (ColumnBase)e.NewValue;
            }
        }

        /// <summary>
        /// Records the criterion being assigned by UpdateFilterCriterionFromContext, for the
        /// identity check in OnFilterCriterionChanged, until disposed.
        /// </summary>
        private sealed class PreventUpdateContextFromFilterCriterionDisposable : IDisposable
        {
            private FilterExpressionTreeEditor m_owner;

            public PreventUpdateContextFromFilterCriterionDisposable(FilterExpressionTreeEditor owner, FilterCriterion filterCriterion)
            {
                if (owner.m_preventUpdateContextFromFilterCriterion != null)
                    throw new InvalidOperationException();

                m_owner = owner;
                owner.m_preventUpdateContextFromFilterCriterion = filterCriterion;
            }

            public void Dispose()
            {
                var owner = System.Threading.Interlocked.Exchange(ref m_owner, null);

                if (owner == null)
                    return;

                owner.m_preventUpdateContextFromFilterCriterion = null;
            }
        }

        /// <summary>
        /// Sets the flag that makes UpdateFilterCriterionFromContext return at once, for the length
        /// of a push from FilterCriterion into the contexts.
        /// </summary>
        private sealed class PreventUpdateFilterCriterionFromContextDisposable : IDisposable
        {
            private FilterExpressionTreeEditor m_owner;

            public PreventUpdateFilterCriterionFromContextDisposable(FilterExpressionTreeEditor owner)
            {
                if (owner.m_preventUpdateFilterCriterionFromContext)
                    throw new InvalidOperationException();

                m_owner = owner;
                owner.m_preventUpdateFilterCriterionFromContext = true;
            }

            public void Dispose()
            {
                var owner = System.Threading.Interlocked.Exchange(ref m_owner, null);

                if (owner == null)
                    return;

                owner.m_preventUpdateFilterCriterionFromContext = false;
            }
        }

        private static readonly Dictionary<Type, string> FilterOperatorDescriptions;
        private static readonly FilterExpressionOperatorDescription NullOperator;

        /// <summary>
        /// Slot order is the order of visual and logical children: first operand, logical operator,
        /// second operand, notification.
        /// </summary>
        private const int FirstOperandIndex = 0;
        private const int LogicalOperatorIndex = 1;
        private const int SecondOperandIndex = 2;
        private const int NotificationControlIndex = 3;

        public static readonly DependencyProperty DataTypeProperty;
        public static readonly DependencyProperty ColumnProperty;
        public static readonly DependencyProperty FilterCriterionProperty;

        public static readonly DependencyProperty LogicalOperatorTemplateProperty;
        public static readonly DependencyProperty OperandTemplateProperty;
        public static readonly DependencyProperty ValueTemplateProperty;
        public static readonly DependencyProperty NotDisplayableTemplateProperty;

        public static readonly DependencyProperty AndTextProperty;
        public static readonly DependencyProperty OrTextProperty;
        public static readonly DependencyProperty FilterCriterionNotDisplayableTextProperty;
        public static readonly DependencyProperty FilterOperatorsTextProperty;

        private DataTemplate m_defaultValueTemplate;
        private bool m_isForeignKey;
        /// <summary>
        /// Starts true, so the first EnsureTree tries to build the operands before any criterion
        /// has been examined.
        /// </summary>
        private bool m_isFilterCriterionDisplayable = true;

        private readonly Binding m_filterColumnBinding;
        private readonly Binding m_andTextBinding;
        private readonly Binding m_orTextBinding;
        private readonly Binding m_notDisplayableTextBinding;

        /// <summary>
        /// One slot per index constant above; an empty slot is null and is skipped by every child
        /// enumeration.
        /// </summary>
        private readonly FrameworkElement[] m_children = new FrameworkElement[4];
        /// <summary>
        /// Cleared by InvalidateTree and set by EnsureTree, so the tree is rebuilt at most once per
        /// measure request.
        /// </summary>
        private bool m_treeCreated;

        private readonly LogicalOperatorContext m_logicalOperatorContext = new LogicalOperatorContext();
        private readonly OperandContext m_firstOperandContext = new OperandContext();
        private readonly OperandContext m_secondOperandContext = new OperandContext();
        private readonly OperandEditorContext m_firstOperandEditorContext = new OperandEditorContext();
        private readonly OperandEditorContext m_secondOperandEditorContext = new OperandEditorContext();
        /// <summary>
        /// One description per operator type, shared by reference across the operand lists and the
        /// selected operators.
        /// </summary>
        private readonly Dictionary<Type, FilterExpressionOperatorDescription> m_operators = new Dictionary<Type, FilterExpressionOperatorDescription>();
        /// <summary>
        /// The operators currently offered to both operands, kept in GetUsableFilterCriterion's
        /// order by UpdateOperandOperators.
        /// </summary>
        private readonly ObservableCollection<FilterExpressionOperatorDescription> m_operandOperators = new ObservableCollection<FilterExpressionOperatorDescription>();
        /// <summary>
        /// Non-null only while a PreventUpdateContextFromFilterCriterionDisposable is active.
        /// </summary>
        private FilterCriterion m_preventUpdateContextFromFilterCriterion;
        private bool m_preventUpdateFilterCriterionFromContext;
    }
}
