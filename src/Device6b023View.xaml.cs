/*
 * Builds the settings view for one mouse model on top of DeviceMouseBase, and adds plugin defaults
 * and onboarding for that model. The constructor hands the XAML elements to base-class properties,
 * so most tab and app-profile behaviour runs in the base class. On the first load, a plugin
 * tutorial starts unless the extended id equals _herzogMacExtId. When defaults are restored for an
 * app profile with a supported plugin, MergePluginProfileSettings copies that plugin's default
 * tasks onto the device's custom-gesture controls and its thumbwheel rotate action. It then saves
 * the device model and tells the manager which features changed. A separate onboarding flow is
 * attached to the shared onboarding control and detaches itself when the user closes it.
 */
using GarlanixUIUtilities;
using GarlanixUIUtilities.Helpers;
using GarlanixUIUtilities.Models;
using FenleRix;
using FenleRix.Controls;
using FenleRix.Controls.Flow;
using FenleRix.Controls.Onboarding;
using FenleRix.Controls.Plugins;
using FenleRix.IPC.Types;
using FenleRix.Models;
using FenleRix.Models.Assignments;
using FenleRix.Models.Device;
using FenleRix.Models.Device.Features;
using FenleRix.Models.Device.Gestures;
using FenleRix.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenleRix.Views
{
    public partial class Device6b023View : DeviceMouseBase
    {
        /// <summary>
        /// Passed to the base constructor in place of the devId argument, and used in every manager
        /// request made by this view.
        /// </summary>
        public const uint DEVICE_ID = 0x6b023;

        /// <summary>
        /// Extended id that switches off the plugin tutorial: the constructor hides the installer
        /// and feature tour, and DeviceBase_Loaded skips onboarding when ExtendedId matches.
        /// </summary>
        private static uint _herzogMacExtId = 3;

        public Device6b023View()
        {
            // Design time
            InitializeComponent();
        }

        // Needed for rendering on App Profiles
        public Device6b023View(ICoreUI parent, uint devId, uint extId)
            : base(parent, DEVICE_ID, DeviceType.Mouse, extId)
        {
            // The device id is formatted as hex, so the trace reads "6b023 : <extId> ctor -
            // Initialize".
            GarlanixTracer.TraceInformation(String.Format("{0:x} : {1} ctor - Initialize", DEVICE_ID, extId));
            InitializeComponent();
            // The view is its own binding source, so XAML bindings resolve against properties such
            // as IsFeatureTourButtonVisible and InAppProfile.
            this.DataContext = this;

            // Feature id that MergePluginProfileSettings searches for and reports in
            // SendFeatureSettingsChange.
            _customGestureFeatureId = 0x1b04;

            // setup base members
            BasePresentationGrid = this.PresentationGrid;
            // These assignments give DeviceMouseBase the concrete controls of this layout, so they
            // must run after InitializeComponent has created the named elements.
            BaseProductImage = this.ProductImage;
            BaseDeviceTabShade = this.DeviceTabShade;
            BaseDeviceTabControl = this.DeviceTabControl;
            BaseFirstTabItem = this.FirstTabItem;
            BaseSecondTabItem = this.SecondTabItem;
            BaseFirstTabContent = this.FirstTabContent;
            BaseSecondTabContent = this.SecondTabContent;
            BaseThirdTabItem = this.ThirdTabItem;
            BaseThirdTabContent = this.ThirdTabContent;
            // The same checkbox is assigned to both BaseGlobalButtonSwapCheckbox and
            // BaseButtonSwapCheckbox.
            BaseGlobalButtonSwapCheckbox = this.GlobalButtonSwapCheckbox;
            BaseIsTabContentSeparated = true;
            BasePointClickOptionsList = this.PointClickOptionsList;
            BaseButtonSwapCheckbox = this.GlobalButtonSwapCheckbox;
            BaseAppProfStripPanel = this.AppProfileControl;
            // ResetPluginTasks, DeviceBase_Loaded and the onboarding overrides all reach the
            // installer through this BaseTutorialControl alias.
            BaseTutorialControl = this.HerzogPluginOnboardingInstaller;
            _fnGestureButton = this.FnGestureToggleButton;

            // The base-supplied dictionaries are merged into this view's resources so that
            // resource lookups from the XAML can find their keys.
            foreach (ResourceDictionary dict in this.BaseDictionaries)
            {
                Resources.MergedDictionaries.Add(dict);
            }

            this.IsWatchTutorialsButtonVisible = false;

            // Extended id 3 hides the plugin installer and the feature tour button. Every other
            // extended id shows the tour button.
            if (extId == _herzogMacExtId)
            {
                HerzogPluginOnboardingInstaller.Visibility = System.Windows.Visibility.Collapsed;
                this.IsFeatureTourButtonVisible = false;
            }
            else
            {
                this.IsFeatureTourButtonVisible = true;
            }

            IsPluginEnabledDevice = true;

            // A non-empty profile GUID marks the view as shown inside an app profile. A null or
            // empty GUID means the global view.
            this.InAppProfile = !String.IsNullOrEmpty(GetProfileGuid());
        }


        /// <summary>
        /// Runs base loading first, then starts the plugin tutorial on the first load for this
        /// device id.
        /// </summary>
        protected override void DeviceBase_Loaded(object sender, RoutedEventArgs e)
        {
            base.DeviceBase_Loaded(sender, e);

            if (ExtendedId != _herzogMacExtId)
            {
                // The check calls the helper with false and tests the result. The call with true
                // comes next, before the tutorial is started and shown.
                if (!RegistryHelper.HasSeenPluginTutorial(this.DeviceId, false))
                {
                    RegistryHelper.HasSeenPluginTutorial(this.DeviceId, true);

                    // Start Tutorial for Crown
                    BaseTutorialControl.StartOnboarding();
                    BaseTutorialControl.ShowOnboarding();
                }
            }
        }

        /// <summary>
        /// The function-key pair, flow host and host switch requests are posted before the base
        /// class finishes adding the view.
        /// </summary>
        public override void AddedToView(bool fromDevSel)
        {
            PostToMgr.SendGetFnKeyCompatiblePair(0);

            PostToMgr.SendGetFlowHostInfo(DEVICE_ID);
            PostToMgr.SendGetHostSwitchInfo(DEVICE_ID);

            base.AddedToView(fromDevSel);
        }

        /// <summary>
        /// Adjusts the side-view image and refreshes flow data after the base class has handled the
        /// tab change.
        /// </summary>
        protected override void DeviceTab_Changed(object sender, SelectionChangedEventArgs e)
        {
            base.DeviceTab_Changed(sender, e);
            // Skips the rest unless the selection added exactly one TabItem. A removal-only change
            // or multiple items leave the image opacity unchanged.
            if (e.AddedItems.Count != 1 || !(e.AddedItems[0] is TabItem))
            {
                return;
            }
            // A tab is matched by its Tag string. Only the tab tagged "SecondTabContent" dims the
            // image, to 0.3 while DisablePointScrollUI is set. Any other tab restores full
            // opacity.
            if (((TabItem)e.AddedItems[0]).Tag?.ToString() == "SecondTabContent")
            {
                if (this.DisablePointScrollUI)
                {
                    this.SideViewImage.Opacity = 0.3;
                }
                else
                {
                    this.SideViewImage.Opacity = 1.0;
                }
            }
            else
            {
                this.SideViewImage.Opacity = 1.0;
            }

            // The guard above has already limited this to a single TabItem. The Flow tab is
            // recognised by comparing its Header with the "DeviceSettings:Flow" resource from the
            // main window.
            if (e.AddedItems.Count == 1 &&
                ((TabItem)e.AddedItems[0]).Header.Equals(CoreWindow.Actual.TryFindResource("DeviceSettings:Flow")))
            {
                PostToMgr.SendGetFlowHostInfo(DEVICE_ID);
                // Entering the Flow tab requests fresh host info and clears the selected app
                // profile.
                SetAppProfile(null);
            }
        }

        /// <summary>
        /// Each of these three overrides runs the base behaviour, then starts a named storyboard
        /// from FlowControlContainerFade's resources. If the resource is missing or is not a
        /// Storyboard, only the base behaviour runs.
        /// </summary>
        public override void ShowScreenArrangementControl()
        {
            GarlanixTracer.TraceInformation("Device6b023View.ShowScreenArrangementControl()");
            base.ShowScreenArrangementControl();

            Storyboard sb = FlowControlContainerFade.TryFindResource("ShowScreenArrangement") as Storyboard;
            if (sb != null)
            {
                sb.Begin();
            }
        }
        public override void HideScreenArrangementControl()
        {
            GarlanixTracer.TraceInformation("Device6b023View.HideScreenArrangementControl()");
            base.HideScreenArrangementControl();

            Storyboard sb = FlowControlContainerFade.TryFindResource("HideScreenArrangement") as Storyboard;
            if (sb != null)
            {
                sb.Begin();
            }
        }
        public override void FadeInScreenArrangementControl()
        {
            GarlanixTracer.TraceInformation("Device6b023View.FadeInScreenArrangementControl()");
            base.FadeInScreenArrangementControl();

            Storyboard sb = FlowControlContainerFade.TryFindResource("FadeInScreenArrangementSlow") as Storyboard;
            if (sb != null)
            {
                sb.Begin();
            }
        }

        /// <summary>
        /// Onboarding always starts. The application-scanning step is added only while the state is
        /// TutorialInstalling.
        /// </summary>
        public override void ShowDeviceOnboardingControl(PluginOnboardingInstallerStates crownTutorialState)
        {
            GarlanixTracer.TraceInformation("Start");

            BaseTutorialControl.StartOnboarding();

            if (crownTutorialState == PluginOnboardingInstallerStates.TutorialInstalling)
            {
                BaseTutorialControl.ShowApplicationScanning();
            }
        }

        /// <summary>
        /// Forwards installation progress to the tutorial control so it can update its current
        /// step.
        /// </summary>
        public override void PluginInstallationStateResults(PluginInstalationStateEventArgs e)
        {
            GarlanixTracer.TraceInformation("Start");

            BaseTutorialControl.PluginInstallationStatusChanged(e);
        }

        /// <summary>
        /// The base reset runs before the plugin task reset, so plugin defaults are written over
        /// whatever the base restored.
        /// </summary>
        protected override void ResetFeatureOptions(bool restoreDefaults)
        {
            GarlanixTracer.TraceInformation("Start");
            base.ResetFeatureOptions(restoreDefaults);

            this.ResetPluginTasks(restoreDefaults);
        }

        /// <summary>
        /// Does nothing unless restoreDefaults is true. App profiles must be enabled, a profile
        /// must be selected, and that profile needs a non-null entry in AppProfileDict. The plugin
        /// merge also needs the manifest scanner to report the profile's UniqueId as a supported
        /// application for this device.
        /// </summary>
        protected virtual void ResetPluginTasks(bool restoreDefaults)
        {
            GarlanixTracer.TraceInformation("restore defaults:" + restoreDefaults.ToString());
            if (restoreDefaults)
            {
                Device deviceModel = DeviceModel.Device;

                string pluginGuid = string.Empty;

                // asks for plugin default task override for the current app profile
                // we've got an application to profile so update with the affected app profile feature data
                if (IsAppProfilesEnabled && this.SelectedAppProfile != null &&
                    DeviceModel.AppProfileDict.ContainsKey(this.SelectedAppProfile.UniqueId) &&
                    DeviceModel.AppProfileDict[this.SelectedAppProfile.UniqueId] != null)
                {
                    pluginGuid = this.SelectedAppProfile.UniqueId;
                    deviceModel = DeviceModel.AppProfileDict[pluginGuid];

                    if (CoreWindow.Actual.PluginManifestScanner.IsPluginSupportedApplicationForDevice(DeviceId, pluginGuid))
                    {
                        MergePluginProfileSettings(deviceModel, pluginGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if at least one control received a task, and false when the plugin lists no
        /// control ids. Each plugin control id is read as a hex string and matched to the feature's
        /// ControlIds by numeric Id. Its DefaultTask name picks the plugin task, which is then
        /// resolved against the core default tasks. Controls with no matching id or no resolvable
        /// task keep their current task.
        /// </summary>
        private bool CopyAllSupportedControlIds(Feature feature1b04, PluginDevice pluginDevice)
        {
            GarlanixTracer.TraceInformation("Start");

            bool updatedControlId = false;

            if (pluginDevice.Defaults.ControlIds == null)
            {
                return updatedControlId;
            }

            foreach (PluginControlId pluginControlId in pluginDevice.Defaults.ControlIds)
            {
                ControlId deviceControlId = feature1b04.ControlIds.FirstOrDefault((c) => (c.Id == NumberHelper.ConvertHexStringToUint(pluginControlId.IdAsString)));
                if (deviceControlId != null)
                {
                    PluginTask matchingPluginTask = pluginDevice.Tools.PluginTasks.FirstOrDefault((t) => (t.Name == pluginControlId.DefaultTask));
                    Task deviceTask = CoreWindow.Actual.PluginManifestScanner.GetTaskFromCoreDefaults(CoreWindow.CoreModel.Defaults.Tasks, matchingPluginTask);
                    if (deviceTask != null)
                    {
                        deviceControlId.Task = Task.ConvertFromPluginTask(deviceTask, matchingPluginTask);
                        updatedControlId = true;
                    }
                }
            }

            return updatedControlId;
        }

        /// <summary>
        /// Leaves updatedThumbwheel unchanged when gestureAction is null or the task cannot be
        /// resolved. It is set to true only when a task is assigned, never reset to false.
        /// </summary>
        private void GetMatchingThumbwheelGestureAction(PluginDevice pluginDevice, GestureAction gestureAction, string defaultTask, ref bool updatedThumbwheel)
        {
            if (gestureAction != null)
            {
                PluginTask matchingPluginTask = pluginDevice.Tools.PluginTasks.FirstOrDefault((t) => (t.Name == defaultTask));
                Task deviceTask = CoreWindow.Actual.PluginManifestScanner.GetTaskFromCoreDefaults(CoreWindow.CoreModel.Defaults.Tasks, matchingPluginTask);
                if (deviceTask != null)
                {
                    gestureAction.Task = Task.ConvertFromPluginTask(deviceTask, matchingPluginTask);
                    
                    // We will override ID from core when switching to another app profile to make sure core does not use ID from app profile
                    gestureAction.Id = (from ag in this.CoreWindow.CoreModel.Defaults.ActionGroups where (ag.Actions.FirstOrDefault((t) => t.TaskId == deviceTask.TaskId) != null) select ag.Id).FirstOrDefault() ?? deviceTask.TaskClass;

                    updatedThumbwheel = true;
                }
            }
        }

        /// <summary>
        /// Only the Rotate gesture is copied. A plugin without thumbwheel or rotate defaults
        /// returns false and leaves the feature untouched.
        /// </summary>
        private bool CopyThumbwheelTask(Feature feature2150, PluginDevice pluginDevice)
        {
            GarlanixTracer.TraceInformation("Start");

            bool updatedThumbwheel = false;

            if (pluginDevice.Defaults.Thumbwheel == null ||
                pluginDevice.Defaults.Thumbwheel.Rotate == null)
            {
                GarlanixTracer.TraceInformation("Plugin is missing thumbwheel information");
                return updatedThumbwheel;
            }

            //
            // Rotate
            //
            GetMatchingThumbwheelGestureAction(pluginDevice, feature2150.Configuration.Standard.ActionGroup, pluginDevice.Defaults.Thumbwheel.Rotate.DefaultTask, ref updatedThumbwheel);

            return updatedThumbwheel;
        }
        
        /// <summary>
        /// Any exception from lookup, copying or serialization is caught and traced, so the caller
        /// never sees the merge fail.
        /// </summary>
        protected override void MergePluginProfileSettings(Device pluginDevice, string guid)
        {
            try
            {
                GarlanixTracer.TraceInformation("Start");

                // With no model supplied, the device is built by the factory from the device id
                // and profile guid.
                if (pluginDevice == null)
                {
                    // we dont have an app profile path so load in the cached app prof feature from core
                    pluginDevice = DeviceFactory.CreateDevice(DeviceId, guid);
                }

                GarlanixTracer.TraceInformation(String.Format("Reseting app profile: {0} for device: {1} from plugin: {2}", guid, DeviceId, guid));

                // Without the custom gesture feature, the method returns after tracing and saves
                // nothing. This happens even when the model has a thumbwheel feature.
                Feature feature = pluginDevice.Features.FirstOrDefault((f) => (f.FeatureId == _customGestureFeatureId));
                if (feature != null)
                {
                    // use matching plugin name to identify which plugin this app supports
                    PluginDevice matchingPluginDevice = this.CoreWindow.Actual.PluginManifestScanner.GetPluginDeviceByGuid(DeviceId, guid);

                    // A guid with no plugin device in the manifest scanner leaves the model
                    // unsaved and only writes a trace.
                    if (matchingPluginDevice != null)
                    {
                        GarlanixTracer.TraceInformation(String.Format("Found supported plugin: {0} for device: {1}", guid, DeviceId));

                        bool reassignedAllControlIds = false;
                        bool reassignedThumbwheelTask = false;
                        // NOTE: Did not use Ref params because the compiler would not always match the first and second args
                        reassignedAllControlIds = CopyAllSupportedControlIds(feature, matchingPluginDevice);

                        //
                        // Thumbwheel
                        //
                        Feature feature2150 = pluginDevice.Features.FirstOrDefault((f) => (f.FeatureId == 0x2150));
                        // The thumbwheel copy is attempted only when the device model has feature
                        // 0x2150.
                        if (feature2150 != null)
                        {
                            reassignedThumbwheelTask = CopyThumbwheelTask(feature2150, matchingPluginDevice);
                        }

                        // A null, empty or whitespace guid saves the model as the global
                        // configuration and sends change notices without a profile. Any other guid
                        // saves and notifies under that profile.
                        if (String.IsNullOrWhiteSpace(guid))
                        {
                            // global as we dont have an app profile GUID
                            DeviceFactory.SerializeDevice(pluginDevice, false);
                            
                            // A change notice is sent only for a feature whose copy reported an
                            // update. The model is saved either way.
                            if (reassignedAllControlIds)
                            {
                                 PostToMgr.SendFeatureSettingsChange(this.DeviceId, _customGestureFeatureId, 0x0000);
                            }
                            
                            if (reassignedThumbwheelTask)
                            {
                                  PostToMgr.SendFeatureSettingsChange(this.DeviceId, 0x2150, 0x0000);
                            }
                        }
                        else
                        {
                            // app prof so use GUID
                            DeviceFactory.SerializeDevice(pluginDevice, guid);

                            if (reassignedAllControlIds)
                            {
                                 PostToMgr.SendFeatureSettingsChange(this.DeviceId, _customGestureFeatureId, 0x0000, guid);
                            }
                            
                            if (reassignedThumbwheelTask)
                            {
                                 PostToMgr.SendFeatureSettingsChange(this.DeviceId, 0x2150, 0x0000, guid);
                            }
                        }
                    }
                    else
                    {
                        GarlanixTracer.TraceInformation(String.Format("Failed to match supported plugin: {0} for device: {1} with profile: {2}", guid, DeviceId, guid));
                    }
                }
            }
            catch (Exception ex)
            {
                GarlanixTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// The help icon always opens the onboarding, unlike the toggle below, which opens it only
        /// while the main window reports the tutorial unviewed.
        /// </summary>
        private void FnGestureHelpIcon_Click(object sender, RoutedEventArgs e)
        {
            this.ShowDuolinkOnboarding();
        }

        private void FnGestureToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!CoreWindow.Actual.DuolinkTutorialViewed)
            {
                this.ShowDuolinkOnboarding();
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps at most one subscription on the shared
        /// onboarding control, because removing a delegate that is not attached does nothing.
        /// </summary>
        private void ShowDuolinkOnboarding()
        {
            GarlanixTracer.TraceInformation("Start");

            // unsub in case it was already subbed to for Herzog/Lift
            CoreWindow.Actual.OnboardingCtl.OnboardingCommand -= OnboardingCtl_OnboardingCommand;
            // subscription for Primary, Secondary, Close and Finish pressed
            CoreWindow.Actual.OnboardingCtl.OnboardingCommand += this.OnboardingCtl_OnboardingCommand;

            // just in case the screen is being added/removed from the device view 
            CoreWindow.MainWindow_ShowOnboarding(OnboardingTutorials.D54_Homepage_2, this.DeviceId, this.ExtendedId, null);
        }

        /// <summary>
        /// Assumes the event args are OnboardingCommandEventArgs, since the cast throws for any
        /// other type.
        /// </summary>
        private void OnboardingCtl_OnboardingCommand(object sender, EventArgs e)
        {
            GarlanixTracer.TraceInformation("Device6b023View.OnboardingCtl_OnboardingCommand() - Start");

            var arg = ((OnboardingCommandEventArgs)e).CommandArg;
            switch (arg)
            {
                // Secondary, Finish and Close end the tutorial and detach this handler. Any other
                // command, such as Primary, keeps the subscription active.
                case OnboardingCommandEnum.ButtonSecondary:
                case OnboardingCommandEnum.ButtonFinish:
                case OnboardingCommandEnum.ButtonClose:
                    {
                        // unsub for Primary, Secondary, Close and Finish pressed
                        CoreWindow.Actual.OnboardingCtl.OnboardingCommand -= this.OnboardingCtl_OnboardingCommand;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
