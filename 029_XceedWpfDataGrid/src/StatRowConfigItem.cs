/*
 * Holds one editable statistic-row setting: the field that shows the result, the field that feeds
 * the statistic, the function kind, the label and the converter parameter. Each property setter
 * raises PropertyChanged only when the value actually changes. The constructor fills the source
 * field and function kind from a StatFunction; callers then edit through the properties, call
 * Validate to refresh HasError and ErrorMsg, and can use ShallowCopy to edit a duplicate. Equality
 * compares every setting except IsNew and the error state, while the hash uses only
 * VisiblePosition.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using Xceed.Wpf.DataGrid.Settings;
using Xceed.Wpf.DataGrid.Stats;


namespace Xceed.Wpf.DataGrid
{
    [DebuggerDisplay( "{DisplayColumnTitle} - {StatFunctionType}" )]
    internal sealed class StatRowConfigItem : IEquatable<StatRowConfigItem>, INotifyPropertyChanged
    {
        /// <summary>
        /// These names are passed to PropertyChanged and must match the property names exactly, or
        /// bound listeners will not refresh.
        /// </summary>
        internal const string CanEditPropertyName = "CanEdit";
        internal const string DisplayColumnTitlePropertyName = "DisplayColumnTitle";
        internal const string DisplayFieldNamePropertyName = "DisplayFieldName";
        internal const string ErrorMsgPropertyName = "ErrorMsg";
        internal const string HasErrorPropertyName = "HasError";
        internal const string IsAutoCreatedPropertyName = "IsAutoCreated";
        internal const string IsNewPropertyName = "IsNew";
        internal const string LabelPropertyName = "Label";
        internal const string LabelPlacementPropertyName = "LabelPlacement";
        internal const string ResultPropertyNamePropertyName = "ResultPropertyName";
        internal const string ResultConverterParameterPropertyName = "ResultConverterParameter";
        internal const string SourceColumnTitlePropertyName = "SourceColumnTitle";
        internal const string SourceFieldNamePropertyName = "SourceFieldName";
        internal const string StatFunctionTypePropertyName = "StatFunctionType";
        internal const string VisiblePositionPropertyName = "VisiblePosition";

        /// <summary>
        /// Compared by Equals and the only input to GetHashCode.
        /// </summary>
        private int m_visiblePosition;
        private bool m_isNew;
        private bool m_isAutoCreated;

        private string m_displayFieldName;
        private string m_displayColumnTitle;

        private string m_sourceFieldName;
        private string m_sourceColumnTitle;

        private StatFunctionType m_statFunctionType;

        private string m_resultPropertyName;

        private string m_resultConverterParameter;
        private CellLabelPlacement m_labelPlacement;
        private string m_label;

        private bool m_hasError;
        /// <summary>
        /// Starts empty rather than null, so ErrorMsg reads as no message before Validate has run.
        /// </summary>
        private string m_errorMsg = string.Empty;

        /// <summary>
        /// Leaves every string null except ErrorMsg and every other field at its type's default.
        /// </summary>
        internal StatRowConfigItem()
        {
        }

        /// <summary>
        /// fieldName becomes the display field, while the source field and function kind come from
        /// statFunction. A null statFunction leaves SourceFieldName null, and the kind is whatever
        /// GetStatFunctionType returns for it. Neither column title is set here.
        /// </summary>
        internal StatRowConfigItem( string fieldName, string resultPropertyName, object label, CellLabelPlacement labelPlacement, string resultConverterParameter, StatFunction statFunction, bool isAutoCreated )
        {
            var statFunctionType = StatisticsSettingsHelper.GetStatFunctionType( statFunction );

            m_displayFieldName = fieldName;
            m_sourceFieldName = statFunction?.SourcePropertyName;
            m_statFunctionType = statFunctionType;
            m_resultPropertyName = resultPropertyName;
            m_labelPlacement = labelPlacement;
            // The label object is kept only as its ToString text; a null label stays null.
            m_label = label != null ? label.ToString() : null;
            m_resultConverterParameter = resultConverterParameter;

            m_isAutoCreated = isAutoCreated;
        }

        public int VisiblePosition
        {
            get
            {
                return m_visiblePosition;
            }
            set
            {
                // Returning early on an equal value keeps listeners from seeing a change that did
                // not happen; the other setters follow the same rule.
                if( value == m_visiblePosition )
                    return;

                m_visiblePosition = value;
                this.OnPropertyChanged( StatRowConfigItem.VisiblePositionPropertyName );
            }
        }

        public bool IsNew
        {
            get
            {
                return m_isNew;
            }
            set
            {
                if( value == m_isNew )
                    return;

                m_isNew = value;
                this.OnPropertyChanged( StatRowConfigItem.IsNewPropertyName );
            }
        }

        public bool IsAutoCreated
        {
            get
            {
                return m_isAutoCreated;
            }
            set
            {
                if( value == m_isAutoCreated )
                    return;

                m_isAutoCreated = value;
                this.OnPropertyChanged( StatRowConfigItem.IsAutoCreatedPropertyName );
            }
        }

        public bool HasError
        {
            get
            {
                return m_hasError;
            }
            // Private, so only Validate changes the error state.
            private set
            {
                if( value == m_hasError )
                    return;

                m_hasError = value;
                this.OnPropertyChanged( StatRowConfigItem.HasErrorPropertyName );
            }
        }

        public string ErrorMsg
        {
            get
            {
                return m_errorMsg;
            }
            private set
            {
                if( value == m_errorMsg )
                    return;

                m_errorMsg = value;
                this.OnPropertyChanged( StatRowConfigItem.ErrorMsgPropertyName );
            }
        }

        /// <summary>
        /// Computed from StatFunctionType and never stored: false for the four function kinds
        /// listed, true for every other kind, including None.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                switch( this.StatFunctionType )
                {
                    case StatFunctionType.StandardDeviationFunction:
                    case StatFunctionType.VarianceFunction:
                    case StatFunctionType.CovarianceFunction:
                    case StatFunctionType.CorrelationCoefficientFunction:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public string DisplayFieldName
        {
            get
            {
                return m_displayFieldName;
            }
            set
            {
                if( value == m_displayFieldName )
                    return;

                m_displayFieldName = value;
                this.OnPropertyChanged( StatRowConfigItem.DisplayFieldNamePropertyName );
            }
        }

        public string DisplayColumnTitle
        {
            get
            {
                return m_displayColumnTitle;
            }
            set
            {
                if( value == m_displayColumnTitle )
                    return;

                m_displayColumnTitle = value;
                this.OnPropertyChanged( StatRowConfigItem.DisplayColumnTitlePropertyName );
            }
        }

        public string SourceFieldName
        {
            get
            {
                return m_sourceFieldName;
            }
            set
            {
                if( value == m_sourceFieldName )
                    return;

                m_sourceFieldName = value;
                this.OnPropertyChanged( StatRowConfigItem.SourceFieldNamePropertyName );
            }
        }

        public string SourceColumnTitle
        {
            get
            {
                return m_sourceColumnTitle;
            }
            set
            {
                if( value == m_sourceColumnTitle )
                    return;

                m_sourceColumnTitle = value;
                this.OnPropertyChanged( StatRowConfigItem.SourceColumnTitlePropertyName );
            }
        }

        public StatFunctionType StatFunctionType
        {
            get
            {
                return m_statFunctionType;
            }
            set
            {
                if( value == m_statFunctionType )
                    return;

                m_statFunctionType = value;
                this.OnPropertyChanged( StatRowConfigItem.StatFunctionTypePropertyName );
                // CanEdit has no setter, so its change is announced here alongside the function
                // kind it depends on.
                this.OnPropertyChanged( StatRowConfigItem.CanEditPropertyName );
            }
        }

        public CellLabelPlacement LabelPlacement
        {
            get
            {
                return m_labelPlacement;
            }
            set
            {
                if( value == m_labelPlacement )
                    return;

                m_labelPlacement = value;
                this.OnPropertyChanged( StatRowConfigItem.LabelPlacementPropertyName );
            }
        }

        public string Label
        {
            get
            {
                return m_label;
            }
            set
            {
                if( value == m_label )
                    return;

                m_label = value;
                this.OnPropertyChanged( StatRowConfigItem.LabelPropertyName );
            }
        }

        public string ResultPropertyName
        {
            get
            {
                return m_resultPropertyName;
            }
            set
            {
                if( value == m_resultPropertyName )
                    return;

                m_resultPropertyName = value;
                this.OnPropertyChanged( StatRowConfigItem.ResultPropertyNamePropertyName );
            }
        }

        public string ResultConverterParameter
        {
            get
            {
                return m_resultConverterParameter;
            }
            set
            {
                if( value == m_resultConverterParameter )
                    return;

                m_resultConverterParameter = value;
                this.OnPropertyChanged( StatRowConfigItem.ResultConverterParameterPropertyName );
            }
        }

        /// <summary>
        /// Uses only VisiblePosition, which Equals also compares, so equal items always hash alike,
        /// and items sharing a position share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return m_visiblePosition.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            // Null or any other type is unequal; otherwise the typed Equals decides.
            var otherStatCellHelper = obj as StatRowConfigItem;
            if( otherStatCellHelper == null )
                return false;

            return this.Equals( otherStatCellHelper );
        }

        public override string ToString()
        {
            return string.Format( "{0} - {1}", this.DisplayColumnTitle, this.StatFunctionType );
        }

        /// <summary>
        /// MemberwiseClone copies every field, so the copy shares the string references and also
        /// starts with the same PropertyChanged subscribers, since the event's delegate field is
        /// copied too.
        /// </summary>
        internal StatRowConfigItem ShallowCopy()
        {
            return (StatRowConfigItem)this.MemberwiseClone();
        }

        /// <summary>
        /// Each missing setting adds ", name" to the list, and Substring(2) strips the leading
        /// separator. For example, with the source field and statistic missing, the count is 2 and
        /// the list is ", Source Column, Statistic", so the message becomes "Missing required
        /// fields: Source Column, Statistic".
        /// </summary>
        internal void Validate()
        {
            var nbMissingFields = 0;
            var missingFields = string.Empty;

            // An empty string counts as missing, just as null does.
            if( string.IsNullOrEmpty( this.DisplayFieldName ) )
            {
                nbMissingFields++;
                missingFields += ", Display Column";
            }
            if( string.IsNullOrEmpty( this.SourceFieldName ) )
            {
                nbMissingFields++;
                missingFields += ", Source Column";
            }
            // None means no statistic has been chosen yet.
            if( this.StatFunctionType == StatFunctionType.None )
            {
                nbMissingFields++;
                missingFields += ", Statistic";
            }
            switch( nbMissingFields )
            {
                // A valid item clears any error left by an earlier call.
                case 0:
                    {
                        this.HasError = false;
                        this.ErrorMsg = string.Empty;
                    }
                    break;
                // Exactly one missing setting gets the singular wording; two or three get the
                // plural.
                case 1:
                    {
                        this.HasError = true;
                        this.ErrorMsg = "Missing required field: " + missingFields.Substring( 2 );
                    }
                    break;
                default:
                    {
                        this.HasError = true;
                        this.ErrorMsg = "Missing required fields: " + missingFields.Substring( 2 );
                    }
                    break;
            }
        }

        #region IEquatable<StatRowConfigItem> Members

        /// <summary>
        /// Identical instances match at once; the casts to object make this a reference comparison.
        /// </summary>
        public bool Equals( StatRowConfigItem obj )
        {
            if( (object)obj == (object)this )
                return true;

            if( obj == null )
                return false;

            // Strings are compared by content. IsNew, HasError and ErrorMsg are left out, so an
            // item still equals a copy that differs only in those.
            return obj.m_isAutoCreated == m_isAutoCreated
                && obj.m_visiblePosition == m_visiblePosition
                && obj.m_displayFieldName == m_displayFieldName
                && obj.m_displayColumnTitle == m_displayColumnTitle
                && obj.m_sourceFieldName == m_sourceFieldName
                && obj.m_sourceColumnTitle == m_sourceColumnTitle
                && obj.m_statFunctionType == m_statFunctionType
                && obj.m_resultPropertyName == m_resultPropertyName
                && obj.m_resultConverterParameter == m_resultConverterParameter
                && obj.m_labelPlacement == m_labelPlacement
                && obj.m_label == m_label;
        }

        #endregion

        #region INotifyPropertyChanged Members

        [SuppressMessage( "Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Framework conformity, derived data." )]

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the item as sender, or does nothing when there are no subscribers.
        /// </summary>
        private void OnPropertyChanged( string name )
        {
            if( this.PropertyChanged != null )
            {
                this.PropertyChanged( this, new PropertyChangedEventArgs( name ) );
            }
        }

        #endregion
    }
}
