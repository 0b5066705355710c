// Stand-in for the program's services library (outside code, not in this repository): the program-wide commands by
// which modules open each other's screens and fill the view menu; the host and the modules register handlers.
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.MeinGeld.Services.Commands
{
    public static class MainCommands
    {
        public static readonly CompositeCommand ActiveBudgetverwaltungByBudget = new CompositeCommand();

        public static readonly CompositeCommand RegisterAnsichtMenuCommand = new CompositeCommand();
    }

    public static class TransactionCommands
    {
        public static readonly CompositeCommand ActivateBuchungsverwaltungByBuchung = new CompositeCommand();
    }

    public static class PaymentTransactionCommands
    {
        public static readonly CompositeCommand OpenOnlinecenterByAusgangskorbCommand = new CompositeCommand();
    }
}
