/*
 * The main window builds the core model and the plugin scanner from the program folder, connects
 * to the device manager and hosts one device view. Manager lines arrive on the pipe's reader
 * thread and are queued onto the UI thread. From there they are routed by their first word to the
 * view's screen arrangement, onboarding and plugin installation hooks.
 */
using FenleRix.Controls.Onboarding;
using FenleRix.Controls.Plugins;
using FenleRix.IPC.Types;
using FenleRix.Models;
using FenleRix.Util;
using FenleRix.Views;
using System;
using System.IO;
using System.Windows;

namespace FenleRix
{
    public partial class MainWindow : Window, ICoreUI
    {
        private readonly Device6b023View _deviceView;
        private bool _screenArrangementShown;

        public MainWindow(uint extId)
        {
            InitializeComponent();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Both must exist before the view is built, because the view's Loaded handler reaches
            // the scanner through CoreWindow.Actual.
            CoreModel = new CoreModel(Path.Combine(folder, "Data", "Defaults.xml"));
            PluginManifestScanner = new PluginManifestScanner(Path.Combine(folder, "Plugins"));
            // Subscribed before Connect so that lines sent right after connecting are not missed;
            // BeginInvoke moves the handler off the pipe thread because it touches UI elements.
            PostToMgr.LineReceived += (line) => Dispatcher.BeginInvoke(new Action(() => Manager_LineReceived(line)));
            // Blocks for up to one second when no manager is listening, and the window still opens
            // unconnected.
            PostToMgr.Connect();

            _deviceView = new Device6b023View(this, Device6b023View.DEVICE_ID, extId);
            DeviceHost.Content = _deviceView;
            FeatureTourButton.Visibility = _deviceView.IsFeatureTourButtonVisible ? Visibility.Visible : Visibility.Collapsed;
            _deviceView.AddedToView(true);
        }

        public MainWindow Actual => this;
        public CoreModel CoreModel { get; }
        public PluginManifestScanner PluginManifestScanner { get; }
        public bool DuolinkTutorialViewed { get; set; }

        public void MainWindow_ShowOnboarding(OnboardingTutorials tutorial, uint devId, uint extId, string textKey)
        {
            // With no key given, tutorial FeatureTour looks up the resource
            // "Onboarding:FeatureTour".
            OnboardingCtl.Show((string)TryFindResource(textKey ?? "Onboarding:" + tutorial));
            // The flag latches: once the D54_Homepage_2 tutorial has been shown, it stays true.
            DuolinkTutorialViewed |= tutorial == OnboardingTutorials.D54_Homepage_2;
        }

        private void FeatureTourButton_Click(object sender, RoutedEventArgs e) =>
            MainWindow_ShowOnboarding(OnboardingTutorials.FeatureTour, _deviceView.DeviceId, _deviceView.ExtendedId, null);

        /// <summary>"FlowHostInfo dev hosts", "PluginOnboarding state" or "PluginInstallationState state plugin".</summary>
        private void Manager_LineReceived(string line)
        {
            // Splitting into at most three words keeps the spaces in the last field, so a plugin
            // name such as "My Plugin" stays whole.
            string[] words = line.Split(new[] { ' ' }, 3);
            switch (words[0])
            {
                case "FlowHostInfo":
                    // The host count is the third word, so "FlowHostInfo 6b023 2" gives 2.
                    int hosts = int.Parse(words[2]);
                    // Fewer than two hosts hides the arrangement, the first report of two or more
                    // fades it in, and later ones just show it; reports of 2, 3, 1, 2 give fade,
                    // show, hide, fade.
                    if (hosts < 2)
                    {
                        _deviceView.HideScreenArrangementControl();
                    }
                    else if (_screenArrangementShown)
                    {
                        _deviceView.ShowScreenArrangementControl();
                    }
                    else
                    {
                        _deviceView.FadeInScreenArrangementControl();
                    }

                    _screenArrangementShown = hosts >= 2;
                    break;
                case "PluginOnboarding":
                    // words[1] must match a state name exactly, or Enum.Parse throws.
                    _deviceView.ShowDeviceOnboardingControl((PluginOnboardingInstallerStates)Enum.Parse(typeof(PluginOnboardingInstallerStates), words[1]));
                    break;
                case "PluginInstallationState":
                    _deviceView.PluginInstallationStateResults(new PluginInstalationStateEventArgs { State = words[1], Plugin = words[2] });
                    break;
            }
        }
    }
}
