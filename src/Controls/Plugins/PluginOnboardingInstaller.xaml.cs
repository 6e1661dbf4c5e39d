/*
 * A plugin installer panel that shows one step text at a time, taken from a resource key or from
 * an installation state event, and hides itself when closed.
 */
using FenleRix.IPC.Types;
using System.Windows;
using System.Windows.Controls;

namespace FenleRix.Controls.Plugins
{
    public enum PluginOnboardingInstallerStates { TutorialStart, TutorialInstalling, TutorialInstalled }

    public partial class PluginOnboardingInstaller : UserControl
    {
        public PluginOnboardingInstaller() => InitializeComponent();

        public void StartOnboarding() => StepText.Text = (string)TryFindResource("PluginInstaller:Start");

        public void ShowOnboarding() => Visibility = Visibility.Visible;

        public void ShowApplicationScanning() => StepText.Text = (string)TryFindResource("PluginInstaller:Scanning");

        /// <summary>
        /// State "Installed" and plugin "Editor" give the text "Editor: Installed".
        /// </summary>
        public void PluginInstallationStatusChanged(PluginInstalationStateEventArgs e) => StepText.Text = e.Plugin + ": " + e.State;

        private void Close_Click(object sender, RoutedEventArgs e) => Visibility = Visibility.Collapsed;
    }
}
