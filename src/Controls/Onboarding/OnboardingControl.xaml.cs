/*
 * A collapsible tutorial panel: Show sets its text and makes it visible, and each button reports
 * its command through OnboardingCommand. Each button carries the name of its command in its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenleRix.Controls.Onboarding
{
    public enum OnboardingTutorials { D54_Homepage_2, FeatureTour }

    public enum OnboardingCommandEnum { ButtonPrimary, ButtonSecondary, ButtonFinish, ButtonClose }

    public class OnboardingCommandEventArgs : EventArgs
    {
        public OnboardingCommandEnum CommandArg { get; set; }
    }

    public partial class OnboardingControl : UserControl
    {
        public OnboardingControl() => InitializeComponent();

        public event EventHandler OnboardingCommand;

        public void Show(string text)
        {
            TutorialText.Text = text;
            Visibility = Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Tag must be a string that names an OnboardingCommandEnum member exactly, such as
            // "ButtonClose"; any other value makes Enum.Parse throw.
            OnboardingCommandEnum command = (OnboardingCommandEnum)Enum.Parse(typeof(OnboardingCommandEnum), (string)((Button)sender).Tag);
            // Only the primary button keeps the panel open; the other buttons collapse it before
            // listeners hear the command.
            if (command != OnboardingCommandEnum.ButtonPrimary)
            {
                Visibility = Visibility.Collapsed;
            }

            OnboardingCommand?.Invoke(this, new OnboardingCommandEventArgs { CommandArg = command });
        }
    }
}
