// Stand-in for the program's UI.Controls library (outside code, not in this repository): its WPF controls.
using System.Windows.Controls;

namespace Rendazo.UI.Controls
{
    public class RendazoMenuItem : MenuItem
    {
    }

    public class RendazoTextBox : TextBox
    {
    }

    public class RendazoScrollViewer : ScrollViewer
    {
    }
}
