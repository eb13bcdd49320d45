namespace Converters
{
    using System.Reflection;
    using System.Windows;

    public sealed partial class AboutWindow : DialogWindowBase
    {
        public AboutWindow()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            InitializeComponent();
            // Shows the assembly version of the running executable, set once loaded so that the
            // localization on load does not blank it.
            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            Loaded += (s, e) => versionText.Text = version.ToString();
            this.closeButton.Click += OnCloseButtonClick;
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            // Detaches first so a second click during closing does not run Close again.
            this.closeButton.Click -= OnCloseButtonClick;
            Close();
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
    }
}
