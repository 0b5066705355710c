// Stand-in for the program's services library (outside code, not in this repository): code of the column chooser window.
using Rendazo.ApplicationModel.Controls;

namespace Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog
{
    public partial class GridColumnChooserDialog : WindowExtHost
    {
        public GridColumnChooserDialog()
        {
            InitializeComponent();
        }
    }
}
