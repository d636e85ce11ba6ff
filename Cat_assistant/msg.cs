/*
 * Modal message box used by the login window. The constructor shows the given text and centers the
 * box on its owner window. The caller sets Owner and calls ShowDialog, and the single button
 * closes the box. Dragging its border moves it.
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
    /// msg
    /// </summary>
    public class msg : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.TextBlock message;
        
        internal System.Windows.Controls.Button ZCbuttonSave;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent runs before the text is set, because the message field is only
        /// assigned while the markup loads.
        /// </summary>
        public msg(string msg) {
            this.InitializeComponent();
            message.Text = msg;
            // CenterOwner takes effect only when the caller sets Owner before showing, as
            // Login.msg does.
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }

        /// <summary>
        /// The only button just closes the window, which returns control to the caller's
        /// ShowDialog.
        /// </summary>
        private void buttonSave_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.Close();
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
            System.Uri resourceLocater = new System.Uri("/Cat_assistant;component/msg.xaml", System.UriKind.Relative);

#line 1 "..\..\..\msg.xaml"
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
        /// Called by the markup loader for each connected element. It stores the message block and
        /// button, and wires the border drag and button click.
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

#line 15 "..\..\..\msg.xaml"
                ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonDown);

#line default
#line hidden
                return;
            case 2:
                this.message = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.ZCbuttonSave = ((System.Windows.Controls.Button)(target));
                
                #line 27 "..\..\..\msg.xaml"
                this.ZCbuttonSave.Click += new System.Windows.RoutedEventHandler(this.buttonSave_Click);
                
                #line default
                #line hidden
                return;
            }
            // Reached only for an id outside 1 to 3, since every case returns.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
