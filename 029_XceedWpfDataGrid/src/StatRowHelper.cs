using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using Xceed.Wpf.DataGrid.Stats;


namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// Matches statistic cells to stat functions by result property name. When autoMatch is set, it
    /// also picks one stat function for each unused source field, for cells that do not exist yet.
    /// </summary>
    internal static class StatRowHelper
    {
        //out of the available values in the stats collection, we need to find those that are not associated with a stat cell (auto-created or not)
        //for each value that is not already associated with at least one value,
        //  we need an another mapping information that indicate how to create the cell.
        //  we can do that only if we can unambiguously associate the value with the cell
        //  for that, we get all the stat functions, check the unique source field name they use and ignore any functions that are using a field name that isn't unique (same field name used more than once)


        [SuppressMessage( "Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's not supposed to be used outside this class." )]

        internal static IStatFunctionsMapping<T> GetStatFunctionsMapping<T>( StatFunctionCollection statFunctions, IEnumerable<T> statCells, bool autoMatch ) where T : IStatCell
        {
            var statFunctionsMapping = new StatFunctionsMapping<T>();

            if( statFunctions == null )
                return statFunctionsMapping;

            // Null functions or null cells give an empty mapping. The cells are keyed by FieldName
            // next, so two cells with the same FieldName, or one with a null FieldName, make
            // ToDictionary throw.
            if( statCells == null )
                return statFunctionsMapping;

            //setup all CellInfo that have a result property
            var statCellMap = statCells.ToDictionary( item => item.FieldName );

            var statCellFieldNames = new HashSet<string>();
            var statCellResultPropertyNames = new HashSet<string>();
            // A cell that is not auto-created but names a result keeps that result. An
            // auto-created cell keeps its result only when autoMatch is on and statFunctions
            // contains it. Otherwise an auto-created cell is left to be regenerated and frees its
            // field. A non-auto-created cell with no result is not mapped but still holds its
            // field.
            foreach( var statCellItem in statCellMap.Values )
            {
                var resultPropertyName = statCellItem.ResultPropertyName;

                bool statCellNeedDynamicAutoCreation;
                bool statCellNeedMapping;
                if( !string.IsNullOrEmpty( resultPropertyName ) )
                {
                    //no, has a target propertyName, so there is a statFunction for it
                    if( statCellItem.IsAutoCreated )
                    {
                        if( autoMatch && statFunctions.Contains( resultPropertyName ) )
                        {
                            statCellNeedDynamicAutoCreation = false;
                            statCellNeedMapping = true;
                        }
                        else
                        {
                            // we need to recreate the statCell info from the statFunction 
                            statCellNeedDynamicAutoCreation = true;
                            statCellNeedMapping = false;
                        }
                    }
                    else
                    {
                        statCellNeedDynamicAutoCreation = false;
                        statCellNeedMapping = true;
                    }
                }
                else
                {
                    //it could be an auto generation ever if there is a match 
                    statCellNeedDynamicAutoCreation = statCellItem.IsAutoCreated;
                    statCellNeedMapping = false;
                }

                //we group those statCells by target propertyName
                if( !statCellNeedDynamicAutoCreation )
                {
                    // A held field stops auto-detection below from producing a second cell for it.
                    statCellFieldNames.Add( statCellItem.FieldName );
                }
                if( statCellNeedMapping )
                {
                    // Functions whose result is already claimed by a cell are skipped below.
                    statCellResultPropertyNames.Add( resultPropertyName );
                    statFunctionsMapping.BindStatCell( statCellItem, resultPropertyName );
                }
            }

            //the rest of the function is about auto-detecting statFunction
            if( !autoMatch )
                return statFunctionsMapping;

            //find all the stat functions that are not related to a stat cell thru a target property name
            var availableStatFunctionOnFieldName = new Dictionary<string, StatFunction>();
            // Sources with two or more candidate functions, each function keyed by its result
            // name. A source is in at most one of these two dictionaries at a time.
            var availableStatFunctionWithDependencyOnFieldName = new Dictionary<string, Dictionary<string, StatFunction>>();

            foreach( var statFunction in statFunctions )
            {
                //we ignore those stat functions that are already mapped
                var resultPropertyName = statFunction.ResultPropertyName;
                if( string.IsNullOrEmpty( resultPropertyName ) || statCellResultPropertyNames.Contains( resultPropertyName ) )
                    continue;

                //they must be of the right type
                var sourcePropertyNames = statFunction.SourcePropertyNames;
                // Only a function that reads exactly one source field can be tied to a single
                // column.
                if( sourcePropertyNames == null || sourcePropertyNames.Length != 1 )
                    continue;

                // and use a statCell sourcePropertyName
                var sourcePropertyName = sourcePropertyNames.First();
                if( string.IsNullOrEmpty( sourcePropertyName ) || statCellFieldNames.Contains( sourcePropertyName ) )
                    continue;

                //the structure must be useful 
                Dictionary<string, StatFunction> currentMapping;
                if( availableStatFunctionWithDependencyOnFieldName.TryGetValue( sourcePropertyName, out currentMapping ) )
                {
                    // Dictionary.Add throws if two candidates for the same source share a result
                    // name.
                    currentMapping.Add( resultPropertyName, statFunction );
                    continue;
                }

                StatFunction firstStatFunction;
                if( availableStatFunctionOnFieldName.TryGetValue( sourcePropertyName, out firstStatFunction ) )
                {
                    //start accumulating statFunction. If we have only one at the end, we generate a stat cell for it.
                    availableStatFunctionOnFieldName.Remove( sourcePropertyName ); // remove from the temp structure

                    currentMapping = new Dictionary<string, StatFunction>()
                    {
                        { firstStatFunction.ResultPropertyName, firstStatFunction }, 
                        { resultPropertyName, statFunction } //read previous
                    };

                    availableStatFunctionWithDependencyOnFieldName.Add( sourcePropertyName, currentMapping );
                    continue;
                }

                availableStatFunctionOnFieldName.Add( sourcePropertyName, statFunction );
            }

            //We need to remove all statFunctions that depends on others (like average). The goal is to return only the functions that AREN'T bound to a statCell, AND they are no intermediary 
            foreach( var keyValuePair in availableStatFunctionWithDependencyOnFieldName )
            {
                // Functions that are prerequisites of another candidate, directly or through other
                // functions, are intermediaries and are dropped. Example: on one source, Sum,
                // Count and an Average whose prerequisites are Sum and Count leave only Average.
                // If more than one candidate remains, or none does, the source gets no automatic
                // cell.
                var availableStatFunctionWithDependency = keyValuePair.Value;

                //it means that we have multiple functions (multiple results) for the same sourcePropertyName
                foreach( var statFunction in availableStatFunctionWithDependency.Values.ToList() )
                {
                    // The loop removes entries from this same dictionary, which is why it iterates
                    // over a ToList snapshot.
                    var prerequisiteFunctions = statFunction.PrerequisiteFunctions;
                    if( prerequisiteFunctions == null || prerequisiteFunctions.Length == 0 )
                        continue;

                    var remainingFunctionWithDependency = new Queue<StatFunction>( prerequisiteFunctions );

                    while( remainingFunctionWithDependency.Count > 0 )
                    {
                        // Prerequisites that are not among the candidates are still walked, but
                        // removing them has no effect.
                        var aFunctionWithDependency = remainingFunctionWithDependency.Dequeue();

                        //breadth first, not very efficient but here is small list
                        prerequisiteFunctions = aFunctionWithDependency.PrerequisiteFunctions;
                        if( prerequisiteFunctions != null && prerequisiteFunctions.Length > 0 )
                        {
                            foreach( var prerequisiteFunction in prerequisiteFunctions )
                            {
                                remainingFunctionWithDependency.Enqueue( prerequisiteFunction );
                            }
                        }

                        //remove it from the result
                        availableStatFunctionWithDependency.Remove( aFunctionWithDependency.ResultPropertyName );
                    }
                }

                //ok, we're good
                if( availableStatFunctionWithDependency.Count == 1 )
                {
                    // This cannot collide, because the source left the single-candidate dictionary
                    // when its second function arrived.
                    availableStatFunctionOnFieldName.Add( keyValuePair.Key, availableStatFunctionWithDependency.First().Value );
                }
            }

            //okay, what we have left is unambigous, so we can automatically bind the statcell properties
            foreach( var keyValuePair in availableStatFunctionOnFieldName )
            {
                // Each entry is the single function chosen for a free source field.
                // AutoDetectMapping records source field name to result name.
                var sourcePropertyName = keyValuePair.Key;
                var resultPropertyName = keyValuePair.Value.ResultPropertyName;

                //we still have not been able to associate a field with that fieldName
                statFunctionsMapping.BindFieldName( sourcePropertyName, resultPropertyName );
            }

            return statFunctionsMapping;
        }

        [SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "An instance of that class is returned, it is controlled and used inside the dataGrid. We don't expect developer to use it.." )]

        [SuppressMessage( "Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's not supposed to be used outside this class." )]

        internal interface IStatCell
        {
            string FieldName { get; }
            string ResultPropertyName { get; }
            bool IsAutoCreated { get; }
        }

        [SuppressMessage( "Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "An instance of that class is returned, it is controlled and used inside the dataGrid. We don't expect developer to use it.." )]

        [SuppressMessage( "Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "It's not supposed to be used outside this class." )]

        internal interface IStatFunctionsMapping<T>
        {
            IDictionary<T, string> StatCellsMapping { get; }
            IDictionary<string, string> AutoDetectMapping { get; }
        }

        /// <summary>
        /// Both maps use Dictionary.Add, so binding the same cell or field name twice throws.
        /// </summary>
        private class StatFunctionsMapping<T> : IStatFunctionsMapping<T>
        {
            private readonly Dictionary<T, string> m_statCellsMapping = new Dictionary<T, string>();
            private readonly Dictionary<string, string> m_autoDetectMapping = new Dictionary<string, string>();

            public IDictionary<T, string> StatCellsMapping
            {
                get
                {
                    return m_statCellsMapping;
                }
            }

            public IDictionary<string, string> AutoDetectMapping
            {
                get
                {
                    return m_autoDetectMapping;
                }
            }

            internal void BindStatCell( T statCell, string resultPropertyName )
            {
                m_statCellsMapping.Add( statCell, resultPropertyName );
            }

            internal void BindFieldName( string fieldName, string resultPropertyName )
            {
                m_autoDetectMapping.Add( fieldName, resultPropertyName );
            }
        }
    }
}
