// Stand-in for the MahApps.Metro library, which no registry here serves. It holds only what the
// setup UI uses: plain WPF types without the Metro look, and the dialog enums RootViewModel reads.

namespace MahApps.Metro.Controls
{
    public class MetroWindow : System.Windows.Window
    {
    }

    public class MetroContentControl : System.Windows.Controls.ContentControl
    {
    }

    public enum TransitionType
    {
        Left
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
        AffirmativeAndNegativeAndSingleAuxiliary,
        AffirmativeAndNegativeAndDoubleAuxiliary
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }
}
