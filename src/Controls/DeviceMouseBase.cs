/*
 * The base control for a mouse's device page. It holds the global device profile and the per-app
 * profiles, lists the plugin applications in a profile strip, and switches, saves and resets the
 * profile in view. Derived views bind the protected Base fields to their own elements and override
 * the empty virtual hooks that MainWindow calls. A selection in the strip goes through
 * SetAppProfile, which sets the guid that every later save and manager message uses.
 */
using FenleRix.Controls.Plugins;
using FenleRix.IPC.Types;
using FenleRix.Models;
using FenleRix.Models.Device;
using FenleRix.Models.Device.Features;
using GarlanixUIUtilities.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FenleRix.Controls
{
    public class DeviceMouseBase : UserControl
    {
        protected ushort _customGestureFeatureId;
        protected ToggleButton _fnGestureButton;
        /// <summary>
        /// Derived views assign these fields to their own elements. SetAppProfile and
        /// DeviceBase_Loaded use BaseAppProfStripPanel and BasePointClickOptionsList, so these two
        /// must be set before either runs.
        /// </summary>
        protected Panel BasePresentationGrid;
        protected Image BaseProductImage;
        protected FrameworkElement BaseDeviceTabShade;
        protected TabControl BaseDeviceTabControl;
        protected TabItem BaseFirstTabItem;
        protected TabItem BaseSecondTabItem;
        protected TabItem BaseThirdTabItem;
        protected FrameworkElement BaseFirstTabContent;
        protected FrameworkElement BaseSecondTabContent;
        protected FrameworkElement BaseThirdTabContent;
        protected CheckBox BaseGlobalButtonSwapCheckbox;
        protected CheckBox BaseButtonSwapCheckbox;
        protected bool BaseIsTabContentSeparated;
        protected FrameworkElement BasePointClickOptionsList;
        protected ListBox BaseAppProfStripPanel;
        protected PluginOnboardingInstaller BaseTutorialControl;

        /// <summary>
        /// Leaves CoreWindow and the device unset and hooks no Loaded handler.
        /// </summary>
        public DeviceMouseBase()
        {
            // Design time
        }

        /// <summary>
        /// Starts from the saved global profile, or from the shipped defaults when nothing is
        /// saved; extId is only stored.
        /// </summary>
        public DeviceMouseBase(ICoreUI parent, uint devId, DeviceType deviceType, uint extId)
        {
            CoreWindow = parent;
            DeviceId = devId;
            ExtendedId = extId;
            DeviceModel.Device = DeviceFactory.CreateDevice(devId, string.Empty);
            Loaded += DeviceBase_Loaded;
        }

        public ICoreUI CoreWindow { get; }
        public uint DeviceId { get; }
        public uint ExtendedId { get; }
        public DeviceModel DeviceModel { get; } = new DeviceModel();

        /// <summary>The resources that device pages share: their XAML looks these keys up.</summary>
        protected ResourceDictionary[] BaseDictionaries { get; } =
        {
            new ResourceDictionary { ["DeviceTabShadeBrush"] = Brushes.WhiteSmoke }
        };

        public bool IsWatchTutorialsButtonVisible { get; set; }
        public bool IsFeatureTourButtonVisible { get; set; }
        public bool IsPluginEnabledDevice { get; set; }
        public bool IsAppProfilesEnabled { get; set; }
        public bool InAppProfile { get; set; }
        public AppProfile SelectedAppProfile { get; private set; }
        /// <summary>
        /// True whenever any profile object is selected, even one with an empty UniqueId, whereas
        /// InAppProfile needs a non-empty guid.
        /// </summary>
        public bool DisablePointScrollUI => SelectedAppProfile != null;

        /// <summary>
        /// The global profile is the empty guid, which DeviceFactory maps to the file name without
        /// a guid suffix.
        /// </summary>
        public string GetProfileGuid() => SelectedAppProfile?.UniqueId ?? string.Empty;

        /// <summary>
        /// A null profile returns to the global profile: InAppProfile becomes false and the
        /// point-and-scroll options are enabled again.
        /// </summary>
        public void SetAppProfile(AppProfile appProfile)
        {
            SelectedAppProfile = appProfile;
            InAppProfile = !string.IsNullOrEmpty(GetProfileGuid());
            BaseAppProfStripPanel.SelectedItem = appProfile;
            BasePointClickOptionsList.IsEnabled = !DisablePointScrollUI;
        }

        protected virtual void DeviceBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Without plugin support no profiles are read, and the strip keeps whatever source it
            // already had.
            if (!IsPluginEnabledDevice)
            {
                return;
            }

            List<AppProfile> appProfiles = new List<AppProfile>();
            foreach (PluginManifest application in CoreWindow.Actual.PluginManifestScanner.GetPluginApplicationsForDevice(DeviceId))
            {
                // When nothing is saved, the merge hook can write a profile for this guid before
                // the second load; the base hook does nothing, so the entry can stay null.
                Device saved = DeviceFactory.LoadDevice(DeviceId, application.Guid);
                if (saved == null)
                {
                    MergePluginProfileSettings(null, application.Guid);
                    saved = DeviceFactory.LoadDevice(DeviceId, application.Guid);
                }

                // A guid listed by two manifests keeps the later device here but adds two entries
                // to the strip.
                DeviceModel.AppProfileDict[application.Guid] = saved;
                appProfiles.Add(new AppProfile { UniqueId = application.Guid, Name = application.Name });
            }

            IsAppProfilesEnabled = appProfiles.Count > 0;
            BaseAppProfStripPanel.ItemsSource = appProfiles;
        }

        /// <summary>Puts the device's defaults into the profile in view, saves it and tells the manager.</summary>
        protected virtual void ResetFeatureOptions(bool restoreDefaults)
        {
            if (!restoreDefaults)
            {
                return;
            }

            // Reads the shipped defaults fresh, so any earlier edits to the profile in view are
            // dropped.
            Device defaults = DeviceFactory.CreateDefaultDevice(DeviceId);
            string guid = GetProfileGuid();
            if (InAppProfile)
            {
                DeviceModel.AppProfileDict[guid] = defaults;
            }
            else
            {
                DeviceModel.Device = defaults;
            }

            // An empty guid saves to the global file, and the file name takes the Id read from the
            // defaults file.
            DeviceFactory.SerializeDevice(defaults, guid);
            // Each feature gets one message with control 0x0000, for example
            // "FeatureSettingsChange 6b023 1b04 0000 app" for guid "app".
            foreach (Feature feature in defaults.Features)
            {
                PostToMgr.SendFeatureSettingsChange(DeviceId, feature.FeatureId, 0x0000, guid);
            }
        }

        /// <summary>
        /// Empty hooks for derived views; MainWindow calls the screen arrangement, onboarding and
        /// installation hooks from manager lines.
        /// </summary>
        public virtual void AddedToView(bool fromDevSel) { }
        protected virtual void DeviceTab_Changed(object sender, SelectionChangedEventArgs e) { }
        public virtual void ShowScreenArrangementControl() { }
        public virtual void HideScreenArrangementControl() { }
        public virtual void FadeInScreenArrangementControl() { }
        public virtual void ShowDeviceOnboardingControl(PluginOnboardingInstallerStates crownTutorialState) { }
        public virtual void PluginInstallationStateResults(PluginInstalationStateEventArgs e) { }
        protected virtual void MergePluginProfileSettings(Device pluginDevice, string guid) { }

        /// <summary>
        /// A cleared selection passes null, which returns the view to the global profile.
        /// </summary>
        protected void AppProfileStrip_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
            SetAppProfile(BaseAppProfStripPanel.SelectedItem as AppProfile);

        protected void RestoreDefaults_Click(object sender, RoutedEventArgs e) => ResetFeatureOptions(true);
    }
}
