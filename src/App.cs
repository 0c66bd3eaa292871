using System;
using System.Windows;
using Microsoft.Win32;

namespace BelneLia.ASWXL
{
    /// <summary>
    /// The application; Main starts it with the main window.
    /// </summary>
    public class App : System.Windows.Application
    {
        #region Properties and vars

        public static string AppName
        {
            get
            {
                return "BelneLia Excel Add-in Manager";
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("ASWAddinSelectForm.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
