// Stand-in for the program's services library (outside code, not in this repository): the hint texts and the hint
// service, which hands a text to the host's handler and returns its answer.
using System;

namespace Rendazo.MeinGeld.Services.Hinweise
{
    /// <summary>The texts of the hints; {0} takes an argument, a question ends with "?".</summary>
    public static class HinweisKonstanten
    {
        public const string HGueltigesDatumAngeben = "Bitte geben Sie ein gültiges Datum an.";
        public const string HGueltigeBudgetArt = "Bitte geben Sie eine gültige Budgetart an.";
        public const string HGueltigerBetrag = "Bitte geben Sie einen gültigen Betrag an.";
        public const string HBudgetInverallAenderung = "Beim Ändern des Budgetintervalls werden alle Budgetzeilen zurückgesetzt. Möchten Sie das Intervall ändern?";
        public const string HKategorieKeineBezeichnung = "Bitte geben Sie eine Bezeichnung an.";
        public const string HBudgetExistiertBereits = "Ein Budget mit dieser Bezeichnung existiert bereits.";
        public const string HKategorieAuswaehlen = "Bitte wählen Sie mindestens eine Kategorie aus.";
        public const string HSingleBudgetLoeschen = "Möchten Sie das Budget \"{0}\" löschen?";
        public const string HMultiBudgetLoeschen = "Möchten Sie die ausgewählten Budgets löschen?";
        public const string HGeaenderteDatenSpeichern = "Die Daten wurden geändert. Möchten Sie die Änderungen speichern?";
    }

    /// <summary>The answers of a yes/no hint.</summary>
    public static class DialogResult
    {
        public const int Yes = 6;
        public const int No = 7;
    }

    public static class HinweisProvider
    {
        /// <summary>The host's handler: shows the text and returns the answer (a DialogResult value for questions).</summary>
        public static Func<string, int> Anzeige { get; set; }

        public static int Show(string hinweis, params object[] args)
        {
            if (Anzeige == null)
                return DialogResult.No;
            return Anzeige(string.Format(hinweis, args));
        }
    }
}
