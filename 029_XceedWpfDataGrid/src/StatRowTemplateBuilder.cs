/*
 * Keeps an editable list of stat-row cell settings in step with a DataTemplate whose root is a
 * StatRow of StatCells. Create reads an existing template: each StatCell is matched to a stat
 * function by its result property name, mapped through StatRowHelper, and turned into a config
 * item inside a deferred-notification block. Any non-move change to the list, or any property
 * change on a listed item, clears the cached template. CreateTemplate rebuilds the cache by
 * writing XAML with an XmlWriter and parsing it with XamlReader. GenerateStatFunctions adds
 * missing stat functions, renaming them on result-name clashes, and clears the cache when it adds
 * any.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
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
  internal sealed class StatRowTemplateBuilder
  {
    #region Local StatCellCollection Class

    /// <summary>
    /// Observable list that calls the add callback for each item that enters it and the remove
    /// callback for each item that leaves it, through insert, replace, remove and clear. While
    /// deferred, it holds back its change events.
    /// </summary>
    private sealed class StatCellCollection : ObservableCollection<StatRowConfigItem>
    {
      #region Local DeferState Class

      /// <summary>
      /// Links DeferredDisposableState to the collection's defer counter and pending event slots,
      /// so deferrals can nest and only the counter decides whether events are held.
      /// </summary>
      private sealed class DeferState : DeferredDisposableState
      {
        internal DeferState( StatCellCollection target )
        {
          m_target = target;
        }

        protected override object SyncRoot
        {
          get
          {
            return ( ( ICollection )m_target ).SyncRoot;
          }
        }

        protected override bool IsDeferred
        {
          get
          {
            return ( m_target.m_deferCount != 0 );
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

        /// <summary>
        /// The pending events are copied into this state and cleared on the collection before the
        /// base call. The collection's slots are therefore empty again when OnDeferEnded raises the
        /// saved events.
        /// </summary>
        protected override void OnDeferEnding( bool disposing )
        {
          m_propertyChangedEventArgs = m_target.m_deferPropertyChangedEventArgs;
          m_collectionChangedEventArgs = m_target.m_deferCollectionChangedEventArgs;

          m_target.m_deferPropertyChangedEventArgs = null;
          m_target.m_deferCollectionChangedEventArgs = null;

          base.OnDeferEnding( disposing );
        }

        protected override void OnDeferEnded( bool disposing )
        {
          // The held collection change is raised before the held property change, matching the
          // order ObservableCollection uses for live changes.
          if( m_collectionChangedEventArgs != null )
          {
            m_target.OnCollectionChanged( m_collectionChangedEventArgs );
          }

          if( m_propertyChangedEventArgs != null )
          {
            m_target.OnPropertyChanged( m_propertyChangedEventArgs );
          }
        }

        private readonly StatCellCollection m_target;
        private PropertyChangedEventArgs m_propertyChangedEventArgs;
        private NotifyCollectionChangedEventArgs m_collectionChangedEventArgs;
      }

      #endregion

      internal StatCellCollection( Action<StatRowConfigItem> addCallback, Action<StatRowConfigItem> removeCallback )
      {
        m_addCallback = addCallback;
        m_removeCallback = removeCallback;
      }

      /// <summary>
      /// The remove callback runs before the base removal, so the item is detached from its
      /// PropertyChanged handler while it is still in Items.
      /// </summary>
      protected override void RemoveItem( int index )
      {
        StatRowConfigItem removedItem = this.Items[ index ];
        m_removeCallback( removedItem );
        base.RemoveItem( index );
      }

      protected override void InsertItem( int index, StatRowConfigItem item )
      {
        // Null items are rejected here and in SetItem, so the callbacks and the later loops over
        // StatCells never see null.
        if( item == null )
          throw new ArgumentNullException( "item" );

        m_addCallback( item );
        base.InsertItem( index, item );
      }

      protected override void ClearItems()
      {
        // ObservableCollection.ClearItems raises a Reset even when the list is empty. Returning
        // early avoids that event, and with it a needless reset of the owner's cached template.
        if( this.Count <= 0 )
          return;

        foreach( StatRowConfigItem item in this.Items )
        {
          m_removeCallback( item );
        }

        base.ClearItems();
      }

      protected override void SetItem( int index, StatRowConfigItem item )
      {
        if( item == null )
          throw new ArgumentNullException( "item" );

        // Replacing an item with itself detaches and then re-attaches it, which leaves exactly one
        // handler on it.
        StatRowConfigItem oldItem = this.Items[ index ];
        m_removeCallback( oldItem );
        m_addCallback( item );

        base.SetItem( index, item );
      }

      protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
      {
        lock( ( ( ICollection )this ).SyncRoot )
        {
          // While deferred, only one event is kept. The first is stored as is, and any later one
          // collapses it to Reset, because two specific add/remove args cannot be merged. For
          // example, an Add followed by a Remove is raised as a single Reset.
          if( m_deferCount != 0 )
          {
            if( m_deferCollectionChangedEventArgs == null )
            {
              m_deferCollectionChangedEventArgs = e;
            }
            else if( m_deferCollectionChangedEventArgs.Action != NotifyCollectionChangedAction.Reset )
            {
              m_deferCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
            }
            return;
          }
        }

        base.OnCollectionChanged( e );
      }

      protected override void OnPropertyChanged( PropertyChangedEventArgs e )
      {
        lock( ( ( ICollection )this ).SyncRoot )
        {
          // The first property change is stored. A later one with a different name turns it into
          // an empty name, which means all properties changed. For example, "Count" followed by
          // "Item[]" becomes string.Empty. A stored empty or null name stays as it is.
          if( m_deferCount != 0 )
          {
            if( m_deferPropertyChangedEventArgs == null )
            {
              m_deferPropertyChangedEventArgs = e;
            }
            else if( !string.IsNullOrEmpty( m_deferPropertyChangedEventArgs.PropertyName )
                    && !object.Equals( m_deferPropertyChangedEventArgs.PropertyName, e.PropertyName ) )
            {
              m_deferPropertyChangedEventArgs = new PropertyChangedEventArgs( string.Empty );
            }
            return;
          }
        }

        base.OnPropertyChanged( e );
      }

      /// <summary>
      /// Deferral lasts until the returned object is disposed; LoadTemplate wraps it in a using
      /// block.
      /// </summary>
      internal IDisposable DeferNotifications()
      {
        return new DeferredDisposable( new DeferState( this ) );
      }

      private readonly Action<StatRowConfigItem> m_addCallback;
      private readonly Action<StatRowConfigItem> m_removeCallback;
      private int m_deferCount;
      private PropertyChangedEventArgs m_deferPropertyChangedEventArgs;
      private NotifyCollectionChangedEventArgs m_deferCollectionChangedEventArgs;
    }

    #endregion

    private StatRowTemplateBuilder( StatFunctionCollection statFunctions, ColumnCollection columns )
      : this( statFunctions, columns, false )
    {
    }

    /// <summary>
    /// The collection is built with RegisterStatCell and UnregisterStatCell as callbacks, so every
    /// item in it has OnStatCellPropertyChanged attached for as long as it is listed.
    /// </summary>
    private StatRowTemplateBuilder( StatFunctionCollection statFunctions, ColumnCollection columns, bool allowAutoDetect )
    {
      if( statFunctions == null )
        throw new ArgumentNullException( "statFunctions" );

      if( columns == null )
        throw new ArgumentNullException( "columns" );

      m_statFunctions = statFunctions;
      m_columns = columns;
      m_autoCreateCells = allowAutoDetect;

      m_statCells = new StatCellCollection( RegisterStatCell, UnregisterStatCell );
      m_statCells.CollectionChanged += OnStatCellsCollectionChanged;
    }

    internal IList<StatRowConfigItem> StatCells
    {
      get
      {
        return m_statCells;
      }
    }

    /// <summary>
    /// Changing this value clears the cached template, since the AutoCreateCells attribute and the
    /// set of written auto-created cells both depend on it.
    /// </summary>
    internal bool AutoCreateCells
    {
      get
      {
        return m_autoCreateCells;
      }

      set
      {
        if( value == m_autoCreateCells )
          return;

        m_autoCreateCells = value;
        ResetTemplate();
      }
    }

    internal static StatRowTemplateBuilder Create( DataGridContext dataGridContext, DataTemplate template )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      // When the items source is not a DataGridCollectionView, an empty collection of its own is
      // used, so stat functions generated later are stored only in this builder.
      DataGridCollectionView collectionView = dataGridContext.ItemsSourceCollection as DataGridCollectionView;
      return StatRowTemplateBuilder.Create(
        ( collectionView != null ) ? collectionView.StatFunctions : new StatFunctionCollection(),
        dataGridContext.Columns,
        template );
    }

    internal static StatRowTemplateBuilder Create( DetailConfiguration detailConfiguration, DataTemplate template )
    {
      if( detailConfiguration == null )
        throw new ArgumentNullException( "detailConfiguration" );

      DataGridDetailDescription detailDescription = detailConfiguration.DetailDescription;
      return StatRowTemplateBuilder.Create(
        ( detailDescription != null ) ? detailDescription.StatFunctions : new StatFunctionCollection(),
        detailConfiguration.Columns,
        template );
    }

    /// <summary>
    /// This is the only path that calls LoadTemplate, so every builder starts out populated from
    /// the given template, or empty when the template is null.
    /// </summary>
    internal static StatRowTemplateBuilder Create( StatFunctionCollection statFunctions, ColumnCollection columns, DataTemplate template )
    {
      if( statFunctions == null )
        throw new ArgumentNullException( "statFunctions" );

      if( columns == null )
        throw new ArgumentNullException( "columns" );

      StatRowTemplateBuilder statRowTemplate = new StatRowTemplateBuilder( statFunctions, columns );
      statRowTemplate.LoadTemplate( template );

      return statRowTemplate;
    }

    /// <summary>
    /// Serializes the items as DataTemplate &gt; StatRow &gt; StatCell XAML, parses the result and
    /// seals it. Element names are qualified with the first XmlnsPrefixAttribute on the executing
    /// assembly. When there is no such attribute, the prefix and namespace are empty strings.
    /// </summary>
    internal static DataTemplate CreateTemplate(
      IList<StatRowConfigItem> statCells,
      bool autoCreateCells )
    {
      XmlnsPrefixAttribute xmlnsPrefix = Assembly.GetExecutingAssembly()
        .GetCustomAttributes( false ).Select( attr => new { attr, xmlnsPrefix = attr as XmlnsPrefixAttribute } )
        .Where( a => ( a.xmlnsPrefix != null ) ).Select( a => a.xmlnsPrefix ).FirstOrDefault();

      string xmlnsPrefixName = ( xmlnsPrefix != null ) ? xmlnsPrefix.Prefix : string.Empty;
      string xmlnsPrefixValue = ( xmlnsPrefix != null ) ? xmlnsPrefix.XmlNamespace : string.Empty;

      using( StringWriter stringWriter = new StringWriter() )
      {
        XmlWriterSettings settings = new XmlWriterSettings() { OmitXmlDeclaration = true };

        CultureInfo ci = CultureInfo.InvariantCulture;

        using( XmlWriter xmlWriter = XmlWriter.Create( stringWriter, settings ) )
        {
          // DataTemplate is written without a namespace; the parser context below maps the default
          // namespace to WPF presentation to resolve it.
          xmlWriter.WriteStartElement( "DataTemplate" );
          xmlWriter.WriteStartElement( xmlnsPrefixName, "StatRow", xmlnsPrefixValue );

          // AutoCreateCells
          xmlWriter.WriteAttributeString( StatRow.AutoCreateCellsProperty.Name, autoCreateCells.ToString( ci ) );

          foreach( StatRowConfigItem statCell in statCells )
          {
            // Auto-created items are written only when AutoCreateCells is true.
            if( !autoCreateCells && statCell.IsAutoCreated )
              continue;

            // A new item without a result name gets one built from its display field name, for
            // example SumFunction on "Price" gives "SumOfPrice", and the name is stored back on
            // the item. When no name can be built, the item is left out of the template.
            if( statCell.IsNew && string.IsNullOrEmpty( statCell.ResultPropertyName ) )
            {
              string resultPropertyName =
                GenerateResultPropertyName( statCell.DisplayFieldName, statCell.StatFunctionType );

              if( string.IsNullOrEmpty( resultPropertyName ) )
                continue;
              statCell.ResultPropertyName = resultPropertyName;
            }

            xmlWriter.WriteStartElement( xmlnsPrefixName, "StatCell", xmlnsPrefixValue );

            // FieldName
            if( !string.IsNullOrEmpty( statCell.DisplayFieldName ) )
            {
              xmlWriter.WriteAttributeString( "FieldName", statCell.DisplayFieldName );
            }

            // ResultPropertyName
            if( !string.IsNullOrEmpty( statCell.ResultPropertyName ) )
            {
              xmlWriter.WriteAttributeString( StatCell.ResultPropertyNameProperty.Name, statCell.ResultPropertyName );
            }

            // Label
            if( !string.IsNullOrEmpty( statCell.Label ) )
            {
              xmlWriter.WriteAttributeString( StatCell.LabelProperty.Name, statCell.Label );
              // LabelPlacement is written only together with a label.
              xmlWriter.WriteAttributeString( StatCell.LabelPlacementProperty.Name, statCell.LabelPlacement.ToString() );
            }

            // ResultConverterParameter
            if( !string.IsNullOrEmpty( statCell.ResultConverterParameter ) )
            {
              xmlWriter.WriteAttributeString( StatCell.ResultConverterParameterProperty.Name, statCell.ResultConverterParameter );
            }

            // End element
            xmlWriter.WriteEndElement();
          }

          // End elements
          xmlWriter.WriteEndElement();
          // This closes DataTemplate; the previous call closed StatRow.
          xmlWriter.WriteEndElement();
        }

        // Prepare the parser context for the XAML parse
        ParserContext parseContext = new ParserContext();

        parseContext.XmlnsDictionary.Add( "", "http://schemas.microsoft.com/winfx/2006/xaml/presentation" );
        parseContext.XmlnsDictionary.Add( "x", "http://schemas.microsoft.com/winfx/2006/xaml" );
        // The assembly's prefix is mapped here so the prefixed StatRow and StatCell element names
        // resolve when parsed.
        parseContext.XmlnsDictionary.Add( xmlnsPrefixName, xmlnsPrefixValue );

        DataTemplate template = ( DataTemplate )XamlReader.Parse( stringWriter.ToString(), parseContext );
        // Sealing makes the parsed template read-only before it is cached or returned.
        template.Seal();

        return template;
      }
    }

    /// <summary>
    /// For every item with a result name, builds a stat function and makes sure statFunctions holds
    /// an equivalent one under the item's name. It returns true only when it adds at least one
    /// function.
    /// </summary>
    internal static bool GenerateStatFunctions(
      StatFunctionCollection statFunctions,
      IList<StatRowConfigItem> statCells )
    {
      bool generateResult = false;

      foreach( StatRowConfigItem statCell in statCells )
      {
        string resultPropertyName = statCell.ResultPropertyName;

        // New items always get a fresh name from the source field name, replacing any name they
        // already had. CreateTemplate, by contrast, uses the display field name.
        if( statCell.IsNew )
        {
          resultPropertyName = GenerateResultPropertyName( statCell.SourceFieldName, statCell.StatFunctionType );
          statCell.ResultPropertyName = resultPropertyName;
        }

        if( string.IsNullOrEmpty( resultPropertyName ) )
          continue;

        StatFunction addedStatFunction = StatisticsSettingsHelper.CreateStatFuntion(
          statCell.StatFunctionType,
          resultPropertyName,
          statCell.SourceFieldName );

        if( addedStatFunction == null )
          continue;

        bool alreadyAvailable = true;
        int duplicateResultPropertyNameCount = 0;
        // An existing function with the same name but a different definition forces a renamed
        // result. Each suffix is appended to the already-suffixed name: "SumOfPrice" becomes
        // "SumOfPrice1", then "SumOfPrice12". The loop ends on a free name or on an equivalent
        // function.
        while( true )
        {
          alreadyAvailable = false;
          StatFunction statFunction = statFunctions[ resultPropertyName ];

          if( statFunction == null )
            break;

          if( statFunction.IsEquivalent( addedStatFunction ) )
          {
            alreadyAvailable = true;
            // An equivalent function already exists, so the item is pointed at its name and
            // nothing is added.
            statCell.ResultPropertyName = resultPropertyName;
            break;
          }

          ++duplicateResultPropertyNameCount;
          resultPropertyName += duplicateResultPropertyNameCount.ToString();
          addedStatFunction.ResultPropertyName = resultPropertyName;
        }

        if( !alreadyAvailable )
        {
          statFunctions.Add( addedStatFunction );
          statCell.ResultPropertyName = addedStatFunction.ResultPropertyName;
          generateResult = true;
        }
      }

      return generateResult;
    }

    /// <summary>
    /// Returns the cached template or rebuilds it. The cache is cleared by ResetTemplate, by the
    /// AutoCreateCells setter, by list or item changes, and by GenerateStatFunctions.
    /// </summary>
    internal DataTemplate CreateTemplate()
    {
      // Only regenerate the template if it has been changed
      if( m_template == null )
      {
        m_template = CreateTemplate( m_statCells, m_autoCreateCells );
      }

      return m_template;
    }

    internal bool GenerateStatFunctions()
    {
      bool generateResult = GenerateStatFunctions( m_statFunctions, m_statCells );

      // If we generated new stat functions we need to reevaluate the template
      if( generateResult )
      {
        // New functions can rename item results, so the cached XAML no longer matches.
        m_template = null;
      }

      return generateResult;
    }

    /// <summary>
    /// Returns null for function types not listed here, and callers skip such cells. A null field
    /// name yields the bare prefix, for example "SumOf".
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
      }

      return null;
    }

    #region Local XamlStatCell Class

    /// <summary>
    /// Read-only snapshot of one StatCell read from a template. IsAutoCreated is always false, so
    /// items made from it are marked as explicit cells.
    /// </summary>
    private sealed class XamlStatCell : StatRowHelper.IStatCell
    {
      internal XamlStatCell(
        string fieldName,
        string resultPropertyName,
        string label,
        CellLabelPlacement labelPlacement,
        string resultConverterParameter,
        StatFunction statFunction )
      {
        this.FieldName = fieldName;
        this.ResultPropertyName = resultPropertyName;
        this.Label = label;
        this.LabelPlacement = labelPlacement;
        this.ResultConverterParameter = resultConverterParameter;
        this.StatFunction = statFunction;
      }

      #region IStatCell Members

      public string FieldName { get; }

      public string ResultPropertyName { get; }

      public bool IsAutoCreated
      {
        get { return false; }
      }

      #endregion

      #region XamlStatCell Properties

      internal string Label
      {
        get;
      }

      internal CellLabelPlacement LabelPlacement
      {
        get;
      }

      internal string ResultConverterParameter
      {
        get;
      }

      internal StatFunction StatFunction
      {
        get;
      }

      #endregion
    }

    #endregion

    #region XAML Parsing And Validation

    /// <summary>
    /// LoadContent builds the template's content. A null template, or one whose root is not a
    /// StatRow, is read as no cells with AutoCreateCells false.
    /// </summary>
    private static IList<XamlStatCell> ParseStatRowTemplate(
      DataTemplate template,
      StatFunctionCollection statFunctions,
      out bool autoCreateCells )
    {
      StatRow statRow = null;

      if( template != null )
      {
        statRow = template.LoadContent() as StatRow;
      }

      return StatRowTemplateBuilder.ReadStatRow( statRow, statFunctions, out autoCreateCells );
    }

    private static IList<XamlStatCell> ReadStatRow(
      StatRow statRow,
      StatFunctionCollection statFunctions,
      out bool autoCreateCells )
    {
      autoCreateCells = false;
      List<XamlStatCell> statCellList = new List<XamlStatCell>();

      if( statRow != null )
      {
        autoCreateCells = statRow.AutoCreateCells;

        // Cells that are not StatCells are skipped. Label and converter parameter are kept as
        // their ToString text. The function lookup may return null; CreateStatCell later drops
        // such cells.
        foreach( Cell cell in statRow.ExistingCells )
        {
          StatCell statCell = cell as StatCell;

          if( statCell == null ) 
            continue;

          string resultPropertyName = statCell.ResultPropertyName;
          string fieldName = statCell.FieldName;
          string label = ( statCell.Label != null ) ? statCell.Label.ToString() : null;
          CellLabelPlacement labelPlacement = statCell.LabelPlacement;
          string resultConverterParameter = ( statCell.ResultConverterParameter != null ) ? statCell.ResultConverterParameter.ToString() : null;

          StatFunction statFunction = StatRowTemplateBuilder.GetStatFunctionFromResultPropertyName( statFunctions, resultPropertyName );

          statCellList.Add( new XamlStatCell( fieldName, resultPropertyName, label, labelPlacement, resultConverterParameter, statFunction ) );
        }
      }

      return statCellList;
    }

    private static StatFunction GetStatFunctionFromResultPropertyName(
      StatFunctionCollection statFunctions,
      string resultPropertyName )
    {
      if( statFunctions == null || resultPropertyName == null )
        return null;

      return statFunctions[ resultPropertyName ];
    }

    #endregion XAML Parsing And Validation

    /// <summary>
    /// Returns null when the columns, field name, result name or function is missing, so incomplete
    /// cells never enter the list. The display column named by fieldName supplies the visible
    /// position and title. The column named by the function's SourcePropertyName supplies the
    /// source title. A column that is not found leaves those values unset.
    /// </summary>
    private static StatRowConfigItem CreateStatCell(
      ColumnCollection columns,
      string fieldName,
      string resultPropertyName,
      string label,
      CellLabelPlacement labelPlacement,
      string resultConverterParameter,
      StatFunction statFunction,
      bool isAutoCreated )
    {
      if( columns == null ||
          string.IsNullOrEmpty( fieldName ) ||
          string.IsNullOrEmpty( resultPropertyName ) ||
          ( statFunction == null ) )
        return null;

      StatRowConfigItem statRowItem = new StatRowConfigItem(
        fieldName,
        resultPropertyName,
        label,
        labelPlacement,
        resultConverterParameter,
        statFunction,
        isAutoCreated );

      // Populate information about the column we are showing statistic for
      ColumnBase displayColumn = columns[ fieldName ];
      if( displayColumn != null )
      {
        statRowItem.VisiblePosition = displayColumn.VisiblePosition;

        object title = displayColumn.Title;
        if( title != null )
        {
          statRowItem.DisplayColumnTitle = title.ToString();
        }
      }

      // Populate the title of the column that the statistic was based on
      ColumnBase sourceColumn = columns[ statFunction.SourcePropertyName ];
      if( sourceColumn != null )
      {
        object title = sourceColumn.Title;
        if( title != null )
        {
          statRowItem.SourceColumnTitle = title.ToString();
        }
      }

      return statRowItem;
    }

    /// <summary>
    /// Uses the result name chosen by the mapping rather than the cell's own name.
    /// </summary>
    private static StatRowConfigItem CreateStatCell(
      ColumnCollection columns,
      StatRowTemplateBuilder.XamlStatCell statCell,
      string resultPropertyName )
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
    /// Replaces the whole list with the template's explicit cells, in mapping order, followed by
    /// the auto-detected ones. All of this happens under one deferral, so listeners get at most one
    /// collection event.
    /// </summary>
    private void LoadTemplate( DataTemplate template )
    {
      // only called from Create function
      // just repopulate stats
      bool autoCreateCells;
      IList<StatRowTemplateBuilder.XamlStatCell> statCells =
        StatRowTemplateBuilder.ParseStatRowTemplate( template, m_statFunctions, out autoCreateCells );

      StatRowHelper.IStatFunctionsMapping<StatRowTemplateBuilder.XamlStatCell> statFunctionsMapping =
        StatRowHelper.GetStatFunctionsMapping( m_statFunctions, statCells, autoCreateCells );

      using( m_statCells.DeferNotifications() )
      {
        // The field is set directly so that the setter does not run its reset while the list is
        // being rebuilt.
        m_autoCreateCells = autoCreateCells;
        m_statCells.Clear();

        // First add the StatRow.StatCells
        foreach( KeyValuePair<StatRowTemplateBuilder.XamlStatCell, string> keyValuePair in statFunctionsMapping.StatCellsMapping )
        {
          StatRowConfigItem statCell = StatRowTemplateBuilder.CreateStatCell(
            m_columns,
            keyValuePair.Key,
            keyValuePair.Value );

          if( statCell != null )
          {
            m_statCells.Add( statCell );
          }
        }

        // Second add the AutoDetectMapping
        foreach( var keyValuePair in statFunctionsMapping.AutoDetectMapping )
        {
          string fieldName = keyValuePair.Key;
          string resultProperty = keyValuePair.Value;

          StatFunction statFunction = StatRowTemplateBuilder.GetStatFunctionFromResultPropertyName(
            m_statFunctions, resultProperty );

          // Auto-detected cells get no label, Left placement and the auto-created flag, so
          // CreateTemplate writes them only while AutoCreateCells is true.
          StatRowConfigItem statCell = StatRowTemplateBuilder.CreateStatCell(
            m_columns,
            fieldName,
            resultProperty,
            null,
            CellLabelPlacement.Left,
            null,
            statFunction,
            true );

          if( statCell != null )
          {
            m_statCells.Add( statCell );
          }
        }
      }

      // The deferred collection event, raised when the using block ends, clears the cache through
      // OnStatCellsCollectionChanged. Assigning after the block keeps the loaded template as the
      // cached one.
      m_template = template;
    }

    private void ResetTemplate()
    {
      m_template = null;
    }

    /// <summary>
    /// Called for each item entering the list, so edits to any listed item clear the cached
    /// template.
    /// </summary>
    private void RegisterStatCell( StatRowConfigItem item )
    {
      if( item == null )
        return;

      item.PropertyChanged += OnStatCellPropertyChanged;
    }

    private void UnregisterStatCell( StatRowConfigItem item )
    {
      if( item == null )
        return;

      item.PropertyChanged -= OnStatCellPropertyChanged;
    }

    /// <summary>
    /// Any other action, including the Reset raised after a deferral, clears the cache.
    /// </summary>
    private void OnStatCellsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // No need to do anything. The StatCells are still the same - they have only been moved.
      if( e.Action == NotifyCollectionChangedAction.Move )
        return;

      // Reset the template now
      ResetTemplate();
    }

    private void OnStatCellPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // Reset the template now
      ResetTemplate();
    }

    private readonly ColumnCollection m_columns;
    /// <summary>
    /// This is the shared function collection that GenerateStatFunctions adds to, either the view's
    /// or detail description's or one of the builder's own.
    /// </summary>
    private readonly StatFunctionCollection m_statFunctions;
    private readonly StatCellCollection m_statCells;
    /// <summary>
    /// Null means the template must be rebuilt on the next CreateTemplate call.
    /// </summary>
    private DataTemplate m_template;
    private bool m_autoCreateCells;
  }
}
