/*
 * Serves the black variant of an Office 2007 look as static properties: eight brushes, one font
 * family and a set of control styles. Each getter checks its private static field, fills it on
 * first read and returns the cached object afterwards, so nothing is loaded until a property is
 * read. Every getter except FontFamily fills its field through ExtractObjectFromResource, passing
 * a XAML dictionary name and an entry key. The helper turns the name into a relative component URI
 * under the black folder, loads that dictionary with Application.LoadComponent and casts the keyed
 * entry to the requested type.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.IO;

namespace Xceed.Wpf.Themes.Office2007
{
  /// <summary>
  /// Every property below follows one pattern: a field that is null until the first read, then
  /// holds the loaded object. A new resource-backed property needs its own field, a getter with the
  /// same null check, and the dictionary name and key passed to ExtractObjectFromResource.
  /// </summary>
  public static class Office2007BlackResources
  {
    /// <summary>
    /// Once loaded, the same Brush object is returned on every read, so all callers share it.
    /// </summary>
    public static Brush ApplicationBackgroundBrush
    {
      get
      {
        // Only a null field triggers a load. If the dictionary lacks the key, the helper returns
        // null, so the field stays null and every later read loads the dictionary again.
        if (s_applicationBackgroundBrush == null)
        {
          // The first argument is a path relative to the black folder and the second is the key
          // inside that file; the helper maps this path to resources/brushes.xaml.
          s_applicationBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "applicationBackgroundBrush" );
        }

        return s_applicationBackgroundBrush;
      }
    }

    public static Brush ApplicationForegroundBrush
    {
      get
      {
        if (s_applicationForegroundBrush == null)
        {
          // ApplicationForegroundBrush, HighlightForegroundBrush and ControlForegroundBrush all
          // read the DefaultForeground key, but each caches in its own field, so the first read of
          // each one loads the brushes dictionary again.
          s_applicationForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
        }

        return s_applicationForegroundBrush;
      }
    }

    public static Brush ApplicationLightBackgroundBrush
    {
      get
      {
        if (s_applicationLightBackgroundBrush == null)
        {
          s_applicationLightBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "lightapplicationBackgroundBrush" );
        }

        return s_applicationLightBackgroundBrush;
      }
    }

    public static Brush HighlightBackgroundBrush
    {
      get
      {
        if (s_highlightBackgroundBrush == null)
        {
          // The highlight background is the brush keyed for the mouse-over state of a button's
          // outer border, not a separate highlight entry.
          s_highlightBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderIsMouseOverBackgroundBrush" );
        }

        return s_highlightBackgroundBrush;
      }
    }

    public static Brush HighlightForegroundBrush
    {
      get
      {
        if (s_highlightForegroundBrush == null)
        {
          s_highlightForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
        }

        return s_highlightForegroundBrush;
      }
    }

    public static Brush BorderBrush
    {
      get
      {
        if (s_borderBrush == null)
        {
          // BorderBrush and ControlBackgroundBrush reuse the default-state border and background
          // brushes of a button's outer border from the same brushes file.
          s_borderBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderDefaultBorderBrush" );
        }

        return s_borderBrush;
      }
    }

    public static Brush ControlBackgroundBrush
    {
      get
      {
        if (s_controlBackgroundBrush == null)
        {
          s_controlBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderDefaultBackgroundBrush" );
        }

        return s_controlBackgroundBrush;
      }
    }

    public static Brush ControlForegroundBrush
    {
      get
      {
        if (s_controlForegroundBrush == null)
        {
          s_controlForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
        }

        return s_controlForegroundBrush;
      }
    }

    public static FontFamily FontFamily
    {
      get
      {
        if (s_fontFamily == null)
        {
          // Unlike the other properties, this one is built from a family name in code, without
          // touching any resource dictionary.
          s_fontFamily = new FontFamily( "Calibri" );
        }

        return s_fontFamily;
      }
    }

    public static Style ButtonStyle
    {
      get
      {
        if (s_buttonStyle == null)
        {
          // Styles pass a bare file name, so Button maps to button.xaml directly under black; the
          // key names the style inside that file.
          s_buttonStyle = ExtractObjectFromResource<Style>( "Button", "office2007BlackButton" );
        }

        return s_buttonStyle;
      }
    }

    public static Style CheckBoxStyle
    {
      get
      {
        if (s_checkBoxStyle == null)
        {
          s_checkBoxStyle = ExtractObjectFromResource<Style>( "CheckBox", "office2007BlackCheckBox" );
        }

        return s_checkBoxStyle;
      }
    }

    public static Style ComboBoxItemStyle
    {
      get
      {
        if (s_comboBoxItemStyle == null)
        {
          // Item styles share their container's dictionary: the combo box item style lives in the
          // ComboBox file next to the combo box style.
          s_comboBoxItemStyle = ExtractObjectFromResource<Style>( "ComboBox", "office2007BlackComboBoxItem" );
        }

        return s_comboBoxItemStyle;
      }
    }

    public static Style ComboBoxStyle
    {
      get
      {
        if (s_comboBoxStyle == null)
        {
          s_comboBoxStyle = ExtractObjectFromResource<Style>( "ComboBox", "office2007BlackComboBox" );
        }

        return s_comboBoxStyle;
      }
    }

    public static Style ContextMenuStyle
    {
      get
      {
        if (s_contextMenuStyle == null)
        {
          s_contextMenuStyle = ExtractObjectFromResource<Style>( "ContextMenu", "office2007BlackContextMenu" );
        }

        return s_contextMenuStyle;
      }
    }

    public static Style DataGridStyle
    {
      get
      {
        if (s_dataGridStyle == null)
        {
          // All five DataGrid-related properties read from the same DataGrid file with different
          // keys, and each one not yet cached loads that file separately on its first read.
          s_dataGridStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlackDataGrid" );
        }

        return s_dataGridStyle;
      }
    }

    public static Style DataGridCellStyle
    {
      get
      {
        if (s_dataGridCellStyle == null)
        {
          s_dataGridCellStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlackDataGridCell" );
        }

        return s_dataGridCellStyle;
      }
    }

    public static Style DataGridColumnHeaderStyle
    {
      get
      {
        if (s_dataGridColumnHeaderStyle == null)
        {
          s_dataGridColumnHeaderStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlackDataGridColumnHeader" );
        }

        return s_dataGridColumnHeaderStyle;
      }
    }

    public static Style DataGridRowStyle
    {
      get
      {
        if (s_dataGridRowStyle == null)
        {
          s_dataGridRowStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlackDataGridRow" );
        }

        return s_dataGridRowStyle;
      }
    }

    public static Style DataGridRowHeaderStyle
    {
      get
      {
        if (s_dataGridRowHeaderStyle == null)
        {
          s_dataGridRowHeaderStyle = ExtractObjectFromResource<Style>( "DataGrid", "office2007BlackDataGridRowHeader" );
        }

        return s_dataGridRowHeaderStyle;
      }
    }

    public static Style ExpanderStyle
    {
      get
      {
        if (s_expanderStyle == null)
        {
          s_expanderStyle = ExtractObjectFromResource<Style>( "Expander", "office2007BlackExpander" );
        }

        return s_expanderStyle;
      }
    }

    public static Style GridSplitterStyle
    {
      get
      {
        if (s_gridSplitterStyle == null)
        {
          s_gridSplitterStyle = ExtractObjectFromResource<Style>( "GridSplitter", "office2007BlackGridSplitter" );
        }

        return s_gridSplitterStyle;
      }
    }

    public static Style GridViewColumnHeaderStyle
    {
      get
      {
        if (s_gridViewColumnHeaderStyle == null)
        {
          // The GridView column header style is kept in the ListView dictionary, not in a file of
          // its own.
          s_gridViewColumnHeaderStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlackGridViewColumnHeader" );
        }

        return s_gridViewColumnHeaderStyle;
      }
    }

    public static Style GroupBoxStyle
    {
      get
      {
        if (s_groupBoxStyle == null)
        {
          s_groupBoxStyle = ExtractObjectFromResource<Style>( "GroupBox", "office2007BlackGroupBox" );
        }

        return s_groupBoxStyle;
      }
    }

    public static Style LabelStyle
    {
      get
      {
        if (s_labelStyle == null)
        {
          s_labelStyle = ExtractObjectFromResource<Style>( "Label", "office2007BlackLabel" );
        }

        return s_labelStyle;
      }
    }

    public static Style ListBoxItemStyle
    {
      get
      {
        if (s_listBoxItemStyle == null)
        {
          s_listBoxItemStyle = ExtractObjectFromResource<Style>( "ListBox", "office2007BlackListBoxItem" );
        }

        return s_listBoxItemStyle;
      }
    }

    public static Style ListBoxStyle
    {
      get
      {
        if (s_listBoxStyle == null)
        {
          s_listBoxStyle = ExtractObjectFromResource<Style>( "ListBox", "office2007BlackListBox" );
        }

        return s_listBoxStyle;
      }
    }

    public static Style ListViewItemStyle
    {
      get
      {
        if (s_listViewItemStyle == null)
        {
          s_listViewItemStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlackListViewItem" );
        }

        return s_listViewItemStyle;
      }
    }

    public static Style ListViewStyle
    {
      get
      {
        if (s_listViewStyle == null)
        {
          s_listViewStyle = ExtractObjectFromResource<Style>( "ListView", "office2007BlackListView" );
        }

        return s_listViewStyle;
      }
    }

    public static Style MenuItemStyle
    {
      get
      {
        if (s_menuItemStyle == null)
        {
          s_menuItemStyle = ExtractObjectFromResource<Style>( "Menu", "office2007BlackMenuItem" );
        }

        return s_menuItemStyle;
      }
    }

    public static Style MenuStyle
    {
      get
      {
        if (s_menuStyle == null)
        {
          s_menuStyle = ExtractObjectFromResource<Style>( "Menu", "office2007BlackMenu" );
        }

        return s_menuStyle;
      }
    }

    public static Style PageStyle
    {
      get
      {
        if (s_pageStyle == null)
        {
          s_pageStyle = ExtractObjectFromResource<Style>( "Page", "office2007BlackPage" );
        }

        return s_pageStyle;
      }
    }

    public static Style PasswordBoxStyle
    {
      get
      {
        if (s_passwordBoxStyle == null)
        {
          s_passwordBoxStyle = ExtractObjectFromResource<Style>( "PasswordBox", "office2007BlackPasswordBox" );
        }

        return s_passwordBoxStyle;
      }
    }

    public static Style ProgressBarStyle
    {
      get
      {
        if (s_progressBarStyle == null)
        {
          s_progressBarStyle = ExtractObjectFromResource<Style>( "ProgressBar", "office2007BlackProgressBar" );
        }

        return s_progressBarStyle;
      }
    }

    public static Style RadioButtonStyle
    {
      get
      {
        if (s_radioButtonStyle == null)
        {
          s_radioButtonStyle = ExtractObjectFromResource<Style>( "RadioButton", "office2007BlackRadioButton" );
        }

        return s_radioButtonStyle;
      }
    }

    public static Style RepeatButtonStyle
    {
      get
      {
        if (s_repeatButtonStyle == null)
        {
          s_repeatButtonStyle = ExtractObjectFromResource<Style>( "RepeatButton", "office2007BlackRepeatButton" );
        }

        return s_repeatButtonStyle;
      }
    }

    public static Style ResizeGripStyle
    {
      get
      {
        if (s_resizeGripStyle == null)
        {
          s_resizeGripStyle = ExtractObjectFromResource<Style>( "ResizeGrip", "office2007BlackResizeGrip" );
        }

        return s_resizeGripStyle;
      }
    }

    public static Style RichTextBoxStyle
    {
      get
      {
        if (s_richTextBoxStyle == null)
        {
          s_richTextBoxStyle = ExtractObjectFromResource<Style>( "RichTextBox", "office2007BlackRichTextBox" );
        }

        return s_richTextBoxStyle;
      }
    }

    public static Style ScrollBarStyle
    {
      get
      {
        if (s_scrollBarStyle == null)
        {
          s_scrollBarStyle = ExtractObjectFromResource<Style>( "ScrollBar", "office2007BlackScrollBar" );
        }

        return s_scrollBarStyle;
      }
    }

    public static Style ScrollViewerStyle
    {
      get
      {
        if (s_scrollViewerStyle == null)
        {
          s_scrollViewerStyle = ExtractObjectFromResource<Style>( "ScrollViewer", "office2007BlackScrollViewer" );
        }

        return s_scrollViewerStyle;
      }
    }

    public static Style SliderStyle
    {
      get
      {
        if (s_sliderStyle == null)
        {
          s_sliderStyle = ExtractObjectFromResource<Style>( "Slider", "office2007BlackSlider" );
        }

        return s_sliderStyle;
      }
    }

    public static Style StatusBarStyle
    {
      get
      {
        if (s_statusBarStyle == null)
        {
          s_statusBarStyle = ExtractObjectFromResource<Style>( "StatusBar", "office2007BlackStatusBar" );
        }

        return s_statusBarStyle;
      }
    }

    public static Style TabControlStyle
    {
      get
      {
        if (s_tabControlStyle == null)
        {
          s_tabControlStyle = ExtractObjectFromResource<Style>( "TabControl", "office2007BlackTabControl" );
        }

        return s_tabControlStyle;
      }
    }

    public static Style TabItemStyle
    {
      get
      {
        if (s_tabItemStyle == null)
        {
          // Like the menu item style read from the Menu file, the tab item style sits in its
          // container's file, here TabControl.
          s_tabItemStyle = ExtractObjectFromResource<Style>( "TabControl", "office2007BlackTabItem" );
        }

        return s_tabItemStyle;
      }
    }

    public static Style TextBoxStyle
    {
      get
      {
        if (s_textBoxStyle == null)
        {
          s_textBoxStyle = ExtractObjectFromResource<Style>( "TextBox", "office2007BlackTextBox" );
        }

        return s_textBoxStyle;
      }
    }

    public static Style ToggleButtonStyle
    {
      get
      {
        if (s_toggleButtonStyle == null)
        {
          s_toggleButtonStyle = ExtractObjectFromResource<Style>( "ToggleButton", "office2007BlackToggleButton" );
        }

        return s_toggleButtonStyle;
      }
    }

    public static Style ToolBarStyle
    {
      get
      {
        if (s_toolBarStyle == null)
        {
          s_toolBarStyle = ExtractObjectFromResource<Style>( "ToolBar", "office2007BlackToolBar" );
        }

        return s_toolBarStyle;
      }
    }

    public static Style ToolTipStyle
    {
      get
      {
        if (s_toolTipStyle == null)
        {
          s_toolTipStyle = ExtractObjectFromResource<Style>( "ToolTip", "office2007BlackToolTip" );
        }

        return s_toolTipStyle;
      }
    }

    public static Style TreeViewItemStyle
    {
      get
      {
        if (s_treeViewItemStyle == null)
        {
          s_treeViewItemStyle = ExtractObjectFromResource<Style>( "TreeView", "office2007BlackTreeViewItem" );
        }

        return s_treeViewItemStyle;
      }
    }

    public static Style TreeViewStyle
    {
      get
      {
        if (s_treeViewStyle == null)
        {
          s_treeViewStyle = ExtractObjectFromResource<Style>( "TreeView", "office2007BlackTreeView" );
        }

        return s_treeViewStyle;
      }
    }

    public static Style WindowStyle
    {
      get
      {
        if (s_windowStyle == null)
        {
          // As with every resource-backed property, a missing key leaves this null, while a file
          // whose root is not a ResourceDictionary makes the helper throw ArgumentException.
          s_windowStyle = ExtractObjectFromResource<Style>( "Window", "office2007BlackWindow" );
        }

        return s_windowStyle;
      }
    }

    /// <summary>
    /// Loads a compiled XAML ResourceDictionary from the theme assembly and returns the entry
    /// stored under objectKeyName, cast to T. The dictionary is loaded anew on each call and
    /// nothing is cached here; caching is left to the properties' fields.
    /// </summary>
    private static T ExtractObjectFromResource<T>(string xamlResourceDictionaryFileName, string objectKeyName)
    {
      // ChangeExtension adds or replaces the extension, then the whole path is lowercased:
      // "Resources/Brushes" becomes "resources/brushes.xaml", and "Button" becomes "button.xaml".
      string xamlResourceDictionaryFileNameWithExtension = Path.ChangeExtension(xamlResourceDictionaryFileName, @"xaml").ToLower();
      // The relative URI names the theme assembly and, after ;component/, a path inside it; for
      // Button it is /Xceed.Wpf.Themes.Office2007.v2.0;component/black/button.xaml.
      // UriKind.Relative is required because Application.LoadComponent rejects absolute URIs.
      var uri = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component/black/" + xamlResourceDictionaryFileNameWithExtension, UriKind.Relative );
      // The as cast yields null when the loaded root is some other element, such as a single Style
      // or a control, rather than a dictionary.
      ResourceDictionary rd = (Application.LoadComponent( uri ) as ResourceDictionary);
      if (rd == null)
      {
        // The second argument sets the exception's ParamName to xamlResourceDictionaryFileName,
        // matching this method's parameter.
        throw new ArgumentException( xamlResourceDictionaryFileName + " does not represent an existing or valid ResourceDictionary xaml file.", "xamlResourceDictionaryFileName" );
      }

      // The ResourceDictionary indexer returns null for an absent key, and casting null to a
      // reference type such as Brush or Style succeeds, so a missing key yields null rather than
      // an exception. An entry of another type throws InvalidCastException here.
      T returnedValue = (T)rd[objectKeyName];

      return returnedValue;
    }

    /// <summary>
    /// Cache fields, one per property: null means not yet loaded or the last load found no entry.
    /// Once set, a field is never cleared or replaced, so every caller shares one instance per
    /// property.
    /// </summary>
    private static Brush s_applicationBackgroundBrush;
    private static Brush s_applicationForegroundBrush;
    private static Brush s_applicationLightBackgroundBrush;
    private static Brush s_highlightBackgroundBrush;
    private static Brush s_highlightForegroundBrush;
    private static Brush s_borderBrush;
    private static Brush s_controlBackgroundBrush;
    private static Brush s_controlForegroundBrush;
    /// <summary>
    /// The only field filled without a resource lookup; see FontFamily.
    /// </summary>
    private static FontFamily s_fontFamily;
    private static Style s_buttonStyle;
    private static Style s_checkBoxStyle;
    private static Style s_comboBoxItemStyle;
    private static Style s_comboBoxStyle;
    private static Style s_contextMenuStyle;
    private static Style s_dataGridStyle;
    private static Style s_dataGridColumnHeaderStyle;
    private static Style s_dataGridCellStyle;
    private static Style s_dataGridRowStyle;
    private static Style s_dataGridRowHeaderStyle;
    private static Style s_expanderStyle;
    private static Style s_gridSplitterStyle;
    private static Style s_gridViewColumnHeaderStyle;
    private static Style s_groupBoxStyle;
    private static Style s_labelStyle;
    private static Style s_listBoxItemStyle;
    private static Style s_listBoxStyle;
    private static Style s_listViewItemStyle;
    private static Style s_listViewStyle;
    private static Style s_menuItemStyle;
    private static Style s_menuStyle;
    private static Style s_pageStyle;
    private static Style s_passwordBoxStyle;
    private static Style s_progressBarStyle;
    private static Style s_radioButtonStyle;
    private static Style s_repeatButtonStyle;
    private static Style s_resizeGripStyle;
    private static Style s_richTextBoxStyle;
    private static Style s_scrollBarStyle;
    private static Style s_scrollViewerStyle;
    private static Style s_sliderStyle;
    private static Style s_statusBarStyle;
    private static Style s_tabControlStyle;
    private static Style s_tabItemStyle;
    private static Style s_textBoxStyle;
    private static Style s_toggleButtonStyle;
    private static Style s_toolBarStyle;
    private static Style s_toolTipStyle;
    private static Style s_treeViewItemStyle;
    private static Style s_treeViewStyle;
    private static Style s_windowStyle;
  }
}
