#pragma warning disable 1591

namespace Xceed.Tools.ResourceCenter.Pages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class Support : System.Windows.Controls.Page, System.Windows.Markup.IComponentConnector {
        
        
        #line 5 ".\..\Pages\Support.xaml"
        internal System.Windows.Controls.Frame bigIconFrame;
        
        #line default
        #line hidden
        
        
        #line 6 ".\..\Pages\Support.xaml"
        internal System.Windows.Controls.TextBlock txtDescription;
        
        #line default
        #line hidden
        
        
        #line 11 ".\..\Pages\Support.xaml"
        internal System.Windows.Controls.StackPanel stackButtons;
        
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
            System.Uri resourceLocater = new System.Uri("/Xceed.Wpf.Themes.ResourceCenter;component/pages/support.xaml", System.UriKind.Relative);
            
            #line 1 ".\..\Pages\Support.xaml"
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
            
            #line 15 ".\..\Pages\Support.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.ContactSupport_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            
            #line 21 ".\..\Pages\Support.xaml"
            ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.CommunityForums_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
