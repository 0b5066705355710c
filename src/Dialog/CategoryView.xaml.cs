using System.Windows.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    /// <summary>
    /// The categories of the CategoryViewModel of its DataContext as three-state check boxes.
    /// </summary>
    public partial class CategoryView : UserControl
    {
        public CategoryView()
        {
            InitializeComponent();
        }
    }
}
