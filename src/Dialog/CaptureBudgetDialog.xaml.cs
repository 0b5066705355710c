namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
   /// <summary>
   /// Interaction logic for CaptureBudgetDialog.xaml
   /// </summary>
   public partial class CaptureBudgetDialog
   {
      public CaptureBudgetDialog()
      {
         // Must run first. It creates the Bezeichnung and Beschreibung text boxes.
         this.InitializeComponent();
      }
   }
}
