/*
 * Shows a single News item in its own window, with the title and content placed in two text boxes
 * by the constructor. The window is dragged by its border and closed with a close link. Connect
 * wires the border's mouse-down and the close link's click, and stores the named elements in
 * fields.
 */
#pragma warning disable 1591

namespace Cat_assistant {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    
    /// <summary>
    /// singleNews
    /// </summary>
    public class SingleNews : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.TextBlock textBlockClose;
        
        internal System.Windows.Documents.Hyperlink hyperlinkClose;
        
        internal System.Windows.Controls.TextBox textTitle;
        
        internal System.Windows.Controls.TextBox textContent;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// The markup must be loaded first, since the text boxes are assigned during
        /// InitializeComponent. A null news throws here.
        /// </summary>
        public SingleNews(Model.News news) {
            this.InitializeComponent();
            textContent.Text = news.content;
            textTitle.Text = news.title;
        }

        /// <summary>
        /// Dragging the border moves the window.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }

        private void hyperlinkMin_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Closes the window for good, unlike the login window's close link, which only hides.
        /// </summary>
        private void hyperlinkClose_Click(object sender, System.Windows.RoutedEventArgs e) {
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
            System.Uri resourceLocater = new System.Uri("/Cat_assistant;component/singlenews.xaml", System.UriKind.Relative);

#line 1 "..\..\..\singleNews.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }
        
        /// <summary>
        /// Called by the markup loader for each connected element id. It assigns the fields and
        /// attaches the border-drag and close handlers.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily", Justification="Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:

#line 14 "..\..\..\singleNews.xaml"
                ((System.Windows.Controls.Border)(target)).MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Border_MouseLeftButtonDown);

#line default
#line hidden
                return;
            case 2:
                this.textBlockClose = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 3:
                this.hyperlinkClose = ((System.Windows.Documents.Hyperlink)(target));
                
                #line 19 "..\..\..\singleNews.xaml"
                this.hyperlinkClose.Click += new System.Windows.RoutedEventHandler(this.hyperlinkClose_Click);
                
                #line default
                #line hidden
                return;
            case 4:
                this.textTitle = ((System.Windows.Controls.TextBox)(target));
                return;
            case 5:
                this.textContent = ((System.Windows.Controls.TextBox)(target));
                return;
            }
            // Every case returns, so this line is reached only for an id outside 1 to 5.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
