#pragma warning disable 1591

namespace Xceed.Tools.ResourceCenter.Pages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class Samples : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector {
        
        
        #line 5 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.Frame bigIconFrame;
        
        #line default
        #line hidden
        
        
        #line 6 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.TextBlock txtDescription;
        
        #line default
        #line hidden
        
        
        #line 11 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.StackPanel stackButtons;
        
        #line default
        #line hidden
        
        
        #line 12 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.Button sampleDocumentation;
        
        #line default
        #line hidden
        
        
        #line 20 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.Primitives.ToggleButton openSample;
        
        #line default
        #line hidden
        
        
        #line 27 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.Primitives.Popup samplePopup;
        
        #line default
        #line hidden
        
        
        #line 29 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.ListBox sampleList;
        
        #line default
        #line hidden
        
        
        #line 33 ".\..\Pages\Samples.xaml"
        internal System.Windows.Controls.TextBlock txtResourceNotFound;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Xceed.Wpf.Themes.ResourceCenter;component/pages/samples.xaml", System.UriKind.Relative);
            
            #line 1 ".\..\Pages\Samples.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.bigIconFrame = ((System.Windows.Controls.Frame)(target));
            return;
            case 2:
            this.txtDescription = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.stackButtons = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 4:
            this.sampleDocumentation = ((System.Windows.Controls.Button)(target));
            
            #line 12 ".\..\Pages\Samples.xaml"
            this.sampleDocumentation.Click += new System.Windows.RoutedEventHandler(this.sampleDocumentation_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            this.openSample = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            
            #line 21 ".\..\Pages\Samples.xaml"
            this.openSample.MouseEnter += new System.Windows.Input.MouseEventHandler(this.openSample_MouseEnter);
            
            #line default
            #line hidden
            
            #line 22 ".\..\Pages\Samples.xaml"
            this.openSample.MouseLeave += new System.Windows.Input.MouseEventHandler(this.openSample_MouseLeave);
            
            #line default
            #line hidden
            return;
            case 6:
            this.samplePopup = ((System.Windows.Controls.Primitives.Popup)(target));
            return;
            case 7:
            this.sampleList = ((System.Windows.Controls.ListBox)(target));
            
            #line 29 ".\..\Pages\Samples.xaml"
            this.sampleList.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.sampleList_SelectionChanged);
            
            #line default
            #line hidden
            
            #line 29 ".\..\Pages\Samples.xaml"
            this.sampleList.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new System.Windows.RoutedEventHandler(this.openSampleClick));
            
            #line default
            #line hidden
            return;
            case 8:
            this.txtResourceNotFound = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
