/*
 * Bundles the focused grid row and column with the bookings selected in that cell.
 */
using System.Collections.Generic;
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes
{
    public class BudgetGridFocusedData
    {
        public BudgetRow Row { get; set; }

        public BudgetColumn Column { get; set; }

        public List<Buchung> SelectedBuchungen { get; set; }
    }
}
