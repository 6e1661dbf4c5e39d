using FenleRix.Controls.Onboarding;
using FenleRix.Models;

namespace FenleRix
{
    public interface ICoreUI
    {
        MainWindow Actual { get; }
        CoreModel CoreModel { get; }

        /// <summary>Shows the text under textKey, or under "Onboarding:" and the tutorial's name when it is null.</summary>
        void MainWindow_ShowOnboarding(OnboardingTutorials tutorial, uint devId, uint extId, string textKey);
    }
}
