/*
 * Keeps an editable list of stat-row cell settings in step with a WPF DataTemplate whose root is a
 * StatRow. Create loads an existing template. It reads the template's StatCell children and
 * matches them, along with auto-detected fields, against a StatFunctionCollection to fill the cell
 * list. Any change to that list or to a cell in it clears the cached template, and CreateTemplate
 * rebuilds one by writing StatRow XAML text and parsing it. GenerateStatFunctions adds a stat
 * function for each cell that needs one, choosing result property names that do not clash, and
 * clears the cache when it adds any.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Settings;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// The template in m_template is built lazily and set back to null when the cells, their
  /// properties or the AutoCreateCells flag change, so callers must call CreateTemplate again after
  /// editing rather than keep an earlier result.
  /// </summary>
  internal sealed class StatRowTemplateBuilder
  {
    private readonly ColumnCollection m_columns;
    private readonly StatFunctionCollection m_statFunctions;
    /// <summary>
    /// Each item added here gets its PropertyChanged hooked to this builder, and is unhooked when
    /// removed or replaced, through the two callbacks given at construction.
    /// </summary>
    private readonly StatCellCollection m_statCells;

    /// <summary>
    /// Null means there is no up-to-date template, and CreateTemplate fills it on demand.
    /// </summary>
    private DataTemplate m_template;
    private bool m_autoCreateCells;

    /// <summary>
    /// This is the only constructor the Create methods use, so builders start with auto-creation
    /// off until LoadTemplate reads the flag from the template.
    /// </summary>
    private StatRowTemplateBuilder( StatFunctionCollection statFunctions, ColumnCollection columns )
      : this( statFunctions, columns, false )
    {
    }

    private StatRowTemplateBuilder( StatFunctionCollection statFunctions, ColumnCollection columns, bool allowAutoDetect )
    {
      if( statFunctions == null )
        throw new ArgumentNullException( "statFunctions" );

      if( columns == null )
        throw new ArgumentNullException( "columns" );

      m_statFunctions = statFunctions;
      m_columns = columns;
      m_autoCreateCells = allowAutoDetect;

      // The register and unregister callbacks run inside the collection's insert, set, remove and
      // clear overrides, so a cell is hooked before it appears in the list.
      m_statCells = new StatCellCollection( this.RegisterStatCell, this.UnregisterStatCell );
      m_statCells.CollectionChanged += this.OnStatCellsCollectionChanged;
    }

    /// <summary>
    /// Returns the live collection, so edits made by callers go through the hooking overrides and
    /// reset the cached template.
    /// </summary>
    internal IList<StatRowConfigItem> StatCells
    {
      get
      {
        return m_statCells;
      }
    }

    internal bool AutoCreateCells
    {
      get
      {
        return m_autoCreateCells;
      }
      set
      {
        // Setting the same value keeps the cached template, and only a real change clears it.
        if( value == m_autoCreateCells )
          return;

        m_autoCreateCells = value;

        this.ResetTemplate();
      }
    }

    internal static StatRowTemplateBuilder Create( DataGridContext dataGridContext, DataTemplate template )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      // Functions are shared with the grid's collection view when the items source is one;
      // otherwise a new empty collection, referenced only by this builder, is used.
      var dataGridCollectionView = dataGridContext.ItemsSourceCollection as DataGridCollectionView;

      var statFunctions =
        dataGridCollectionView != null
        ? dataGridCollectionView.StatFunctions
        : new StatFunctionCollection();

      return StatRowTemplateBuilder.Create( statFunctions, dataGridContext.Columns, template );
    }

    internal static StatRowTemplateBuilder Create( DetailConfiguration detailConfiguration, DataTemplate template )
    {
      if( detailConfiguration == null )
        throw new ArgumentNullException( "detailConfiguration" );

      // Makes the same choice as the grid-context overload, but takes the functions from the
      // detail description, which may be absent.
      var dataGridDetailDescription = detailConfiguration.DetailDescription;

      var statFunctions =
        dataGridDetailDescription != null
        ? dataGridDetailDescription.StatFunctions
        : new StatFunctionCollection();

      return StatRowTemplateBuilder.Create( statFunctions, detailConfiguration.Columns, template );
    }

    /// <summary>
    /// A null template, or one whose root is not a StatRow, yields no cells read from XAML and
    /// leaves auto-creation off.
    /// </summary>
    internal static StatRowTemplateBuilder Create( StatFunctionCollection statFunctions, ColumnCollection columns, DataTemplate template )
    {
      if( statFunctions == null )
        throw new ArgumentNullException( "statFunctions" );

      if( columns == null )
        throw new ArgumentNullException( "columns" );

      var builder = new StatRowTemplateBuilder( statFunctions, columns );
      builder.LoadTemplate( template );

      return builder;
    }

    /// <summary>
    /// Writes markup for a DataTemplate that wraps one StatRow carrying an AutoCreateCells
    /// attribute and one StatCell per kept item, then parses it. For example, a cell with field
    /// Price, result SumOfPrice and no label becomes a StatCell with only the field-name and
    /// result-name attributes. Generated names are written back into new cells, so the input list
    /// is modified.
    /// </summary>
    internal static DataTemplate CreateTemplate( IList<StatRowConfigItem> statCells, bool autoCreateCells )
    {
      // Try to retrieve the xmlns declared with an XmlnsPrefixAttribute for this assembly.
      var xmlnsAttribute = Assembly.GetExecutingAssembly()
                                   .GetCustomAttributes( false )
                                   .Select( attr => new { attr, xmlnsPrefix = attr as XmlnsPrefixAttribute } )
                                   .Where( a => a.xmlnsPrefix != null )
                                   .Select( a => a.xmlnsPrefix )
                                   .FirstOrDefault();

      // Use an empty prefix if the xmlns is non existent.
      var xmlnsPrefix = ( xmlnsAttribute != null ) ? xmlnsAttribute.Prefix : "";

      // Use an empty string as an xmlns if no XmlnsPrefixAttribute exists for this assembly.
      var xmlNamespace = ( xmlnsAttribute != null ) ? xmlnsAttribute.XmlNamespace : "";

      using( var sw = new StringWriter() )
      {
        var settings = new XmlWriterSettings();
        settings.OmitXmlDeclaration = true;

        // With the invariant culture the flag is written as True or False whatever the current
        // culture is.
        var culture = CultureInfo.InvariantCulture;

        using( XmlWriter writer = XmlWriter.Create( sw, settings ) )
        {
          // The DataTemplate element is written with no prefix or namespace, and the parser
          // context's empty-prefix mapping resolves it to the WPF presentation namespace.
          writer.WriteStartElement( typeof( DataTemplate ).Name );
          writer.WriteStartElement( xmlnsPrefix, typeof( StatRow ).Name, xmlNamespace );

          writer.WriteAttributeString( StatRow.AutoCreateCellsProperty.Name, autoCreateCells.ToString( culture ) );

          foreach( StatRowConfigItem statCell in statCells )
          {
            // Auto-created cells are written only when auto-creation is on; with it off, they are
            // left out of the markup.
            if( !autoCreateCells && statCell.IsAutoCreated )
              continue;

            // A new cell with no result name gets one from its display field name and function
            // type, so Average on Price gives AvgOfPrice; a type with no prefix gives null, and
            // that cell is left out.
            if( statCell.IsNew && string.IsNullOrEmpty( statCell.ResultPropertyName ) )
            {
              string resultPropertyName = StatRowTemplateBuilder.GenerateResultPropertyName( statCell.DisplayFieldName, statCell.StatFunctionType );
              if( string.IsNullOrEmpty( resultPropertyName ) )
                continue;

              statCell.ResultPropertyName = resultPropertyName;
            }

            writer.WriteStartElement( xmlnsPrefix, typeof( StatCell ).Name, xmlNamespace );

            if( !string.IsNullOrEmpty( statCell.DisplayFieldName ) )
              writer.WriteAttributeString( Cell.FieldNamePropertyName, statCell.DisplayFieldName );

            if( !string.IsNullOrEmpty( statCell.ResultPropertyName ) )
              writer.WriteAttributeString( StatCell.ResultPropertyNameProperty.Name, statCell.ResultPropertyName );

            if( !string.IsNullOrEmpty( statCell.Label ) )
            {
              // Placement is written only together with a label, so a cell without a label gets
              // StatCell's own default placement when parsed.
              writer.WriteAttributeString( StatCell.LabelProperty.Name, statCell.Label );
              writer.WriteAttributeString( StatCell.LabelPlacementProperty.Name, statCell.LabelPlacement.ToString() );
            }

            if( !string.IsNullOrEmpty( statCell.ResultConverterParameter ) )
              writer.WriteAttributeString( StatCell.ResultConverterParameterProperty.Name, statCell.ResultConverterParameter );

            writer.WriteEndElement();
          }

          // Close StatRow element.
          writer.WriteEndElement();

          // Close Template element.
          writer.WriteEndElement();
        }

        var parserContext = new ParserContext();
        // The empty prefix maps to the WPF presentation namespace and x to the XAML language
        // namespace, while the assembly's own prefix resolves StatRow and StatCell.
        parserContext.XmlnsDictionary.Add( "", "http://schemas.microsoft.com/winfx/2006/xaml/presentation" );
        parserContext.XmlnsDictionary.Add( "x", "http://schemas.microsoft.com/winfx/2006/xaml" );
        parserContext.XmlnsDictionary.Add( xmlnsPrefix, xmlNamespace );

        var template = (DataTemplate)XamlReader.Parse( sw.ToString(), parserContext );
        // Sealing freezes the template so it can be cached in m_template and handed out
        // repeatedly.
        template.Seal();

        return template;
      }
    }

    /// <summary>
    /// Makes sure each cell has a stat function in statFunctions, and returns true only when at
    /// least one function was added. An existing function with the same name is reused when
    /// IsEquivalent matches; otherwise a number is appended to the name until the name is free or
    /// an equivalent function is found.
    /// </summary>
    internal static bool GenerateStatFunctions( StatFunctionCollection statFunctions, IList<StatRowConfigItem> statCells )
    {
      bool statFunctionsChanged = false;

      foreach( StatRowConfigItem statCell in statCells )
      {
        string resultPropertyName = statCell.ResultPropertyName;

        // New cells always get a name regenerated from the source field, replacing any name they
        // had, while other cells keep theirs.
        if( statCell.IsNew )
        {
          resultPropertyName = StatRowTemplateBuilder.GenerateResultPropertyName( statCell.SourceFieldName, statCell.StatFunctionType );
          statCell.ResultPropertyName = resultPropertyName;
        }

        // Cells with no name are skipped, for example a new cell whose function type has no
        // prefix.
        if( string.IsNullOrEmpty( resultPropertyName ) )
          continue;

        // A null result means no function could be made for that type, so the cell is left
        // unchanged.
        var statFunction = StatisticsSettingsHelper.CreateStatFuntion( statCell.StatFunctionType, resultPropertyName, statCell.SourceFieldName );
        if( statFunction == null )
          continue;

        bool isEquivalentFunctionFound = true;
        int counter = 0;

        // Trace: if SumOfPrice is taken by a function that is not equivalent, the name becomes
        // SumOfPrice1; if that is also taken, counter is 2 and the name becomes SumOfPrice12,
        // because the number is appended to the name that already has a suffix. The loop ends when
        // a lookup returns null or finds an equivalent function.
        while( true )
        {
          isEquivalentFunctionFound = false;

          var existingFunction = statFunctions[ resultPropertyName ];
          if( existingFunction == null )
            break;

          if( existingFunction.IsEquivalent( statFunction ) )
          {
            isEquivalentFunctionFound = true;
            // The cell takes the name under which the matching function was found, which may carry
            // a suffix.
            statCell.ResultPropertyName = resultPropertyName;
            break;
          }
          else
          {
            counter++;
            resultPropertyName += counter.ToString();

            // Update the name of our function, this will avoid overwriting an existing function.
            statFunction.ResultPropertyName = resultPropertyName;
          }
        }

        // When an equivalent function exists, nothing is added and the cell takes that function's
        // name. Only an addition marks the collection as changed.
        if( !isEquivalentFunctionFound )
        {
          // Stores the function under its name, which may carry a suffix, and writes that name
          // back to the cell.
          statFunctions.Add( statFunction );
          statCell.ResultPropertyName = statFunction.ResultPropertyName;

          statFunctionsChanged = true;
        }
      }

      return statFunctionsChanged;
    }

    /// <summary>
    /// Returns the cached template, or rebuilds it from the current cells when a change has reset
    /// it.
    /// </summary>
    internal DataTemplate CreateTemplate()
    {
      if( m_template == null )
      {
        m_template = StatRowTemplateBuilder.CreateTemplate( m_statCells, m_autoCreateCells );
      }

      return m_template;
    }

    internal bool GenerateStatFunctions()
    {
      // An added function means new or renamed result names, so the cached template is dropped and
      // the next CreateTemplate rebuilds it.
      bool statFunctionsChanged = StatRowTemplateBuilder.GenerateStatFunctions( m_statFunctions, m_statCells );

      if( statFunctionsChanged )
      {
        this.m_template = null;
      }

      return statFunctionsChanged;
    }

    /// <summary>
    /// The name is a prefix chosen by function type followed by the field name, so MaxOf plus
    /// Amount gives MaxOfAmount. A null field name yields just the prefix, and a type with no case
    /// returns null, which both callers treat as no function.
    /// </summary>
    private static string GenerateResultPropertyName( string fieldName, StatFunctionType statFunctionType )
    {
      switch( statFunctionType )
      {
        case StatFunctionType.AverageFunction:
          return "AvgOf" + fieldName;

        case StatFunctionType.CorrelationCoefficientFunction:
          return "CorrelationCoefficientOf" + fieldName;

        case StatFunctionType.CountFunction:
          return "CountOf" + fieldName;

        case StatFunctionType.CovarianceFunction:
          return "CovarianceOf" + fieldName;

        case StatFunctionType.GeometricMeanFunction:
          return "GeometricMeanOf" + fieldName;

        case StatFunctionType.HarmonicMeanFunction:
          return "HarmonicMeanOf" + fieldName;

        case StatFunctionType.MaximumFunction:
          return "MaxOf" + fieldName;

        case StatFunctionType.MedianFunction:
          return "MedianOf" + fieldName;

        case StatFunctionType.MinimumFunction:
          return "MinOf" + fieldName;

        case StatFunctionType.ModeFunction:
          return "ModeOf" + fieldName;

        case StatFunctionType.PreCovarianceFunction:
          return "PreCovarianceOf" + fieldName;

        case StatFunctionType.RootMeanSquareFunction:
          return "RootMeanSquareOf" + fieldName;

        case StatFunctionType.StandardDeviationFunction:
          return "StandardDeviationOf" + fieldName;

        case StatFunctionType.SumFunction:
          return "SumOf" + fieldName;

        case StatFunctionType.VarianceFunction:
          return "VarianceOf" + fieldName;

        default:
          return null;
      }
    }

    /// <summary>
    /// LoadContent instantiates the template's root; if the template is null or its root is not a
    /// StatRow, reading goes on with no row, giving no cells and auto-creation off.
    /// </summary>
    private static IList<XamlStatCell> ParseStatRowTemplate( DataTemplate template, StatFunctionCollection statFunctions, out bool autoCreateCells )
    {
      StatRow statRow = null;
      if( template != null )
        statRow = ( (FrameworkTemplate)template ).LoadContent() as StatRow;

      return StatRowTemplateBuilder.ReadStatRow( statRow, statFunctions, out autoCreateCells );
    }

    private static IList<XamlStatCell> ReadStatRow( StatRow statRow, StatFunctionCollection statFunctions, out bool autoCreateCells )
    {
      autoCreateCells = false;

      var statCells = new List<XamlStatCell>();
      if( statRow != null )
      {
        autoCreateCells = statRow.AutoCreateCells;

        // Only StatCell instances among the row's existing cells are read, and other cell types
        // are skipped.
        foreach( var cell in statRow.ExistingCells )
        {
          var statCell = cell as StatCell;
          if( statCell == null )
            continue;

          // Read cell information.
          string resultPropertyName = statCell.ResultPropertyName;
          string fieldName = statCell.FieldName;
          // Label and converter parameter are objects on the cell; they are kept as their ToString
          // text, or null when unset.
          string label = ( statCell.Label != null ) ? statCell.Label.ToString() : null;
          CellLabelPlacement labelPlacement = statCell.LabelPlacement;
          string resultConverterParameter = ( statCell.ResultConverterParameter != null ) ? statCell.ResultConverterParameter.ToString() : null;

          // The function is looked up by result name. A name with no function in the collection
          // gives null, and CreateStatCell then rejects that cell.
          var statFunction = StatRowTemplateBuilder.GetStatFunctionFromResultPropertyName( statFunctions, resultPropertyName );

          var xamlStatCell = new XamlStatCell( fieldName, resultPropertyName, label, labelPlacement, resultConverterParameter, statFunction );
          statCells.Add( xamlStatCell );
        }
      }

      return statCells;
    }

    /// <summary>
    /// A null collection or null name returns null instead of indexing.
    /// </summary>
    private static StatFunction GetStatFunctionFromResultPropertyName( StatFunctionCollection statFunctions, string resultPropertyName )
    {
      if( statFunctions == null || resultPropertyName == null )
        return null;

      return statFunctions[ resultPropertyName ];
    }

    /// <summary>
    /// Returns null unless the field name, result name and function are all present, so cells that
    /// cannot be bound are dropped by callers.
    /// </summary>
    private static StatRowConfigItem CreateStatCell( ColumnCollection columns, string fieldName, string resultPropertyName, string label, CellLabelPlacement labelPlacement, string resultConverterParameter, StatFunction statFunction, bool isAutoCreated )
    {
      if( columns == null || string.IsNullOrEmpty( fieldName ) || string.IsNullOrEmpty( resultPropertyName ) || statFunction == null )
      {
        return null;
      }

      var statCell = new StatRowConfigItem( fieldName, resultPropertyName, label, labelPlacement, resultConverterParameter, statFunction, isAutoCreated );

      // Attempt to retrieve the Column that has the same FieldName as the StatCell.
      var column = columns[ fieldName ];
      // The display column supplies the cell's visible position and title; a field name with no
      // matching column leaves both at their defaults.
      if( column != null )
      {
        statCell.VisiblePosition = column.VisiblePosition;

        var columnTitle = column.Title;
        if( columnTitle != null )
          statCell.DisplayColumnTitle = columnTitle.ToString();
      }

      // The function reads SourcePropertyName, which can name a different column than the display
      // field, so that column's title is stored separately.
      var sourceColumn = columns[ statFunction.SourcePropertyName ];
      if( sourceColumn != null )
      {
        var sourceColumnTitle = sourceColumn.Title;
        if( sourceColumnTitle != null )
          statCell.SourceColumnTitle = sourceColumnTitle.ToString();
      }

      return statCell;
    }

    /// <summary>
    /// Unwraps a parsed XAML cell, using the result name chosen by the function mapping rather than
    /// the name read from the XAML.
    /// </summary>
    private static StatRowConfigItem CreateStatCell( ColumnCollection columns, XamlStatCell statCell, string resultPropertyName )
    {
      if( statCell == null )
        return null;

      return StatRowTemplateBuilder.CreateStatCell(
        columns,
        statCell.FieldName,
        resultPropertyName,
        statCell.Label,
        statCell.LabelPlacement,
        statCell.ResultConverterParameter,
        statCell.StatFunction,
        statCell.IsAutoCreated );
    }

    /// <summary>
    /// Replaces the cell list with cells read from the template. Cells declared in XAML come first,
    /// each with the result name the mapping assigned. Auto-detected field and result-name pairs
    /// follow, marked as auto-created, with no label and left placement.
    /// </summary>
    private void LoadTemplate( DataTemplate template )
    {
      bool autoCreateCells;
      var xamlStatCells = StatRowTemplateBuilder.ParseStatRowTemplate( template, m_statFunctions, out autoCreateCells );
      var functionMapping = StatRowHelper.GetStatFunctionsMapping( m_statFunctions, xamlStatCells, autoCreateCells );

      // Deferral collapses the clear and all the adds into a single buffered notification, instead
      // of raising one event per cell.
      using( m_statCells.DeferNotifications() )
      {
        // Assigned to the field directly, which bypasses the property setter and its reset.
        m_autoCreateCells = autoCreateCells;
        m_statCells.Clear();

        // Create all cells based on the user XAML.
        foreach( KeyValuePair<XamlStatCell, string> cell in functionMapping.StatCellsMapping )
        {
          StatRowConfigItem item = StatRowTemplateBuilder.CreateStatCell( m_columns, cell.Key, cell.Value );
          if( item != null )
            m_statCells.Add( item );
        }

        // Create all remaining cells based on the AutoCreateCells auto detect mode.
        foreach( KeyValuePair<string, string> pair in functionMapping.AutoDetectMapping )
        {
          var fieldName = pair.Key;
          var resultPropertyName = pair.Value;
          var statFunction = StatRowTemplateBuilder.GetStatFunctionFromResultPropertyName( m_statFunctions, resultPropertyName );

          StatRowConfigItem item = StatRowTemplateBuilder.CreateStatCell(
            m_columns,
            fieldName,
            resultPropertyName,
            null,
            CellLabelPlacement.Left,
            null,
            statFunction,
            true );

          if( item != null )
            m_statCells.Add( item );
        }
      }

      // Set after the deferral block, so the buffered notification released at its end, which
      // resets the cache, cannot discard the template just loaded. A null template leaves the
      // cache empty, so CreateTemplate builds one.
      m_template = template;
    }

    private void ResetTemplate()
    {
      m_template = null;
    }

    private void RegisterStatCell( StatRowConfigItem item )
    {
      if( item == null )
        return;

      item.PropertyChanged += this.OnStatCellPropertyChanged;
    }

    private void UnregisterStatCell( StatRowConfigItem item )
    {
      if( item == null )
        return;

      item.PropertyChanged -= this.OnStatCellPropertyChanged;
    }

    /// <summary>
    /// Moves keep the cached template, and any other change, including a buffered reset, clears it.
    /// </summary>
    private void OnStatCellsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      if( e.Action == NotifyCollectionChangedAction.Move )
        return;

      this.ResetTemplate();
    }

    /// <summary>
    /// A change to any property of any registered cell invalidates the template.
    /// </summary>
    private void OnStatCellPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      this.ResetTemplate();
    }

    /// <summary>
    /// Observable collection that reports each item entering or leaving through callbacks, and can
    /// buffer its change notifications while deferred.
    /// </summary>
    private sealed class StatCellCollection : ObservableCollection<StatRowConfigItem>
    {
      private readonly Action<StatRowConfigItem> m_addCallback;
      private readonly Action<StatRowConfigItem> m_removeCallback;

      private int m_deferCount;
      private System.ComponentModel.PropertyChangedEventArgs m_deferPropertyChangedEventArgs;
      private NotifyCollectionChangedEventArgs m_deferCollectionChangedEventArgs;

      internal StatCellCollection( Action<StatRowConfigItem> addCallback, Action<StatRowConfigItem> removeCallback )
      {
        m_addCallback = addCallback;
        m_removeCallback = removeCallback;
      }

      protected override void RemoveItem( int index )
      {
        var item = this.Items[ index ];
        // The callback runs before the item leaves, while it is still at index.
        m_removeCallback( item );

        base.RemoveItem( index );
      }

      protected override void InsertItem( int index, StatRowConfigItem item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        m_addCallback( item );
        base.InsertItem( index, item );
      }

      protected override void ClearItems()
      {
        // Clearing an empty collection returns early and raises no reset event.
        if( this.Count <= 0 )
          return;

        foreach( var item in this.Items )
        {
          m_removeCallback( item );
        }

        base.ClearItems();
      }

      protected override void SetItem( int index, StatRowConfigItem item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        // Replacing unhooks the old item and hooks the new one before the base raises its Replace
        // event.
        var replaced = this.Items[ index ];
        m_removeCallback( replaced );
        m_addCallback( item );

        base.SetItem( index, item );
      }

      /// <summary>
      /// While deferred, only one event is kept: the first as it came, turned into a Reset by any
      /// later event. On a non-empty list, LoadTemplate's Clear buffers a Reset and the later adds
      /// leave it as is; on an empty list, the first Add is buffered and the second collapses it to
      /// Reset.
      /// </summary>
      protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
      {
        // Concurrent modifications are frowned upon, lock it.
        lock( ( (System.Collections.ICollection)this ).SyncRoot )
        {
          // This defines whether notifications are being ignored or not.
          if( m_deferCount != 0 )
          {
            // If there are no changes buffered, set.
            if( m_deferCollectionChangedEventArgs == null )
            {
              m_deferCollectionChangedEventArgs = e;
            }
            // If there is something buffered but its not a reset, make it a reset event.
            else if( m_deferCollectionChangedEventArgs.Action != NotifyCollectionChangedAction.Reset )
            {
              m_deferCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
            }

            return;
          }
        }

        base.OnCollectionChanged( e );
      }

      /// <summary>
      /// Buffered like collection changes: the first event is kept, and a later one with a
      /// different name widens it to an empty name, meaning all properties. For example, Count then
      /// Item[] becomes an empty name.
      /// </summary>
      protected override void OnPropertyChanged( System.ComponentModel.PropertyChangedEventArgs e )
      {
        // Concurrent modifications are frowned upon, lock it.
        lock( ( (System.Collections.ICollection)this ).SyncRoot )
        {
          if( m_deferCount != 0 )
          {
            if( m_deferPropertyChangedEventArgs == null )
            {
              m_deferPropertyChangedEventArgs = e;
            }
            else if( !string.IsNullOrEmpty( m_deferPropertyChangedEventArgs.PropertyName ) && !object.Equals( m_deferPropertyChangedEventArgs.PropertyName, e.PropertyName ) )
            {
              m_deferPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs( string.Empty );
            }

            return;
          }
        }

        base.OnPropertyChanged( e );
      }

      /// <summary>
      /// Each deferral goes through a new DeferState, which raises and lowers m_deferCount; events
      /// stay buffered while that count is not zero.
      /// </summary>
      internal IDisposable DeferNotifications()
      {
        return new DeferredDisposable( new DeferState( this ) );
      }

      private sealed class DeferState : DeferredDisposableState
      {
        private readonly StatCellCollection m_target;
        private System.ComponentModel.PropertyChangedEventArgs m_propertyChangedEventArgs;
        private NotifyCollectionChangedEventArgs m_collectionChangedEventArgs;

        internal DeferState( StatCellCollection target )
        {
          m_target = target;
        }

        protected override object SyncRoot
        {
          get
          {
            return ( (System.Collections.ICollection)m_target ).SyncRoot;
          }
        }

        protected override bool IsDeferred
        {
          get
          {
            return m_target.m_deferCount != 0;
          }
        }

        protected override void Increment()
        {
          m_target.m_deferCount++;
        }

        protected override void Decrement()
        {
          m_target.m_deferCount--;
        }

        protected override void OnDeferEnding( bool disposing )
        {
          // Takes the buffered events and clears the collection's buffer, so events raised after
          // this start a new buffer.
          m_propertyChangedEventArgs = m_target.m_deferPropertyChangedEventArgs;
          m_collectionChangedEventArgs = m_target.m_deferCollectionChangedEventArgs;
          m_target.m_deferPropertyChangedEventArgs = null;
          m_target.m_deferCollectionChangedEventArgs = null;

          base.OnDeferEnding( disposing );
        }

        protected override void OnDeferEnded( bool disposing )
        {
          // The buffered collection change is raised before the buffered property change.
          if( m_collectionChangedEventArgs != null )
          {
            m_target.OnCollectionChanged( m_collectionChangedEventArgs );
          }

          if( m_propertyChangedEventArgs != null )
          {
            m_target.OnPropertyChanged( m_propertyChangedEventArgs );
          }
        }
      }
    }

    /// <summary>
    /// Read-only snapshot of one StatCell from a parsed template, passed to StatRowHelper as an
    /// IStatCell and later turned into a StatRowConfigItem.
    /// </summary>
    private class XamlStatCell : StatRowHelper.IStatCell
    {
      private readonly string m_fieldName;
      private readonly string m_resultPropertyName;
      private readonly string m_label;
      private readonly CellLabelPlacement m_labelPlacement;
      private readonly string m_resultConverterParameter;
      private readonly StatFunction m_statFunction;

      internal XamlStatCell( string fieldName, string resultPropertyName, string label, CellLabelPlacement labelPlacement, string resultConverterParameter, StatFunction statFunction )
      {
        m_fieldName = fieldName;
        m_resultPropertyName = resultPropertyName;
        m_label = label;
        m_labelPlacement = labelPlacement;
        m_resultConverterParameter = resultConverterParameter;
        m_statFunction = statFunction;
      }

      #region IStatCell Members

      public string FieldName
      {
        get
        {
          return m_fieldName;
        }
      }

      public string ResultPropertyName
      {
        get
        {
          return m_resultPropertyName;
        }
      }

      public bool IsAutoCreated
      {
        // The type carries data from XAML so that it cannot be auto created.
        get
        {
          return false;
        }
      }

      #endregion

      internal string Label
      {
        get
        {
          return m_label;
        }
      }

      internal CellLabelPlacement LabelPlacement
      {
        get
        {
          return m_labelPlacement;
        }
      }

      internal string ResultConverterParameter
      {
        get
        {
          return m_resultConverterParameter;
        }
      }

      internal StatFunction StatFunction
      {
        get
        {
          return m_statFunction;
        }
      }
    }
  }
} // namespace Xceed.Wpf.DataGrid
