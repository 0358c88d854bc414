/*
 * Supplies the silver Office 2007 theme in two ways. Office2007SilverResourceDictionary works like
 * its blue counterpart: it points Source at the silver implicit- or explicit-styles XAML according
 * to StyleUsageMode and keeps LicenseKey on Licenser. Office2007SilverResources exposes single
 * brushes, a font family and control styles as static properties, each cached in its own static
 * field on first read. A property whose field is null calls ExtractObjectFromResource with a XAML
 * file name and a key. That method loads the named silver resource dictionary through
 * Application.LoadComponent and returns the keyed entry cast to the requested type. Nothing clears
 * the cache fields once they hold a value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;

namespace Xceed.Wpf.Themes.Office2007
{
  public class Office2007SilverResourceDictionary : ThemeResourceDictionary
  {
    /// <summary>
    /// Calls AssignSource during construction, so Source reflects whatever StyleUsageMode holds at
    /// that moment. A later mode change takes effect only through UpdateResources.
    /// </summary>
    public Office2007SilverResourceDictionary()
    {
      this.AssignSource();
    }

    /// <summary>
    /// Reads and writes the key on Licenser rather than on this instance.
    /// </summary>
    public override string LicenseKey
    {
      get
      {
        return Licenser.LicenseKey;
      }
      set
      {
        Licenser.LicenseKey = value;
        // Verification follows the assignment, so it checks the key just set.
        Licenser.VerifyLicense();
      }
    }

    /// <summary>
    /// Re-runs the same selection as the constructor, reassigning Source from the current
    /// StyleUsageMode.
    /// </summary>
    protected override void UpdateResources()
    {
      AssignSource();
    }

    private void AssignSource()
    {
			// Any mode other than Implicit falls to the explicit-styles file.
			if( this.StyleUsageMode == StyleUsageMode.Implicit )
      {
        this.Source = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component\Silver/ImplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
			else
			{
        this.Source = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component\Silver/ExplicitStyles.xaml", UriKind.RelativeOrAbsolute );
      }
    }
  }

  /// <summary>
  /// Holds no instance state. Every member is static, and each public property is backed by a
  /// lazily filled field.
  /// </summary>
  public static class Office2007SilverResources
  {
    /// <summary>
    /// Cache fields for the brush and font properties; null means not yet loaded. A lookup that
    /// returns null leaves its field null, so the next read tries the load again.
    /// </summary>
    private static Brush s_applicationBackgroundBrush = null;
    private static Brush s_applicationForegroundBrush = null;
    private static Brush s_highlightBackgroundBrush = null;
    private static Brush s_highlightForegroundBrush = null;
    private static Brush s_borderBrush = null;
    private static Brush s_controlBackgroundBrush = null;
    private static Brush s_controlForegroundBrush = null;
    private static FontFamily s_fontFamily = null;

    /// <summary>
    /// Cache fields for the style properties, each filled by its matching getter on first read.
    /// They follow the same null-means-unloaded rule as the brush fields.
    /// </summary>
    private static Style s_buttonStyle = null;
    private static Style s_checkBoxStyle = null;
    private static Style s_comboBoxItemStyle = null;
    private static Style s_comboBoxStyle = null;
    private static Style s_contextMenuStyle = null;
    private static Style s_dataGridStyle = null;
    private static Style s_dataGridColumnHeaderStyle = null;
    private static Style s_dataGridCellStyle = null;
    private static Style s_dataGridRowStyle = null;
    private static Style s_dataGridRowHeaderStyle = null;
    private static Style s_expanderStyle = null;
    private static Style s_gridSplitterStyle = null;
    private static Style s_gridViewColumnHeaderStyle = null;
    private static Style s_groupBoxStyle = null;
    private static Style s_labelStyle = null;
    private static Style s_listBoxItemStyle = null;
    private static Style s_listBoxStyle = null;
    private static Style s_listViewItemStyle = null;
    private static Style s_listViewStyle = null;
    private static Style s_menuItemStyle = null;
    private static Style s_menuStyle = null;
    private static Style s_pageStyle = null;
    private static Style s_passwordBoxStyle = null;
    private static Style s_progressBarStyle = null;
    private static Style s_radioButtonStyle = null;
    private static Style s_repeatButtonStyle = null;
    private static Style s_resizeGripStyle = null;
    private static Style s_richTextBoxStyle = null;
    private static Style s_scrollBarStyle = null;
    private static Style s_scrollViewerStyle = null;
    private static Style s_sliderStyle = null;
    private static Style s_statusBarStyle = null;
    private static Style s_tabControlStyle = null;
    private static Style s_tabItemStyle = null;
    private static Style s_textBoxStyle = null;
    private static Style s_toggleButtonStyle = null;
    private static Style s_toolBarStyle = null;
    private static Style s_toolTipStyle = null;
    private static Style s_treeViewItemStyle = null;
    private static Style s_treeViewStyle = null;
    private static Style s_windowStyle = null;

		/// <summary>
		/// On the first read, loads applicationBackgroundBrush from the silver Resources/Brushes
		/// dictionary; later reads return the cached brush.
		/// </summary>
		public static Brush ApplicationBackgroundBrush
    {
      get
      {
		    if( s_applicationBackgroundBrush == null )
        {
		      // Resources/Brushes includes a folder, and the lowercasing in
		      // ExtractObjectFromResource applies to that folder as well as to the file name.
		      s_applicationBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "applicationBackgroundBrush" );
				}
        return s_applicationBackgroundBrush;
			}
		}

		/// <summary>
		/// ApplicationForegroundBrush, HighlightForegroundBrush and ControlForegroundBrush all read
		/// the DefaultForeground key. Each still fills its own field through a separate load of the
		/// brushes file.
		/// </summary>
		public static Brush ApplicationForegroundBrush
    {
      get
      {
		    if( s_applicationForegroundBrush == null )
        {
		      s_applicationForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
				}
        return s_applicationForegroundBrush;
			}
		}

		/// <summary>
		/// The highlight background is the button's mouse-over outer-border background brush.
		/// </summary>
		public static Brush HighlightBackgroundBrush
    {
			get
      {
		    if( s_highlightBackgroundBrush == null )
        {
		      s_highlightBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderIsMouseOverBackgroundBrush" );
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
		      s_highlightForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
				}
        return s_highlightForegroundBrush;
			}
		}

		/// <summary>
		/// BorderBrush and, further down, ControlBackgroundBrush both come from the button's
		/// default outer-border brushes.
		/// </summary>
		public static Brush BorderBrush
    {
			get
      {
		    if( s_borderBrush == null )
        {
		      s_borderBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderDefaultBorderBrush" );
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
		      s_controlBackgroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "buttonOutsideBorderDefaultBackgroundBrush" );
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
		      s_controlForegroundBrush = ExtractObjectFromResource<Brush>( @"Resources/Brushes", "DefaultForeground" );
				}
        return s_controlForegroundBrush;
			}
		}

		/// <summary>
		/// Built from the family name Calibri rather than read from any XAML file, so it needs no
		/// resource load.
		/// </summary>
		public static FontFamily FontFamily
    {
			get
      {
		    if( s_fontFamily == null )
        {
		      s_fontFamily = new FontFamily( "Calibri" );
				}
        return s_fontFamily;
			}
		}

		/// <summary>
		/// Passes the control's dictionary name, here Button, which ExtractObjectFromResource turns
		/// into silver/button.xaml before looking up the key office2007SilverButton.
		/// </summary>
		public static Style ButtonStyle
    {
			get
      {
		    if( s_buttonStyle == null )
        {
		      s_buttonStyle = ExtractObjectFromResource<Style>( @"Button", "office2007SilverButton" );
				}
			  return s_buttonStyle;
			}
		}

		public static Style CheckBoxStyle
    {
			get
      {
		    if( s_checkBoxStyle == null )
        {
		      s_checkBoxStyle = ExtractObjectFromResource<Style>( @"CheckBox", "office2007SilverCheckBox" );
				}
			  return s_checkBoxStyle;
			}
		}

		/// <summary>
		/// ComboBoxItemStyle and ComboBoxStyle live in the same ComboBox dictionary, yet each first
		/// read loads that file again through its own call.
		/// </summary>
		public static Style ComboBoxItemStyle
    {
			get
      {
		    if( s_comboBoxItemStyle == null )
        {
		      s_comboBoxItemStyle = ExtractObjectFromResource<Style>( @"ComboBox", "office2007SilverComboBoxItem" );
				}
			  return s_comboBoxItemStyle;
			}
		}

		public static Style ComboBoxStyle
    {
			get
      {
		    if( s_comboBoxStyle == null )
        {
		      s_comboBoxStyle = ExtractObjectFromResource<Style>( @"ComboBox", "office2007SilverComboBox" );
				}
			  return s_comboBoxStyle;
			}
		}

		public static Style ContextMenuStyle
    {
			get
      {
		    if( s_contextMenuStyle == null )
        {
		      s_contextMenuStyle = ExtractObjectFromResource<Style>( @"ContextMenu", "office2007SilverContextMenu" );
				}
			  return s_contextMenuStyle;
			}
		}

		/// <summary>
		/// The five DataGrid styles that follow all come from the DataGrid dictionary under
		/// different keys, so first reads of all five load that file five times.
		/// </summary>
		public static Style DataGridStyle
    {
			get
      {
		    if( s_dataGridStyle == null )
        {
		      s_dataGridStyle = ExtractObjectFromResource<Style>( @"DataGrid", "office2007SilverDataGrid" );
				}
			  return s_dataGridStyle;
			}
		}

		public static Style DataGridCellStyle
    {
			get
      {
		    if( s_dataGridCellStyle == null )
        {
		      s_dataGridCellStyle = ExtractObjectFromResource<Style>( @"DataGrid", "office2007SilverDataGridCell" );
				}
			  return s_dataGridCellStyle;
			}
		}

		public static Style DataGridColumnHeaderStyle
    {
			get
      {
		    if( s_dataGridColumnHeaderStyle == null )
        {
		      s_dataGridColumnHeaderStyle = ExtractObjectFromResource<Style>( @"DataGrid", "office2007SilverDataGridColumnHeader" );
				}
			  return s_dataGridColumnHeaderStyle;
			}
		}

		public static Style DataGridRowStyle
    {
			get
      {
		    if( s_dataGridRowStyle == null )
        {
		      s_dataGridRowStyle = ExtractObjectFromResource<Style>( @"DataGrid", "office2007SilverDataGridRow" );
				}
			  return s_dataGridRowStyle;
			}
		}

		public static Style DataGridRowHeaderStyle
    {
			get
      {
		    if( s_dataGridRowHeaderStyle == null )
        {
		      s_dataGridRowHeaderStyle = ExtractObjectFromResource<Style>( @"DataGrid", "office2007SilverDataGridRowHeader" );
				}
			  return s_dataGridRowHeaderStyle;
			}
		}

		public static Style ExpanderStyle
    {
			get
      {
		    if( s_expanderStyle == null )
        {
		      s_expanderStyle = ExtractObjectFromResource<Style>( @"Expander", "office2007SilverExpander" );
				}
			  return s_expanderStyle;
			}
		}

		public static Style GridSplitterStyle
    {
			get
      {
		    if( s_gridSplitterStyle == null )
        {
		      s_gridSplitterStyle = ExtractObjectFromResource<Style>( @"GridSplitter", "office2007SilverGridSplitter" );
				}
			  return s_gridSplitterStyle;
			}
		}

		/// <summary>
		/// The GridView column header style is read from the ListView dictionary, not from a file
		/// of its own.
		/// </summary>
		public static Style GridViewColumnHeaderStyle
    {
			get
      {
        if( s_gridViewColumnHeaderStyle == null )
        {
		      s_gridViewColumnHeaderStyle = ExtractObjectFromResource<Style>( @"ListView", "office2007SilverGridViewColumnHeader" );
				}
			  return s_gridViewColumnHeaderStyle;
			}
		}

		public static Style GroupBoxStyle
    {
			get
      {
		    if( s_groupBoxStyle == null )
        {
		      s_groupBoxStyle = ExtractObjectFromResource<Style>( @"GroupBox", "office2007SilverGroupBox" );
				}
			  return s_groupBoxStyle;
			}
		}

		public static Style LabelStyle
    {
			get
      {
		    if( s_labelStyle == null )
        {
		      s_labelStyle = ExtractObjectFromResource<Style>( @"Label", "office2007SilverLabel" );
				}
			  return s_labelStyle;
			}
		}

		public static Style ListBoxItemStyle
    {
			get
      {
		    if( s_listBoxItemStyle == null )
        {
		      s_listBoxItemStyle = ExtractObjectFromResource<Style>( @"ListBox", "office2007SilverListBoxItem" );
				}
			  return s_listBoxItemStyle;
			}
		}

		public static Style ListBoxStyle
    {
			get
      {
		    if( s_listBoxStyle == null )
        {
		      s_listBoxStyle = ExtractObjectFromResource<Style>( @"ListBox", "office2007SilverListBox" );
				}
			  return s_listBoxStyle;
			}
		}

		public static Style ListViewItemStyle
    {
			get
      {
		    if( s_listViewItemStyle == null )
        {
		      s_listViewItemStyle = ExtractObjectFromResource<Style>( @"ListView", "office2007SilverListViewItem" );
				}
			  return s_listViewItemStyle;
			}
		}

		public static Style ListViewStyle
    {
			get
      {
		    if( s_listViewStyle == null )
        {
		      s_listViewStyle = ExtractObjectFromResource<Style>( @"ListView", "office2007SilverListView" );
				}
			  return s_listViewStyle;
			}
		}

		/// <summary>
		/// The Menu dictionary holds both the menu item style and the menu style.
		/// </summary>
		public static Style MenuItemStyle
    {
			get
      {
		    if( s_menuItemStyle == null )
        {
		      s_menuItemStyle = ExtractObjectFromResource<Style>( @"Menu", "office2007SilverMenuItem" );
				}
			  return s_menuItemStyle;
			}
		}

		public static Style MenuStyle
    {
			get
      {
		    if( s_menuStyle == null )
        {
		      s_menuStyle = ExtractObjectFromResource<Style>( @"Menu", "office2007SilverMenu" );
				}
			  return s_menuStyle;
			}
		}

		public static Style PageStyle
    {
			get
      {
		    if( s_pageStyle == null )
        {
		      s_pageStyle = ExtractObjectFromResource<Style>( @"Page", "office2007SilverPage" );
				}
			  return s_pageStyle;
			}
		}

		public static Style PasswordBoxStyle
    {
			get
      {
		    if( s_passwordBoxStyle == null )
        {
		      s_passwordBoxStyle = ExtractObjectFromResource<Style>( @"PasswordBox", "office2007SilverPasswordBox" );
				}
			  return s_passwordBoxStyle;
			}
		}

		public static Style ProgressBarStyle
    {
			get
      {
		    if( s_progressBarStyle == null )
        {
		      s_progressBarStyle = ExtractObjectFromResource<Style>( @"ProgressBar", "office2007SilverProgressBar" );
				}
			  return s_progressBarStyle;
			}
		}

		public static Style RadioButtonStyle
    {
			get
      {
		    if( s_radioButtonStyle == null )
        {
		      s_radioButtonStyle = ExtractObjectFromResource<Style>( @"RadioButton", "office2007SilverRadioButton" );
				}
			  return s_radioButtonStyle;
			}
		}

		public static Style RepeatButtonStyle
    {
			get
      {
		    if( s_repeatButtonStyle == null )
        {
		      s_repeatButtonStyle = ExtractObjectFromResource<Style>( @"RepeatButton", "office2007SilverRepeatButton" );
				}
			  return s_repeatButtonStyle;
			}
		}

		public static Style ResizeGripStyle
    {
			get
      {
		    if( s_resizeGripStyle == null )
        {
		      s_resizeGripStyle = ExtractObjectFromResource<Style>( @"ResizeGrip", "office2007SilverResizeGrip" );
				}
			  return s_resizeGripStyle;
			}
		}

		public static Style RichTextBoxStyle
    {
			get
      {
		    if( s_richTextBoxStyle == null )
        {
		      s_richTextBoxStyle = ExtractObjectFromResource<Style>( @"RichTextBox", "office2007SilverRichTextBox" );
				}
			  return s_richTextBoxStyle;
			}
		}

		public static Style ScrollBarStyle
    {
			get
      {
		    if( s_scrollBarStyle == null )
        {
		      s_scrollBarStyle = ExtractObjectFromResource<Style>( @"ScrollBar", "office2007SilverScrollBar" );
				}
			  return s_scrollBarStyle;
			}
		}

		public static Style ScrollViewerStyle
    {
			get
      {
		    if( s_scrollViewerStyle == null )
        {
		      s_scrollViewerStyle = ExtractObjectFromResource<Style>( @"ScrollViewer", "office2007SilverScrollViewer" );
				}
			  return s_scrollViewerStyle;
			}
		}

		public static Style SliderStyle
    {
			get
      {
		    if( s_sliderStyle == null )
        {
		      s_sliderStyle = ExtractObjectFromResource<Style>( @"Slider", "office2007SilverSlider" );
				}
			  return s_sliderStyle;
			}
		}

		public static Style StatusBarStyle
    {
			get
      {
		    if( s_statusBarStyle == null )
        {
		      s_statusBarStyle = ExtractObjectFromResource<Style>( @"StatusBar", "office2007SilverStatusBar" );
				}
			  return s_statusBarStyle;
			}
		}

		/// <summary>
		/// TabItemStyle below also reads from the TabControl dictionary.
		/// </summary>
		public static Style TabControlStyle
    {
			get
      {
		    if( s_tabControlStyle == null )
        {
		      s_tabControlStyle = ExtractObjectFromResource<Style>( @"TabControl", "office2007SilverTabControl" );
				}
			  return s_tabControlStyle;
			}
		}

		public static Style TabItemStyle
    {
			get
      {
		    if( s_tabItemStyle == null )
        {
		      s_tabItemStyle = ExtractObjectFromResource<Style>( @"TabControl", "office2007SilverTabItem" );
				}
			  return s_tabItemStyle;
			}
		}

		public static Style TextBoxStyle
    {
			get
      {
		    if( s_textBoxStyle == null )
        {
		      s_textBoxStyle = ExtractObjectFromResource<Style>( @"TextBox", "office2007SilverTextBox" );
				}
			  return s_textBoxStyle;
			}
		}

		public static Style ToggleButtonStyle
    {
			get
      {
		    if( s_toggleButtonStyle == null )
        {
		      s_toggleButtonStyle = ExtractObjectFromResource<Style>( @"ToggleButton", "office2007SilverToggleButton" );
				}
			  return s_toggleButtonStyle;
			}
		}

		public static Style ToolBarStyle
    {
			get
      {
		    if( s_toolBarStyle == null )
        {
		      s_toolBarStyle = ExtractObjectFromResource<Style>( @"ToolBar", "office2007SilverToolBar" );
				}
			  return s_toolBarStyle;
			}
		}

		public static Style ToolTipStyle
    {
			get
      {
		    if( s_toolTipStyle == null )
        {
		      s_toolTipStyle = ExtractObjectFromResource<Style>( @"ToolTip", "office2007SilverToolTip" );
				}
			  return s_toolTipStyle;
			}
		}

		/// <summary>
		/// TreeViewItemStyle and TreeViewStyle share the TreeView dictionary.
		/// </summary>
		public static Style TreeViewItemStyle
    {
			get
      {
		    if( s_treeViewItemStyle == null )
        {
		      s_treeViewItemStyle = ExtractObjectFromResource<Style>( @"TreeView", "office2007SilverTreeViewItem" );
				}
			  return s_treeViewItemStyle;
			}
		}

		public static Style TreeViewStyle
    {
			get
      {
		    if( s_treeViewStyle == null )
        {
		      s_treeViewStyle = ExtractObjectFromResource<Style>( @"TreeView", "office2007SilverTreeView" );
				}
			  return s_treeViewStyle;
			}
		}

		/// <summary>
		/// Follows the same pattern as the other accessors. If the key is absent from window.xaml,
		/// this returns null and repeats the load on every read.
		/// </summary>
		public static Style WindowStyle
    {
			get
      {
		    if( s_windowStyle == null )
        {
		      s_windowStyle = ExtractObjectFromResource<Style>( @"Window", "office2007SilverWindow" );
				}
			  return s_windowStyle;
			}
		}

    /// <summary>
    /// Loads one silver resource dictionary and returns a single entry from it. Each call loads the
    /// file anew; the callers' static fields are what prevent repeat loads.
    /// </summary>
    private static T ExtractObjectFromResource<T>( string xamlResourceDictionaryFileName, string objectKeyName )
    {
      // ChangeExtension replaces any existing extension, then the whole path is lowercased. For
      // example, Resources/Brushes becomes resources/brushes.xaml and Button becomes button.xaml.
      var xamlFileName = Path.ChangeExtension( xamlResourceDictionaryFileName, "xaml" ).ToLower();
      var xamlFileUri = new Uri( @"/Xceed.Wpf.Themes.Office2007.v2.0;component/silver/" + xamlFileName, UriKind.Relative );

      // The as cast gives null when the loaded root is not a ResourceDictionary. The following
      // check turns that into an ArgumentException naming the parameter.
      var source = Application.LoadComponent( xamlFileUri ) as ResourceDictionary;
      if( source == null )
      {
        throw new ArgumentException( xamlResourceDictionaryFileName + " does not represent an existing or valid ResourceDictionary xaml file.", "xamlResourceDictionaryFileName" );
      }

      // The ResourceDictionary indexer returns null for a missing key, and casting null to a
      // reference type such as Brush or Style gives null. An entry of some other type throws
      // InvalidCastException.
      return (T)source[ objectKeyName ];
    }
	}
}
