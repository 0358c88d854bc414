/*
 * Exposes the Blue theme's brushes, font and control styles as static properties, each loaded
 * lazily on first read and cached in its own static field. Every brush and style getter passes a
 * file name and a key to ExtractObjectFromResource, which loads that XAML ResourceDictionary from
 * the assembly's blue folder and returns the keyed entry. Later reads return the cached object
 * without touching the file. Properties share no cache beyond their own field, so two properties
 * that read the same file or the same key each load it separately.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Themes.Office2007
{
  public static class Office2007BlueResources
  {
    /// <summary>
    /// Brush caches start null, and null means not loaded yet; a getter whose key lookup returns
    /// null therefore stores null and repeats the load on every later read.
    /// </summary>
    static Brush s_applicationBackgroundBrush;
    static Brush s_applicationForegroundBrush;
    static Brush s_highlightBackgroundBrush;
    static Brush s_highlightForegroundBrush;
    static Brush s_borderBrush;
    static Brush s_controlBackgroundBrush;
    static Brush s_controlForegroundBrush;
    
    static FontFamily s_fontFamily;
    
    #region Resources Brush Properties
    public static Brush ApplicationBackgroundBrush
    {
      get
      {
        if( s_applicationBackgroundBrush == null )
        {
          // First read traced: "Resources/Brushes" becomes resources/brushes.xaml under the blue
          // folder, and the applicationBackgroundBrush entry is returned and kept for all later
          // reads.
          s_applicationBackgroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "applicationBackgroundBrush" );
        }
        
        return s_applicationBackgroundBrush;
      }
    }

    public static Brush ApplicationForegroundBrush
    {
      get
      {
        if( s_applicationForegroundBrush == null )
        {
          // DefaultForeground is also read by HighlightForegroundBrush and ControlForegroundBrush,
          // but each property caches separately, so the brushes file is loaded once per property
          // and the three may hold different Brush instances.
          s_applicationForegroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "DefaultForeground" );
        }
        
        return s_applicationForegroundBrush;
      }
    }

    public static Brush HighlightBackgroundBrush
    {
      get
      {
        if( s_highlightBackgroundBrush == null )
        {
          // The highlight background is taken from the button's mouse-over background key in the
          // brushes file rather than from a key of its own.
          s_highlightBackgroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "buttonOutsideBorderIsMouseOverBackgroundBrush" );
        }
        
        return s_highlightBackgroundBrush;
      }
    }

    public static Brush HighlightForegroundBrush
    {
      get
      {
        if( s_highlightForegroundBrush == null )
        {
          s_highlightForegroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "DefaultForeground" );
        }
        
        return s_highlightForegroundBrush;
      }
    }

    public static Brush BorderBrush
    {
      get
      {
        if( s_borderBrush == null )
        {
          // Border and control background both come from the button's default outside-border keys,
          // so changing those entries in the brushes file changes these properties too.
          s_borderBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "buttonOutsideBorderDefaultBorderBrush" );
        }
        
        return s_borderBrush;
      }
    }

    public static Brush ControlBackgroundBrush
    {
      get
      {
        if( s_controlBackgroundBrush == null )
        {
             s_controlBackgroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "buttonOutsideBorderDefaultBackgroundBrush" );
        }
        
        return s_controlBackgroundBrush;
      }
    }

    public static Brush ControlForegroundBrush
    {
      get
      {
        if( s_controlForegroundBrush == null )
        {
          s_controlForegroundBrush = ExtractObjectFromResource<Brush>( "Resources/Brushes", "DefaultForeground" );
        }
        
        return s_controlForegroundBrush;
      }
    }

    #endregion Resources Brush Properties
    
    #region Resources Font Properties

    public static FontFamily FontFamily
    {
      get
      {
        if( s_fontFamily == null )
        {
          // Unlike the other properties, the font is not read from any resource dictionary; it is
          // built from a family name, so no XAML file is loaded.
          s_fontFamily = new FontFamily( "Calibri" );
        }
        
        return s_fontFamily;
      }
    }

    #endregion Resources Font Properties

    #region Resources Style Properties

    /// <summary>
    /// Style caches sit next to their property and follow the same rule as the brushes: null means
    /// not loaded, and a non-null value is returned as is from then on.
    /// </summary>
    static Style s_buttonStyle;
    public static Style ButtonStyle
    {
      get
      {
        if( s_buttonStyle == null )
        {
          // "Button" has no extension, so it becomes button.xaml; the Uri is then
          // /Xceed.Wpf.Themes.Office2007.v2.0;component/blue/button.xaml and office2007BlueButton
          // is read from it.
          s_buttonStyle = ExtractObjectFromResource<Style>( "Button", "office2007BlueButton" );
        }
        
        return s_buttonStyle;
      }
    }

    static Style s_checkBoxStyle;
    public static Style CheckBoxStyle
    {
      get
      {
        if( s_checkBoxStyle == null )
        {
          s_checkBoxStyle = ExtractObjectFromResource<Style>( "CheckBox", "office2007BlueCheckBox" );
        }
        
        return s_checkBoxStyle;
      }
    }

    static Style s_comboBoxItemStyle;
    public static Style ComboBoxItemStyle
    {
      get
      {
        if( s_comboBoxItemStyle == null )
        {
          // The item style is stored in the ComboBox file, not in a file of its own; ComboBoxStyle
          // reads the same file, and each getter parses it independently on its first read.
          s_comboBoxItemStyle = ExtractObjectFromResource<Style>( "ComboBox", "office2007BlueComboBoxItem" );
        }
        
        return s_comboBoxItemStyle;
      }
    }
    
    static Style s_comboBoxStyle;
    public static Style ComboBoxStyle
    {
      get
      {
        if( s_comboBoxStyle == null )
        {
          s_comboBoxStyle = ExtractObjectFromResource<Style>( "ComboBox", "office2007BlueComboBox" );
        }
        
        return s_comboBoxStyle;
      }
    }

    static Style s_contextMenuStyle;
    public static Style ContextMenuStyle
    {
      get
      {
        if( s_contextMenuStyle == null )
        {
          // ContextMenu becomes contextmenu.xaml after lowercasing, so the file in the blue folder
          // must be reachable under that lowercase name.
          s_contextMenuStyle = ExtractObjectFromResource<Style>( "ContextMenu", "office2007BlueContextMenu" );
        }
        
        return s_contextMenuStyle;
      }
    }

    static Style s_dataGridStyle;
    public static Style DataGridStyle
    {
      get
      {
        if( s_dataGridStyle == null )
        {
          // The DataGrid file holds the grid, cell, column header, row and row header styles; each
          // of these five properties loads and parses the whole file again on its own first read.
          s_dataGridStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlueDataGrid" );
        }
        
        return s_dataGridStyle;
      }
    }

    static Style s_dataGridCellStyle;
    public static Style DataGridCellStyle
    {
      get
      {
        if( s_dataGridCellStyle == null )
        {
          s_dataGridCellStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlueDataGridCell" );
        }
        
        return s_dataGridCellStyle;
      }
    }

    static Style s_dataGridColumnHeaderStyle;
    public static Style DataGridColumnHeaderStyle
    {
      get
      {
        if( s_dataGridColumnHeaderStyle == null )
        {
          s_dataGridColumnHeaderStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlueDataGridColumnHeader" );
        }
        
        return s_dataGridColumnHeaderStyle;
      }
    }

    static Style s_dataGridRowStyle;
    public static Style DataGridRowStyle
    {
      get
      {
        if( s_dataGridRowStyle == null )
        {
          s_dataGridRowStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlueDataGridRow" );
        }
        
        return s_dataGridRowStyle;
      }
    }

    static Style s_dataGridRowHeaderStyle;
    public static Style DataGridRowHeaderStyle
    {
      get
      {
        if( s_dataGridRowHeaderStyle == null )
        {
          s_dataGridRowHeaderStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlueDataGridRowHeader" );
        }
        
        return s_dataGridRowHeaderStyle;
      }
    }

    static Style s_expanderStyle;
    public static Style ExpanderStyle
    {
      get
      {
        if( s_expanderStyle == null )
        {
          // A missing or renamed office2007BlueExpander key makes this property return null
          // instead of throwing, and every later read loads the file again.
          s_expanderStyle = ExtractObjectFromResource<Style>( "Expander", "office2007BlueExpander" );
        }
        
        return s_expanderStyle;
      }
    }

    static Style s_gridSplitterStyle;
    public static Style GridSplitterStyle
    {
      get
      {
        if( s_gridSplitterStyle == null )
        {
          // GridSplitter maps to gridsplitter.xaml; if that file's root element is not a
          // ResourceDictionary, this read throws ArgumentException.
          s_gridSplitterStyle = ExtractObjectFromResource<Style>( "GridSplitter", "office2007BlueGridSplitter" );
        }
        
        return s_gridSplitterStyle;
      }
    }

    static Style s_gridViewColumnHeaderStyle;
    public static Style GridViewColumnHeaderStyle
    {
      get
      {
        if( s_gridViewColumnHeaderStyle == null )
        {
          // GridView column headers are read from the ListView file rather than from a GridView
          // file, next to the ListView and ListViewItem styles.
          s_gridViewColumnHeaderStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlueGridViewColumnHeader" );
        }
        
        return s_gridViewColumnHeaderStyle;
      }
    }

    static Style s_groupBoxStyle;
    public static Style GroupBoxStyle
    {
      get
      {
        if( s_groupBoxStyle == null )
        {
          // GroupBox becomes groupbox.xaml; the key must hold a Style, because an entry of any
          // other type makes the cast throw InvalidCastException.
          s_groupBoxStyle = ExtractObjectFromResource<Style>( "GroupBox", "office2007BlueGroupBox" );
        }
        
        return s_groupBoxStyle;
      }
    }

    static Style s_labelStyle;
    public static Style LabelStyle
    {
      get
      {
        if( s_labelStyle == null )
        {
          s_labelStyle = ExtractObjectFromResource<Style>( "Label", "office2007BlueLabel" );
        }
        
        return s_labelStyle;
      }
    }

    static Style s_listBoxItemStyle;
    public static Style ListBoxItemStyle
    {
      get
      {
        if( s_listBoxItemStyle == null )
        {
          // ListBox items share listbox.xaml with ListBoxStyle, so editing that file affects both
          // properties.
          s_listBoxItemStyle = ExtractObjectFromResource<Style>( "ListBox", "office2007BlueListBoxItem" );
        }
        
        return s_listBoxItemStyle;
      }
    }

    static Style s_listBoxStyle;
    public static Style ListBoxStyle
    {
      get
      {
        if( s_listBoxStyle == null )
        {
          s_listBoxStyle = ExtractObjectFromResource<Style>( "ListBox", "office2007BlueListBox" );
        }
        
        return s_listBoxStyle;
      }
    }

    static Style s_listViewItemStyle;
    public static Style ListViewItemStyle
    {
      get
      {
        if( s_listViewItemStyle == null )
        {
          // ListView items come from the same listview.xaml that also feeds ListViewStyle and
          // GridViewColumnHeaderStyle.
          s_listViewItemStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlueListViewItem" );
        }
        
        return s_listViewItemStyle;
      }
    }

    static Style s_listViewStyle;
    public static Style ListViewStyle
    {
      get
      {
        if( s_listViewStyle == null )
        {
          s_listViewStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlueListView" );
        }
        
        return s_listViewStyle;
      }
    }

    static Style s_menuItemStyle;
    public static Style MenuItemStyle
    {
      get
      {
        if( s_menuItemStyle == null )
        {
          // Menu items are read from menu.xaml, the same file MenuStyle uses.
          s_menuItemStyle = ExtractObjectFromResource<Style>( "Menu", "office2007BlueMenuItem" );
        }
        
        return s_menuItemStyle;
      }
    }

    static Style s_menuStyle;
    public static Style MenuStyle
    {
      get
      {
        if( s_menuStyle == null )
        {
          s_menuStyle = ExtractObjectFromResource<Style>( "Menu", "office2007BlueMenu" );
        }
        
        return s_menuStyle;
      }
    }

    static Style s_pageStyle;
    public static Style PageStyle
    {
      get
      {
        if( s_pageStyle == null )
        {
          s_pageStyle = ExtractObjectFromResource<Style>( "Page", "office2007BluePage" );
        }
        
        return s_pageStyle;
      }
    }

    static Style s_passwordBoxStyle;
    public static Style PasswordBoxStyle
    {
      get
      {
        if( s_passwordBoxStyle == null )
        {
             // PasswordBox becomes passwordbox.xaml, since ToLower folds the whole name.
             s_passwordBoxStyle = ExtractObjectFromResource<Style>( "PasswordBox", "office2007BluePasswordBox" );
        }
        
        return s_passwordBoxStyle;
      }
    }

    static Style s_progressBarStyle;
    public static Style ProgressBarStyle
    {
      get
      {
        if( s_progressBarStyle == null )
        {
          // ProgressBar maps to progressbar.xaml; the style is cached only once it is found, so a
          // null result is never remembered.
          s_progressBarStyle = ExtractObjectFromResource<Style>( "ProgressBar", "office2007BlueProgressBar" );
        }
        
        return s_progressBarStyle;
      }
    }

    static Style s_radioButtonStyle;
    public static Style RadioButtonStyle
    {
      get
      {
        if( s_radioButtonStyle == null )
        {
          s_radioButtonStyle = ExtractObjectFromResource<Style>( "RadioButton", "office2007BlueRadioButton" );
        }
        
        return s_radioButtonStyle;
      }
    }

    static Style s_repeatButtonStyle;
    public static Style RepeatButtonStyle
    {
      get
      {
        if( s_repeatButtonStyle == null )
        {
          // RepeatButton has a file of its own, repeatbutton.xaml, separate from the Button file.
          s_repeatButtonStyle = ExtractObjectFromResource<Style>( "RepeatButton", "office2007BlueRepeatButton" );
        }
        
        return s_repeatButtonStyle;
      }
    }

    static Style s_resizeGripStyle;
    public static Style ResizeGripStyle
    {
      get
      {
        if( s_resizeGripStyle == null )
        {
          // ResizeGrip becomes resizegrip.xaml under the blue folder.
          s_resizeGripStyle = ExtractObjectFromResource<Style>( "ResizeGrip", "office2007BlueResizeGrip" );
        }
        
        return s_resizeGripStyle;
      }
    }

    static Style s_richTextBoxStyle;
    public static Style RichTextBoxStyle
    {
      get
      {
        if( s_richTextBoxStyle == null )
        {
          s_richTextBoxStyle = ExtractObjectFromResource<Style>( "RichTextBox", "office2007BlueRichTextBox" );
        }
        
        return s_richTextBoxStyle;
      }
    }

    static Style s_scrollBarStyle;
    public static Style ScrollBarStyle
    {
      get
      {
        if( s_scrollBarStyle == null )
        {
          // ScrollBar and ScrollViewer each map to their own file, scrollbar.xaml and
          // scrollviewer.xaml.
          s_scrollBarStyle = ExtractObjectFromResource<Style>( "ScrollBar", "office2007BlueScrollBar" );
        }
        
        return s_scrollBarStyle;
      }
    }

    static Style s_scrollViewerStyle;
    public static Style ScrollViewerStyle
    {
      get
      {
        if( s_scrollViewerStyle == null )
        {
          s_scrollViewerStyle = ExtractObjectFromResource<Style>( "ScrollViewer", "office2007BlueScrollViewer" );
        }
        
        return s_scrollViewerStyle;
      }
    }

    static Style s_sliderStyle;
    public static Style SliderStyle
    {
      get
      {
        if( s_sliderStyle == null )
        {
          // Slider becomes slider.xaml; only the office2007BlueSlider entry is kept, even though
          // the whole dictionary is parsed to reach it.
          s_sliderStyle = ExtractObjectFromResource<Style>( "Slider", "office2007BlueSlider" );
        }
        
        return s_sliderStyle;
      }
    }

    static Style s_statusBarStyle;
    public static Style StatusBarStyle
    {
      get
      {
        if( s_statusBarStyle == null )
        {
          s_statusBarStyle = ExtractObjectFromResource<Style>( "StatusBar", "office2007BlueStatusBar" );
        }
        
        return s_statusBarStyle;
      }
    }

    static Style s_tabControlStyle;
    public static Style TabControlStyle
    {
      get
      {
        if( s_tabControlStyle == null )
        {
          // TabControl becomes tabcontrol.xaml, which TabItemStyle also reads.
          s_tabControlStyle = ExtractObjectFromResource<Style>( "TabControl", "office2007BlueTabControl" );
        }
        
        return s_tabControlStyle;
      }
    }

    static Style s_tabItemStyle;
    public static Style TabItemStyle
    {
      get
      {
        if( s_tabItemStyle == null )
        {
          // The tab item style is read from the TabControl file, not from a TabItem file.
          s_tabItemStyle = ExtractObjectFromResource<Style>( "TabControl", "office2007BlueTabItem" );
        }
        
        return s_tabItemStyle;
      }
    }

    static Style s_textBoxStyle;
    public static Style TextBoxStyle
    {
      get
      {
        if( s_textBoxStyle == null )
        {
          s_textBoxStyle = ExtractObjectFromResource<Style>( "TextBox", "office2007BlueTextBox" );
        }
        
        return s_textBoxStyle;
      }
    }

    static Style s_toggleButtonStyle;
    public static Style ToggleButtonStyle
    {
      get
      {
        if( s_toggleButtonStyle == null )
        {
          // ToggleButton maps to togglebutton.xaml, separate from both the Button and RepeatButton
          // files.
          s_toggleButtonStyle = ExtractObjectFromResource<Style>( "ToggleButton", "office2007BlueToggleButton" );
        }
        
        return s_toggleButtonStyle;
      }
    }

    static Style s_toolBarStyle;
    public static Style ToolBarStyle
    {
      get
      {
        if( s_toolBarStyle == null )
        {
          s_toolBarStyle = ExtractObjectFromResource<Style>( "ToolBar", "office2007BlueToolBar" );
        }
        
        return s_toolBarStyle;
      }
    }

    static Style s_toolTipStyle;
    public static Style ToolTipStyle
    {
      get
      {
        if( s_toolTipStyle == null )
        {
          // ToolTip becomes tooltip.xaml; the cached Style is the same object for every caller
          // after the first read.
          s_toolTipStyle = ExtractObjectFromResource<Style>( "ToolTip", "office2007BlueToolTip" );
        }
        
        return s_toolTipStyle;
      }
    }

    static Style s_treeViewItemStyle;
    public static Style TreeViewItemStyle
    {
      get
      {
        if( s_treeViewItemStyle == null )
        {
          // Tree view items are read from treeview.xaml, shared with TreeViewStyle.
          s_treeViewItemStyle = ExtractObjectFromResource<Style>( "TreeView", "office2007BlueTreeViewItem" );
        }
        
        return s_treeViewItemStyle;
      }
    }

    static Style s_treeViewStyle;
    public static Style TreeViewStyle
    {
      get
      {
        if( s_treeViewStyle == null )
        {
          s_treeViewStyle = ExtractObjectFromResource<Style>( "TreeView", "office2007BlueTreeView" );
        }
        
        return s_treeViewStyle;
      }
    }

    static Style s_windowStyle;
    public static Style WindowStyle
    {
      get
      {
        if( s_windowStyle == null )
        {
          // Window becomes window.xaml; as with every getter here, the first successful read fixes
          // the returned instance for the life of the process.
          s_windowStyle = ExtractObjectFromResource<Style>( "Window", "office2007BlueWindow" );
        }
        
        return s_windowStyle;
      }
    }

    #endregion Resources Style Properties
    
    #region ExtractObjectFromResource Method

    /// <summary>
    /// Loads a XAML ResourceDictionary from the blue folder of the theme assembly and returns the
    /// entry stored under objectKeyName, cast to T. The file name is given without an extension,
    /// and ChangeExtension replaces any extension that is supplied.
    /// </summary>
    static T ExtractObjectFromResource <T> ( string xamlResourceDictionaryFileName, string objectKeyName )
    {
      // ChangeExtension adds or replaces the extension and ToLower folds case: "Resources/Brushes"
      // becomes "resources/brushes.xaml", and "ComboBox" becomes "combobox.xaml".
      string resxFileSource =
        System.IO.Path.ChangeExtension( xamlResourceDictionaryFileName, "xaml" ).ToLower();

      // With "Resources/Brushes" the resulting relative Uri is
      // /Xceed.Wpf.Themes.Office2007.v2.0;component/blue/resources/brushes.xaml.
      var resourceUri = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component/blue/" + resxFileSource, UriKind.Relative );

      // LoadComponent parses the compiled XAML on each call, so every property's first read parses
      // its whole file; the as cast turns a root of any other type into null.
      var dictionary = Application.LoadComponent( resourceUri ) as ResourceDictionary;
      
      if( dictionary == null )
      {
        // The message names the file argument as it was passed, before the extension change and
        // lowercasing.
        throw new ArgumentException( xamlResourceDictionaryFileName + " does not represent an existing or valid ResourceDictionary xaml file.", "xamlResourceDictionaryFileName" );
      }

      // The ResourceDictionary indexer returns null for an absent key, and casting that null to
      // the reference types used here yields null; an entry of another type throws
      // InvalidCastException, for example a Style requested under a brush key.
      var resource = ( T )dictionary[ objectKeyName ];

      return resource;
    }
    #endregion ExtractObjectFromResource Method
  }
}
