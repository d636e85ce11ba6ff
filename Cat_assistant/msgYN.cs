/*
 * Yes/no prompt window that stays on top. With dialog true it centers on its owner and reports the
 * choice through DialogResult. With dialog false it only shows the text, and either button simply
 * closes it. Connect wires the border drag and both buttons. The dialog flag set in the
 * constructor must match how the caller shows the window.
 */
#pragma warning disable 1591

namespace Cat_assistant {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    /// <summary>
    /// msgYN
    /// </summary>
    public class msgYN : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.TextBlock message;
        
        internal System.Windows.Controls.Button ZCbuttonYes;
        
        internal System.Windows.Controls.Button ZCbuttonNo;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// Decides whether the buttons set DialogResult. WPF allows setting DialogResult only on a
        /// window opened with ShowDialog, so this must be false when the window is opened with
        /// Show.
        /// </summary>
        public bool dialog = true;
        /// <summary>
        /// Same as the two-argument constructor with dialog true, and it keeps the default field
        /// value.
        /// </summary>
        public msgYN(string msg) {
            this.InitializeComponent();
            message.Text = msg;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            Topmost = true;
        }
        /// <summary>
        /// With dialog false the window keeps its default startup location instead of centering on
        /// an owner. Both branches load the markup before setting the text.
        /// </summary>
        public msgYN(string msg, bool dialog) {
            this.dialog = dialog;
            if (dialog) {
                this.InitializeComponent();
                message.Text = msg;
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                Topmost = true;
            } else {
                this.InitializeComponent();
                message.Text = msg;
                Topmost = true;
            }
        }

        /// <summary>
        /// Sets DialogResult to true only in dialog mode, which also ends ShowDialog. Close then
        /// closes the window in either mode.
        /// </summary>
        private void ZCbuttonYes_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (dialog) {
                DialogResult = true;
            }
            this.Close();
        }

        /// <summary>
        /// Same as the yes button but reports false.
        /// </summary>
        private void ZCbuttonNo_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (dialog) {
                DialogResult = false;
            }
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Cat_assistant;component/msgyn.xaml", System.UriKind.Relative);

#line 1 "..\..\..\msgYN.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }

        /// <summary>
        /// Binds the named instance method of this window to the given delegate type, so a handler
        /// can be looked up by name.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        /// <summary>
        /// Called by the markup loader with each element id. It assigns the message block and both
        /// buttons and attaches their click handlers.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:

#line 25 "..\..\..\msgYN.xaml"
                ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonDown);

#line default
#line hidden
                return;
            case 2:
                this.message = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.ZCbuttonYes = ((System.Windows.Controls.Button)(target));
                
                #line 37 "..\..\..\msgYN.xaml"
                this.ZCbuttonYes.Click += new System.Windows.RoutedEventHandler(this.ZCbuttonYes_Click);
                
                #line default
                #line hidden
                return;
            case 4:
                this.ZCbuttonNo = ((System.Windows.Controls.Button)(target));
                
                #line 38 "..\..\..\msgYN.xaml"
                this.ZCbuttonNo.Click += new System.Windows.RoutedEventHandler(this.ZCbuttonNo_Click);
                
                #line default
                #line hidden
                return;
            }
            // Reached only for an id outside 1 to 4, since every case returns.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
