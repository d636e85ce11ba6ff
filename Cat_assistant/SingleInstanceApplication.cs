/*
 * Runs the WPF application under the VisualBasic single-instance host. The first launch creates
 * SingleInstanceApplication, which loads the Aero theme and shows the login window. A later launch
 * is routed to that first process, where Activate shows a message instead of opening another
 * window.
 */
using System;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;
 

namespace Cat_assistant
{
    public class SingleInstanceApplication : Application
    {

        override protected void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            // Replaces the application resources with the Aero theme dictionary before the first
            // window is created.
            Uri uri = new Uri("PresentationFramework.Aero;V3.0.0.0;31bf3856ad364e35;component/themes/aero.normalcolor.xaml", System.UriKind.Relative);
            ResourceDictionary rd = Application.LoadComponent(uri) as ResourceDictionary;
            this.Resources = rd;
            Login login = new Login();
            login.Show();
        }
        // Called when another application instance signals the 
        // original instance that it has been activated.
        public void Activate()
        {
            MessageBox.Show("只允许一个用户登录");
        }
    }

    /// <summary>
    /// 单实例启动：the first start runs SingleInstanceApplication, a later start activates it.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private SingleInstanceApplication app;

        public SingleInstanceManager()
        {
            // With this set, later launches raise OnStartupNextInstance in the first process
            // instead of running OnStartup.
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            app = new SingleInstanceApplication();
            app.Run();
            // app.Run blocks until the WPF app exits; returning false then stops the base class
            // from going on to its own startup.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            base.OnStartupNextInstance(e);
            app.Activate();
        }
    }
}
