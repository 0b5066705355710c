using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Contains no code beyond InitializeComponent.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
