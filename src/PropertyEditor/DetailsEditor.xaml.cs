/*
 * Code-behind for the details editor control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.PropertyEditor
{
    public partial class DetailsEditor : UserControl
    {
        public DetailsEditor()
        {
            InitializeComponent();
        }
    }
}
