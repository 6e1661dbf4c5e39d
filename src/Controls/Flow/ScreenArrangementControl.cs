using System.Windows.Controls;

namespace FenleRix.Controls.Flow
{
    /// <summary>The Flow screen arrangement: this computer beside the other host.</summary>
    public class ScreenArrangementControl : UserControl
    {
        public ScreenArrangementControl() => Content = new TextBlock { Text = "[ this computer ] [ other computer ]" };
    }
}
