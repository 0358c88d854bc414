/*
 * Converts a data grid's filter state into serializable records and back again. Each internal
 * entry point takes either a collection view or a detail description and passes its item
 * properties on to a private worker. For auto-filters it also passes the value dictionary and,
 * when loading, the lookup callback. Filter criteria are stored per property name as expression
 * text in the invariant culture, and that text is parsed again on load. Auto-filter values are
 * stored per property route across nested property levels, and each value becomes an invariant
 * string through its data type's TypeConverter and is converted back on load. Loading auto-filter
 * values first empties every existing value list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Xceed.Wpf.DataGrid;

namespace Xceed.Wpf.DataGrid.Settings
{
	internal static class FilteringSettingsHelper
	{
		internal static XmlFilterCriterion[] SaveFilterCriteria(DataGridCollectionViewBase collectionView)
		{
			return FilteringSettingsHelper.SaveFilterCriteria(collectionView.ItemProperties);
		}

		internal static XmlFilterCriterion[] SaveFilterCriteria(DataGridDetailDescription detailDescription)
		{
			return FilteringSettingsHelper.SaveFilterCriteria(detailDescription.ItemProperties);
		}

		internal static XmlAutoFilterValues[] SaveAutoFilterValues(DataGridCollectionViewBase collectionView)
		{
			return FilteringSettingsHelper.SaveAutoFilterValues(collectionView.ItemProperties, collectionView.AutoFilterValues);
		}

		internal static XmlAutoFilterValues[] SaveAutoFilterValues(DataGridDetailDescription detailDescription)
		{
			return FilteringSettingsHelper.SaveAutoFilterValues(detailDescription.ItemProperties, detailDescription.AutoFilterValues);
		}

		internal static void LoadFilterCriteria(DataGridCollectionViewBase collectionView, IEnumerable<XmlFilterCriterion> newValues)
		{
			FilteringSettingsHelper.LoadFilterCriteria(collectionView.ItemProperties, newValues);
		}

		internal static void LoadFilterCriteria(DataGridDetailDescription detailDescription, IEnumerable<XmlFilterCriterion> newValues)
		{
			FilteringSettingsHelper.LoadFilterCriteria(detailDescription.ItemProperties, newValues);
		}

		internal static void LoadAutoFilterValues(DataGridCollectionViewBase collectionView, IEnumerable<XmlAutoFilterValues> newValues)
		{
			FilteringSettingsHelper.LoadAutoFilterValues(collectionView.AutoFilterValues, collectionView.GetAutoFilterValues, collectionView.ItemProperties, newValues);
		}

		internal static void LoadAutoFilterValues(DataGridDetailDescription detailDescription, IEnumerable<XmlAutoFilterValues> newValues)
		{
			FilteringSettingsHelper.LoadAutoFilterValues(detailDescription.AutoFilterValues, detailDescription.GetAutoFilterValues, detailDescription.ItemProperties, newValues);
		}

		/// <summary>
		/// Keeps only properties that have a FilterCriterion and pairs each name with the
		/// criterion's invariant-culture expression, so the saved text does not depend on the
		/// machine's culture. Only the top-level collection is walked here, whereas the auto-filter
		/// save also descends into nested properties.
		/// </summary>
		private static XmlFilterCriterion[] SaveFilterCriteria(DataGridItemPropertyCollection itemProperties)
		{
			return itemProperties.Where((item) => { return item.FilterCriterion != null; }).Select((item) => { return new XmlFilterCriterion(item.Name, item.FilterCriterion.ToExpression(CultureInfo.InvariantCulture)); }).ToArray();
		}

		/// <summary>
		/// Returns null, not an empty array, when the source has no auto-filter dictionary.
		/// Otherwise the result holds one record per property that has at least one value that
		/// could be converted.
		/// </summary>
		private static XmlAutoFilterValues[] SaveAutoFilterValues(DataGridItemPropertyCollection itemProperties, IDictionary<string, IList> autoFilterValues)
		{
			if (autoFilterValues == null)
				return null;

			var data = new List<XmlAutoFilterValues>();

			// The queue gives a breadth-first walk: each level's properties are handled before any
			// nested ItemPropertiesInternal collection queued from them. For example, A (with
			// children A1, A2) then B produces records in the order A, B, A1, A2.
			var itemPropertiesCollections = new Queue<DataGridItemPropertyCollection>();
			itemPropertiesCollections.Enqueue(itemProperties);

			DataGridItemPropertyCollection properties;
			while (itemPropertiesCollections.Count > 0)
			{
				// Process Current Level
				foreach (var item in itemPropertiesCollections.Dequeue())
				{
					// Add Next Level
					properties = item.ItemPropertiesInternal;
					if (properties != null)
						itemPropertiesCollections.Enqueue(properties);

					// The dictionary is keyed by the property's route rather than its plain name,
					// so nested properties with the same name stay distinct.
					string propertyRoute = PropertyRouteParser.Parse(item);

					IList values;
					if (autoFilterValues.TryGetValue(propertyRoute, out values) && values != null && values.Count > 0)
					{
						// Values are dropped when the type has no string converter or a conversion
						// throws, so convertedValues can be shorter than values or empty, which
						// the check below guards against.
						object[] convertedValues = ConvertValuesToString(values, item.DataType).Cast<object>().ToArray();
						// Ensure there is something in the array before we add it
						if ( convertedValues.Length > 0 )
							data.Add(new XmlAutoFilterValues(propertyRoute, convertedValues ));
					}
				}
			}

			return data.ToArray();
		}

		/// <summary>
		/// A null newValues leaves every criterion as it is. Any other sequence sets a criterion on
		/// every top-level property and clears it where no entry matches.
		/// </summary>
		private static void LoadFilterCriteria(DataGridItemPropertyCollection itemProperties, IEnumerable<XmlFilterCriterion> newValues)
		{
			if (newValues == null)
				return;

			var filters = new Dictionary<string, string>();
			foreach (var newValue in newValues)
			{
				// Entries with an empty name or expression are ignored. Dictionary.Add throws if
				// two entries share a name.
				if (!string.IsNullOrEmpty(newValue.Name) && !string.IsNullOrEmpty(newValue.Expression))
					filters.Add(newValue.Name, newValue.Expression);
			}

			foreach (var item in itemProperties)
			{
				string expression;
				// The expression is parsed with the property's DataType and the invariant culture,
				// matching how SaveFilterCriteria wrote it, and the parse result is assigned as it
				// is.
				item.FilterCriterion = filters.TryGetValue(item.Name, out expression) ? FilterParser.TryParse(expression, item.DataType, CultureInfo.InvariantCulture) : null;
			}
		}

		/// <summary>
		/// oldValues is used only for clearing. getAutoFilterValuesCollection supplies the list
		/// each loaded value is added to, looked up by the saved name.
		/// </summary>
		private static void LoadAutoFilterValues(IDictionary<string, IList> oldValues, Func<string, IList> getAutoFilterValuesCollection, DataGridItemPropertyCollection itemProperties, IEnumerable<XmlAutoFilterValues> newValues)
		{
			if (newValues == null)
				return;

			// Clear existing filter values
			if (oldValues != null)
			{
				// Lists are emptied in place rather than removed, so a property absent from
				// newValues ends up with an empty list.
				foreach (IList values in oldValues.Values)
				{
					values.Clear();
				}
			}

			// Load filtervalues
			foreach (var newValue in newValues)
			{
				// It doesn't make sense to create an autofilter without values so we exclude it
				var values = newValue.Values;
				if (values == null || values.Length == 0)
					continue;

				// The saved name is resolved to an item property only to learn its DataType for
				// conversion. Names that match no property are skipped.
				var property = ItemsSourceHelper.GetItemPropertyFromProperty(itemProperties, newValue.Name);
				if (property != null)
				{
					var filterValues = getAutoFilterValuesCollection(newValue.Name);

					if (filterValues != null)
					{
						foreach (object o in ConvertValuesFromString(values, property.DataType))
						{
							filterValues.Add(o);
						}
					}
				}
			}
		}

		/// <summary>
		/// A lazy iterator, so nothing is converted until the result is enumerated. It yields
		/// nothing when values or dataType is null or when the type's converter cannot read
		/// strings. Each value goes through ConvertFrom in the invariant culture, and a value that
		/// throws is left out rather than stopping the load.
		/// </summary>
		private static IEnumerable ConvertValuesFromString( IEnumerable values, Type dataType )
		{
			if( values == null )
				yield break;
			if( dataType == null )
				yield break;

			var typeConverter = TypeDescriptor.GetConverter( dataType );
			if( typeConverter == null )
				yield break;
			if( !typeConverter.CanConvertFrom( typeof( string ) ) )
				yield break;

			foreach( var value in values )
			{
				object convertedValue = null;
				bool couldConvert = true;
				try
				{
					convertedValue = typeConverter.ConvertFrom( null, CultureInfo.InvariantCulture, value );
				}
				catch
				{
					// Could not convert this value.
					couldConvert = false;
				}
				if( couldConvert )
				{
					yield return convertedValue;
				}
			}
		}

		/// <summary>
		/// This mirrors ConvertValuesFromString in the other direction. Each value becomes its
		/// ConvertToInvariantString text, values that throw are skipped, and the results are
		/// strings typed as object.
		/// </summary>
		private static IEnumerable ConvertValuesToString( IEnumerable values, Type dataType )
		{
			if( values == null )
				yield break;
			if( dataType == null )
				yield break;

			var typeConverter = TypeDescriptor.GetConverter( dataType );
			if( typeConverter == null )
				yield break;
			if( !typeConverter.CanConvertTo( typeof( string ) ) )
				yield break;

			foreach( var value in values )
			{
				object convertedValue = null;
				bool couldConvert = true;
				try
				{
					convertedValue = typeConverter.ConvertToInvariantString( value );
				}
				catch
				{
					// Could not convert this value.
					couldConvert = false;
				}
				if( couldConvert )
				{
					yield return convertedValue;
				}
			}
		}
	}

	/// <summary>
	/// Represents an AutoFilterValue used to serialize a DataGridControl's autofilter state.
	/// </summary>
	public struct XmlAutoFilterValues
	{
		public XmlAutoFilterValues( string name, object[] values )
		{
			this.Name = name;
			this.Values = values;
		}

		/// <summary>
		/// Name holds the property route written by SaveAutoFilterValues, and Values holds the
		/// invariant-culture strings.
		/// </summary>
		public string Name { get; set; }
		public object[] Values { get; set; }
	}

	/// <summary>
	/// Represents a FilterCriterion used to serialize a DataGridControl's filter state.
	/// </summary>
	public struct XmlFilterCriterion
	{
		public XmlFilterCriterion( string name, string expression )
		{
			this.Name = name;
			this.Expression = expression;
		}

		/// <summary>
		/// Name is an item property name, and Expression is invariant-culture text that
		/// FilterParser reads back.
		/// </summary>
		public string Name { get; set; }
		public string Expression { get; set; }
	}
}
