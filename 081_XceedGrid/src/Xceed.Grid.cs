/*
 * Defines a read-only grid cell whose value is a statistic computed by its parent row's group
 * rather than a stored value, along with a formatted title built from placeholder variables.
 * GetValue passes StatFunction, ResultDataType, StatFieldName and RunningStatGroupLevel to the
 * group's GetStatFunctionResult and returns whatever comes back. Each property keeps its explicit
 * value in the base class's keyed property store and, when unset, falls back to an ambient value
 * taken from a column or the SummaryRow, or to a virtual default. Every setter and reset that
 * affects the statistic asks the parent group to reset its stat functions, invalidates the cell
 * and raises a matching change event. Title expands %VARIABLE% tokens in TitleFormat through
 * GetVariableText, which asks the SummaryRow first and then handles two column-name variables
 * itself.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
using Xceed.UI;
using Xceed.Editors;
using Xceed.Validation;

namespace Xceed.Grid
{
    /// <summary>
    /// A cell that displays a group statistic; it refuses value writes, cannot become current and
    /// is hidden by default until a StatFunction is set.
    /// </summary>
    public class SummaryCell : Cell
    {
        // Constructors ()
        public SummaryCell()
        {
          
        }

        /// <summary>
        /// Builds a cell and names it at once through Initialize.
        /// </summary>
        public SummaryCell( string name )
        {
            this.Initialize( name );
        }

        /// <summary>
        /// Public entry point that forwards the name to the base Cell initialization, so a cell
        /// made with the parameterless constructor can be named later.
        /// </summary>
        public void Initialize( string name )
        {
            base.Initialize( name );
        }

        /// <summary>
        /// Copy constructor used by CreateInstance; the base constructor receives the template.
        /// </summary>
        protected SummaryCell( SummaryCell template )
            : base( template )
        {
        }

        /// <summary>
        /// Builds a cell bound to a column; it is internal, so only the grid's own code attaches
        /// cells to columns this way.
        /// </summary>
        protected internal SummaryCell( Column parentColumn )
            : base( parentColumn )
        {
        }

        // Methods ()

        [EditorBrowsable( EditorBrowsableState.Never )]
        protected sealed override void SetValue( object value )
        {
            // Every write is rejected, because the displayed value always comes from the parent
            // group's statistic.
            throw new NotSupportedException( "The value is automatically calculated and is not modifiable." );
        }

        /// <summary>
        /// Computes the value on each read and stores nothing; the result is null when StatFunction
        /// is None, no ResultDataType resolves, or the cell has no parent row or group.
        /// </summary>
        protected sealed override object GetValue()
        {
            object resultValue = null;

            // Read once into a local so the checks and the call below both see the same function.
            StatFunction currentFunction = this.StatFunction;

            if ( ( currentFunction != StatFunction.None ) && ( this.ResultDataType != null ) &&
                ( this.ParentRow != null ) && ( this.ParentRow.ParentGroup != null ) )
            {
                // Only OverflowException is caught here; any other exception from the group
                // calculation reaches the caller.
                try
                {
                    // The group receives the effective values of all four properties, so explicit,
                    // ambient or default values each take part depending on what is set.
                    resultValue = this.ParentRow.ParentGroup.GetStatFunctionResult( currentFunction, this.ResultDataType,
                                                                        this.StatFieldName, this.RunningStatGroupLevel );
                }
                catch( System.OverflowException )
                {
                    // On overflow the cell shows text instead of a number, so callers of the value
                    // must allow a string even when ResultDataType is numeric.
                    GridControl grid = this.GridControl;
                    // The grid's OverflowErrorText is preferred; "(Overflow)" is used only when
                    // the cell is not attached to a grid.
                    resultValue = ( grid != null ) ? grid.OverflowErrorText : "(Overflow)";
                }
            }

            return resultValue;
        }
        /// <summary>
        /// Cloning passes this cell to the protected copy constructor, so the new cell comes from
        /// the template path instead of a fresh Initialize.
        /// </summary>
        protected internal override Cell CreateInstance()
        {
            return new SummaryCell( this );
        }

        /// <summary>
        /// Starts from the base borders and removes only the right edge, and only when the cell has
        /// both a parent column and a parent grid.
        /// </summary>
        public override Borders Borders
        {
            get
            {
                Borders borders = base.Borders;

                // The right border is removed on every column but the last visible one.
                if( this.ParentColumn != null && this.ParentGrid != null )
                {
                    // With five columns, VisibleIndex values 0 to 3 give a zero right border and
                    // index 4 keeps the base value.
                    if( this.ParentColumn.VisibleIndex < this.ParentGrid.Columns.Count - 1 )
                    {
                        borders.Right = 0;
                    }
                }

                return borders;
            }
        }

        // Properties ()
        [Description( "The datatype of the statistical function result." )]
        [Category( "Data" )]
        [TypeConverter( "Xceed.Grid.Design.DataTypeConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [ApplyToDesigner( true )]
        [RefreshProperties( RefreshProperties.All )]
        public Type ResultDataType
        {
            // Resolved in order: a stored explicit type, then the ambient type when
            // IsResultDataTypeAmbient reports true, then DefaultResultDataType.
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.ResultDataTypePropertyKey );
                // PropertyNotSetObject marks an absent entry in the property store, which is
                // different from a stored null.
                if( propertyValue != PropertyNotSetObject )
                    return ( Type )propertyValue;

                // IsResultDataTypeAmbient is virtual, so a subclass can turn off the ambient
                // lookup and make an unset cell use DefaultResultDataType directly.
                if( this.IsResultDataTypeAmbient )
                    return this.AmbientResultDataType;

                return this.DefaultResultDataType;
            }
            // The same sequence is followed by every statistic-related setter in this class: skip
            // when unchanged, store, reset the group's stat functions, invalidate, then raise the
            // event.
            set
            {

                // Assigning the same value again causes no reset, no repaint and no event.
                if( this.IsPropertyDefined( SummaryCell.ResultDataTypePropertyKey ) &&
                   value.Equals( this.GetPropertyValue( SummaryCell.ResultDataTypePropertyKey ) ) == true )
                {

                    return;
                }



                this.SetPropertyValue( SummaryCell.ResultDataTypePropertyKey, value );

                // A cell that is not yet in a row, or whose row has no group, still stores the
                // value; there are just no group results to reset.
                GroupBase group = null;
                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                // The reset comes before SmartInvalidate so that the repaint it schedules reads a
                // result computed with the new type.
                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnResultDataTypeChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Hidden from the property grid; it is true exactly when no explicit ResultDataType is
        /// stored.
        /// </summary>
        [Browsable( false )]
        public virtual bool IsResultDataTypeAmbient
        {
            get
            {
                return ( !this.IsPropertyDefined( SummaryCell.ResultDataTypePropertyKey ) );
            }
        }

        /// <summary>
        /// Does nothing when no explicit value is stored, so calling it on an unset cell neither
        /// resets results nor raises the event.
        /// </summary>
        public void ResetResultDataType()
        {
            if( this.IsPropertyDefined( SummaryCell.ResultDataTypePropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.ResultDataTypePropertyKey );

                GroupBase group = null;
                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnResultDataTypeChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Found by name by the designer serializer, so only explicitly set types are written out;
        /// ambient or default types are not persisted.
        /// </summary>
        private bool ShouldSerializeResultDataType()
        {
            return this.IsPropertyDefined( SummaryCell.ResultDataTypePropertyKey );
        }

        /// <summary>
        /// Handlers are kept in the base class's keyed handler store under
        /// ResultDataTypeChangedEventKey instead of a delegate field.
        /// </summary>
        [Description( "Raised when the value of the ResultDataType property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler ResultDataTypeChanged
        {
            add
            {
                this.AddHandler( SummaryCell.ResultDataTypeChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.ResultDataTypeChangedEventKey, value );
            }
        }

        /// <summary>
        /// Null by default, which makes GetValue return null when no column can supply a type.
        /// </summary>
        protected virtual Type DefaultResultDataType
        {
            get
            {
                return null;
            }
        }

        protected virtual void OnResultDataTypeChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.ResultDataTypeChangedEventKey, e );
        }

        /// <summary>
        /// Prefers the column named by StatFieldName over the cell's own column; a cell under a
        /// "Total" column with StatFieldName "Price" takes the Price column's DataType, and uses
        /// Total's only when the grid has no column named "Price".
        /// </summary>
        protected virtual Type AmbientResultDataType
        {
            get
            {
                Column valueColumn = null;
                DetailGrid grid = this.ParentGrid;
                if( grid != null )
                    valueColumn = grid.Columns[ this.StatFieldName ];

                if( valueColumn == null )
                    valueColumn = this.ParentColumn;

                if( valueColumn != null )
                    return valueColumn.DataType;

                // Reached only when the cell has neither a matching column nor a parent column.
                return this.DefaultResultDataType;
            }
        }

        [Category( "Data" )]
        [Description( "Indicates for what group level the running statistical function will be calculated." )]
        [ApplyToDesigner( true )]
        public int RunningStatGroupLevel
        {
            // Same resolution order as ResultDataType: explicit value, then the SummaryRow's level
            // when ambient, then -1.
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.RunningStatGroupLevelPropertyKey );
                if( propertyValue != PropertyNotSetObject )
                    return ( int )propertyValue;

                if( this.IsRunningStatGroupLevelAmbient )
                    return this.AmbientRunningStatGroupLevel;

                return this.DefaultRunningStatGroupLevel;
            }
            // A level change alters which groups a running statistic spans, so the parent group's
            // stat functions are reset before the repaint.
            set
            {

                if( this.IsPropertyDefined( SummaryCell.RunningStatGroupLevelPropertyKey ) &&
                    value.Equals( this.GetPropertyValue( SummaryCell.RunningStatGroupLevelPropertyKey ) ) == true )
                {

                    return;
                }



                this.SetPropertyValue( SummaryCell.RunningStatGroupLevelPropertyKey, value );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnRunningStatGroupLevelChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True exactly when no explicit level is stored; virtual so subclasses can disable
        /// inheriting the row's level.
        /// </summary>
        [Browsable( false )]
        public virtual bool IsRunningStatGroupLevelAmbient
        {
            get
            {
                return ( !this.IsPropertyDefined( SummaryCell.RunningStatGroupLevelPropertyKey ) );
            }
        }

        /// <summary>
        /// Returns to the ambient or default level and, like the other resets, does nothing when no
        /// explicit level is stored.
        /// </summary>
        public void ResetRunningStatGroupLevel()
        {
            if( this.IsPropertyDefined( SummaryCell.RunningStatGroupLevelPropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.RunningStatGroupLevelPropertyKey );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnRunningStatGroupLevelChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Only an explicitly set level is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeRunningStatGroupLevel()
        {
            return this.IsPropertyDefined( SummaryCell.RunningStatGroupLevelPropertyKey );
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the RunningStatGroupLevel property is changed." )]
        public event EventHandler RunningStatGroupLevelChanged
        {
            add
            {
                this.AddHandler( SummaryCell.RunningStatGroupLevelChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.RunningStatGroupLevelChangedEventKey, value );
            }
        }

        /// <summary>
        /// -1 is the level used when neither an explicit value nor a parent row is available;
        /// GetVariableText uses the same -1 when the parent row is not a SummaryRow.
        /// </summary>
        protected virtual int DefaultRunningStatGroupLevel
        {
            get
            {
                return -1;
            }
        }

        protected virtual void OnRunningStatGroupLevelChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.RunningStatGroupLevelChangedEventKey, e );
        }

        /// <summary>
        /// Inherits the parent row's RunningStatGroupLevel; the parent row is cast directly to
        /// SummaryRow, so this path depends on the cell sitting in a SummaryRow.
        /// </summary>
        protected virtual int AmbientRunningStatGroupLevel
        {
            get
            {
                if( this.ParentRow != null )
                    return ( ( SummaryRow )this.ParentRow ).RunningStatGroupLevel;

                return this.DefaultRunningStatGroupLevel;
            }
        }

        [Description( "The position of the SummaryCell's title." )]
        [Category( "Appearance" )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public TitlePosition TitlePosition
        {
            // Has no ambient step: an unset position always comes from DefaultTitlePosition.
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.TitlePositionPropertyKey );
                if( propertyValue != PropertyNotSetObject )
                    return ( TitlePosition )propertyValue;

                return this.DefaultTitlePosition;
            }
            // A title position change does not alter the statistic, so no group reset is done; the
            // whole parent row is invalidated instead of only this cell.
            set
            {

                if( this.IsPropertyDefined( SummaryCell.TitlePositionPropertyKey ) &&
                    value.Equals( this.GetPropertyValue( SummaryCell.TitlePositionPropertyKey ) ) == true )
                {

                    return;
                }


                this.SetPropertyValue( SummaryCell.TitlePositionPropertyKey, value );

                if( this.ParentRow != null )
                    this.ParentRow.SmartInvalidate( false, true );

                // Raise the event
                this.OnTitlePositionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// PreferablyLeft is used whenever no explicit position is stored.
        /// </summary>
        protected virtual TitlePosition DefaultTitlePosition
        {
            get
            {
                return TitlePosition.PreferablyLeft;
            }
        }

        /// <summary>
        /// Restores the default position, repaints the parent row and raises the event, but only
        /// when a position was explicitly stored.
        /// </summary>
        public void ResetTitlePosition()
        {
            if( this.IsPropertyDefined( SummaryCell.TitlePositionPropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.TitlePositionPropertyKey );

                if( this.ParentRow != null )
                    this.ParentRow.SmartInvalidate( false, true );
                
                // Raise the event
                this.OnTitlePositionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Only an explicitly set position is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeTitlePosition()
        {
            return this.IsPropertyDefined( SummaryCell.TitlePositionPropertyKey );
        }

        [Description( "Raised when the value of the TitlePosition property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler TitlePositionChanged
        {
            add
            {
                this.AddHandler( SummaryCell.TitlePositionChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.TitlePositionChangedEventKey, value );
            }
        }

        protected virtual void OnTitlePositionChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.TitlePositionChangedEventKey, e );
        }

        /// <summary>
        /// Hidden from the designer, IntelliSense and serialization while still forwarding to the
        /// base property, because an editable summary cell would conflict with SetValue refusing
        /// every write.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public new bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
            }
        }

        /// <summary>
        /// Hidden forwarding wrapper over the base reset.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public new void ResetReadOnly()
        {
            base.ResetReadOnly();
        }

        /// <summary>
        /// Hidden re-declaration that attaches handlers straight to the base event, so subscribers
        /// still receive base notifications.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        public new event EventHandler ReadOnlyChanged
        {
            add
            {
                base.ReadOnlyChanged += value;
            }
            remove
            {
                base.ReadOnlyChanged -= value;
            }
        }

        /// <summary>
        /// True so an unset summary cell is read-only, matching SetValue.
        /// </summary>
        protected override bool DefaultReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports false so this cell's ReadOnly state does not come from an ambient source.
        /// </summary>
        [Browsable( false )]
        public override bool IsReadOnlyAmbient
        {
            get
            {
                return false;
            }
        }

        [Category( "Data" )]
        [Description( "The fieldname of the column whose values are to be used to calculate the StatFunction." )]
        [TypeConverter( "Xceed.Grid.Design.StatFieldNameConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [ApplyToDesigner( true )]
        [RefreshProperties( RefreshProperties.All )]
        public string StatFieldName
        {
            // An unset name falls back to DefaultStatFieldName, which is the cell's own FieldName.
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.StatFieldNamePropertyKey );
                if( propertyValue != PropertyNotSetObject )
                    return ( string )propertyValue;

                return this.DefaultStatFieldName;
            }
            // Assigning null is treated as a reset, so null is never stored and the name reverts
            // to the default.
            set
            {
                if( value == null )
                {
                    this.ResetStatFieldName();
                    return;
                }


                // Comparison uses string.Equals, which is case-sensitive, so "price" and "Price"
                // count as different names and both trigger a reset.
                if( this.IsPropertyDefined( SummaryCell.StatFieldNamePropertyKey ) &&
                    value.Equals( this.GetPropertyValue( SummaryCell.StatFieldNamePropertyKey ) ) == true )
                {

                    return;
                }



                this.SetPropertyValue( SummaryCell.StatFieldNamePropertyKey, value );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnStatFieldNameChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// With no explicit name, the statistic is computed over the field this cell is bound to.
        /// </summary>
        protected virtual string DefaultStatFieldName
        {
            get
            {
                return this.FieldName;
            }
        }

        /// <summary>
        /// Removes only an explicit name; afterwards StatFieldName, AmbientResultDataType and the
        /// STATCOLUMN variables all follow FieldName again.
        /// </summary>
        public void ResetStatFieldName()
        {
            if( this.IsPropertyDefined( SummaryCell.StatFieldNamePropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.StatFieldNamePropertyKey );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnStatFieldNameChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Only an explicitly set field name is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeStatFieldName()
        {
            return this.IsPropertyDefined( SummaryCell.StatFieldNamePropertyKey );
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the StatFieldName property is changed." )]
        public event EventHandler StatFieldNameChanged
        {
            add
            {
                this.AddHandler( SummaryCell.StatFieldNameChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.StatFieldNameChangedEventKey, value );
            }
        }

        protected virtual void OnStatFieldNameChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.StatFieldNameChangedEventKey, e );
        }

        [Description( "The statistical function used by the SummaryCell to calculate its value." )]
        [Category( "Data" )]
        [RefreshProperties( RefreshProperties.All )]
        [ApplyToDesigner( true )]
        public StatFunction StatFunction
        {
            // Unset means DefaultStatFunction, which is None, so GetValue returns null and
            // DefaultVisible is false.
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.StatFunctionPropertyKey );
                if( propertyValue != PropertyNotSetObject )
                    return ( StatFunction )propertyValue;

                return this.DefaultStatFunction;
            }
            // Assigning None is treated as a reset, so None is never stored as an explicit value.
            set
            {
                if( value == StatFunction.None )
                {
                    this.ResetStatFunction();
                    return;
                }


                // Setting the stored function again is skipped, so the group reset and event
                // happen only on real changes.
                if( this.IsPropertyDefined( SummaryCell.StatFunctionPropertyKey ) &&
                    value.Equals( this.GetPropertyValue( SummaryCell.StatFunctionPropertyKey ) ) == true )
                {

                    return;
                }



                // Changing the function also changes DefaultVisible, which is why the invalidation
                // below passes through SmartInvalidate.
                this.SetPropertyValue( SummaryCell.StatFunctionPropertyKey, value );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnStatFunctionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// None keeps a fresh cell empty and hidden until a function is chosen.
        /// </summary>
        protected virtual StatFunction DefaultStatFunction
        {
            get
            {
                return StatFunction.None;
            }
        }

        /// <summary>
        /// Same effect as setting StatFunction to None: the explicit entry is removed, results are
        /// reset and the event is raised.
        /// </summary>
        public void ResetStatFunction()
        {
            if( this.IsPropertyDefined( SummaryCell.StatFunctionPropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.StatFunctionPropertyKey );

                GroupBase group = null;

                if( this.ParentRow != null )
                    group = this.ParentRow.ParentGroup;

                if( group != null )
                    group.ResetStatFunctionsFromThisGroupOn();

                this.SmartInvalidate( false, true );

                // Raise the event
                this.OnStatFunctionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Only an explicitly set function is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeStatFunction()
        {
            return this.IsPropertyDefined( SummaryCell.StatFunctionPropertyKey );
        }

        [Description( "Raised when the value of the StatFunction property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler StatFunctionChanged
        {
            add
            {
                this.AddHandler( SummaryCell.StatFunctionChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.StatFunctionChangedEventKey, value );
            }
        }

        protected virtual void OnStatFunctionChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.StatFunctionChangedEventKey, e );
        }

        [Browsable( false )]
        public virtual string Title
        {
            // Expands each %NAME% token of TitleFormat into GetVariableText(NAME) and each %% into
            // a single percent sign; for "Total: %SUM% (%%)" the result is "Total: " plus the text
            // for SUM, then " (%)".
            get
            {
                // No title is produced outside a group, since the variables describe group
                // statistics.
                if( this.ParentRow == null || this.ParentRow.ParentGroup == null )
                    return string.Empty;

                if( this.TitleFormat.Length == 0 )
                    return string.Empty;

                string titleFormat = this.TitleFormat;
                // Sized to the format length as a first guess; expanded variables may grow it.
                StringBuilder titleBuilder = new StringBuilder( titleFormat.Length );

                // Start at the beginning
                int startSubString = 0;

                // Locate the index of the first % character, if there is one
                int indexOfFirstPercent = titleFormat.IndexOf( '%' );

                // Each pass copies the literal text before a token, then consumes the token up to
                // and including its closing percent sign.
                while( indexOfFirstPercent != -1 )
                {
                    // Add the section that doesn't contains the variable.
                    titleBuilder.Append( titleFormat.Substring( startSubString, indexOfFirstPercent - startSubString ) );

                    // Start where the % character is
                    startSubString = indexOfFirstPercent + 1;

                    // Locate the next % character 
                    indexOfFirstPercent = titleFormat.IndexOf( '%', startSubString );

                    // Format is: ...xxxx%variable%xx..., thus can't be -1 if the first one was found
                    if( indexOfFirstPercent == -1 )
                    {
                        // The TitleFormat setter rejects odd percent counts, so an unpaired % is
                        // treated as an internal error here rather than as bad input.
                        throw new GridInternalException( "The value of the TitleFormat property is set to an unexpected value : " + titleFormat + "." );
                    }

                    // Handle the special case: %% = %
                    if( indexOfFirstPercent == startSubString )
                    {
                        // An empty token such as %% (the closing % found right after the opening
                        // one) produces one literal percent sign and calls no variable lookup.
                        titleBuilder.Append( '%' );
                    }
                    else
                    {
                        // In the example, start is 8 and the closing % is at 11, so the variable
                        // name passed is "SUM".
                        titleBuilder.Append( this.GetVariableText( titleFormat.Substring( startSubString, indexOfFirstPercent - startSubString ) ) );
                    }

                    // Skip the current % character
                    startSubString = indexOfFirstPercent + 1;

                    // Locate the next % character 
                    indexOfFirstPercent = titleFormat.IndexOf( '%', startSubString );
                }

                // Copies whatever literal text follows the last closing % sign, or the whole
                // format when it contains no % at all.
                titleBuilder.Append( titleFormat.Substring( startSubString ) );
                return titleBuilder.ToString();
            }
        }

        [Description( "A string used to dynamically create the SummaryCell's Title." )]
        [Category( "Appearance" )]
        [Localizable( true )]
        [ApplyToDesigner( true )]
        public string TitleFormat
        {
            get
            {
                object propertyValue = this.GetPropertyValue( SummaryCell.TitleFormatPropertyKey );
                if( propertyValue != PropertyNotSetObject )
                    return ( string )propertyValue;

                return this.DefaultTitleFormat;
            }
            // Null resets to the default empty format; any other value must pass the percent-count
            // check before it is stored.
            set
            {
                if( value == null )
                {
                    this.ResetTitleFormat();
                    return;
                }

                if( this.IsPropertyDefined( SummaryCell.TitleFormatPropertyKey ) &&
                    value.Equals( this.GetPropertyValue( SummaryCell.TitleFormatPropertyKey ) ) == true )
                {
                    return;
                }

                // Throws an exception if the title format is not valid.
                int percentSignCount = 0;

                // Counts every % sign, including those inside %% pairs, so "%SUM% (%%)" counts
                // four and is accepted.
                foreach( char c in value.ToCharArray() )
                {
                    if( c == '%' )
                        percentSignCount += 1;
                }

                // An odd count means some token has no closing sign; rejecting it here keeps
                // Title's parser from reaching its internal error.
                if( percentSignCount % 2 != 0 )
                    throw new ArgumentException( "The TitleFormat property must contain an even number of percent (%) characters.", "TitleFormat" );

                this.SetPropertyValue( SummaryCell.TitleFormatPropertyKey, value );

                // Only the row is repainted; the title does not affect the statistic, so no group
                // reset is needed.
                if( this.ParentRow != null )
                    this.ParentRow.SmartInvalidate( false, true );

                // Raise the event
                this.OnTitleFormatChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Empty by default, which makes Title return an empty string.
        /// </summary>
        protected virtual string DefaultTitleFormat
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns to the empty default format and repaints the parent row, but only when a format
        /// was explicitly set.
        /// </summary>
        public void ResetTitleFormat()
        {
            if( this.IsPropertyDefined( SummaryCell.TitleFormatPropertyKey ) )
            {
                this.RemovePropertyValue( SummaryCell.TitleFormatPropertyKey );

                if( this.ParentRow != null )
                    this.ParentRow.SmartInvalidate( false, true );

                // Raise the event
                this.OnTitleFormatChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Only an explicitly set format is serialized by the designer.
        /// </summary>
        private bool ShouldSerializeTitleFormat()
        {
            return this.IsPropertyDefined( SummaryCell.TitleFormatPropertyKey );
        }

        [Description( "Raised when the value of the TitleFormat property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler TitleFormatChanged
        {
            add
            {
                this.AddHandler( SummaryCell.TitleFormatChangedEventKey, value );
            }
            remove
            {
                this.RemoveHandler( SummaryCell.TitleFormatChangedEventKey, value );
            }
        }

        protected virtual void OnTitleFormatChanged( EventArgs e )
        {
            this.RaiseEvent( SummaryCell.TitleFormatChangedEventKey, e );
        }

        /// <summary>
        /// Summary cells cannot take focus by default, since they hold nothing to edit.
        /// </summary>
        protected override bool DefaultCanBeCurrent
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The cell is shown by default only when a statistic is configured; setting or resetting
        /// StatFunction therefore also changes default visibility.
        /// </summary>
        protected override bool DefaultVisible
        {
            get
            {
                return ( this.StatFunction != StatFunction.None );
            }
        }

        [Browsable( false )]
        public override bool IsCellViewerManagerAmbient
        {
            // Reports false so this cell does not take its viewer manager from an ambient source.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves one title variable: the name is first split by SummaryRow.ExtractParameters,
        /// the row gets the first chance to produce text, and only when it returns an empty string
        /// are the two column variables handled here.
        /// </summary>
        protected virtual string GetVariableText( string variableName )
        {
            if( variableName == null )
                throw new ArgumentNullException( "variableName" );

            SummaryRow summaryRow = this.ParentRow as SummaryRow;

            string functionName, parameters, format;
            // The running level starts from the row's level, or -1 outside a SummaryRow, and
            // ExtractParameters may replace it through the ref argument with a level written
            // inside the variable.
            int runningStatGroupLevel = ( summaryRow == null ) ? -1 : summaryRow.RunningStatGroupLevel;

            SummaryRow.ExtractParameters( variableName, out functionName, out parameters, out format, ref runningStatGroupLevel );

            if( summaryRow != null )
            {
                // The cell's own FormatProvider takes precedence; the row's provider is used only
                // when the cell has none.
                System.IFormatProvider provider = this.FormatProvider ?? summaryRow.FormatProvider;

                string functionResult = summaryRow.GetVariableTextCore( functionName, parameters, format, runningStatGroupLevel, provider );

                // An empty result from the row means it did not handle the variable, so control
                // falls through to the cases below.
                if( functionResult.Length > 0 )
                    return functionResult;
            }

            switch( functionName )
            {
                // Returns the configured field name itself, or "Unknown" when it is empty.
                case "STATCOLUMNFIELDNAME":
                {
                    if( this.StatFieldName != string.Empty )
                        return this.StatFieldName;

                    return "Unknown";
                }

                // Returns the title of the column named by StatFieldName, or "Unknown" when no
                // such column exists or there is no parent grid.
                case "STATCOLUMNTITLE":
                {
                    Column statColumn = null;

                    if( this.ParentGrid != null )
                        statColumn = this.ParentGrid.Columns[ this.StatFieldName ];

                    if( statColumn != null )
                    {
                        return statColumn.Title;
                    }
                    else
                    {
                        return "Unknown";
                    }
                }
            }

            // A variable that neither the row nor this method recognizes expands to nothing, so it
            // simply disappears from the title.
            return string.Empty;
        }

        // internal ( package ) fields 

        internal static readonly Type SummaryCellType = typeof( SummaryCell );

        // private fields 
        private static readonly object ResultDataTypePropertyKey = new object();
        private static readonly object ResultDataTypeChangedEventKey = new object();

        private static readonly object RunningStatGroupLevelPropertyKey = new object();
        private static readonly object RunningStatGroupLevelChangedEventKey = new object();

        private static readonly object TitlePositionPropertyKey = new object();
        private static readonly object TitlePositionChangedEventKey = new object();

        private static readonly object StatFieldNamePropertyKey = new object();
        private static readonly object StatFieldNameChangedEventKey = new object();

        private static readonly object StatFunctionPropertyKey = new object();
        private static readonly object StatFunctionChangedEventKey = new object();

        private static readonly object TitleFormatPropertyKey = new object();
        private static readonly object TitleFormatChangedEventKey = new object();


    }
}
