// Stand-in for the program's services library (outside code, not in this repository): the budget enums with their
// German display texts, today's date, the enum text helper and the names of the budget overview columns.
using System;
using System.ComponentModel;
using System.Reflection;

namespace Rendazo.MeinGeld.Services.Base.Enums
{
    /// <summary>
    /// Every value carries two names: the one the interval-to-period mapping reads and the one of the view's rank.
    /// Both names of a value carry the same text, the period it maps to.
    /// </summary>
    public enum BudgetIntervall
    {
        Unbekannt = 0,
        [Description("Tag")] taeglich = 1,
        [Description("Woche")] woechentlich = 2,
        [Description("Monat")] monatlich = 3,
        [Description("5 Wochen")] igegAllgemeinBudget = 4,
        [Description("38 Tage")] alle6Wochen = 5,
        [Description("Quartal")] alleHalbeJahre = 6,
        [Description("Halbjahr")] alle24Wochen = 7,
        Unspezifiziert = 99,
        [Description("Monat")] Monat = monatlich,
        [Description("Woche")] Quartal = woechentlich,
        [Description("Quartal")] Halbjahr = alleHalbeJahre,
        [Description("Halbjahr")] Jahr = alle24Wochen,
        [Description("Tag")] ZweiJahre = taeglich,
        [Description("5 Wochen")] FuenfJahre = igegAllgemeinBudget,
        [Description("38 Tage")] ZehnJahre = alle6Wochen
    }

    public enum BudgetTyp
    {
        Ausgeblendet,
        Einnahme,
        Ausgabe,
        Limit
    }

    public enum BudgetDetailTyp
    {
        Limit = 1,
        MaxBudget = 2,
        Prognose = 3
    }

    public enum BudgetFilterEnum
    {
        [Description("Alle")] Alle,
        [Description("nur verfehlte Budgets anzeigen")] NurVerfehlt,
        [Description("nur aktiver Zeitraum")] NurAktivenZeitraum,
        [Description("Einnahmen")] Einnahmen,
        [Description("Ausgaben")] Ausgaben,
        [Description("Einmalbeträge")] Einmalbetraege
    }

    [Flags]
    public enum PrognoseBudgetsArt
    {
        [Description("Alle anzeigen")] AlleAnzeigen = 0,
        [Description("nur Überschreitungen des Maximalbudgets anzeigen")] NurMaxBudgetUeberschreitungenAnzeigen = 1,
        [Description("nur verfehlte Budgets anzeigen")] NurVerfehlteBudgetAnzeigen = 2,
        [Description("projizierte Budgets anzeigen")] ProjezierteBudgetsAnzeigen = 4
    }
}

namespace Rendazo.MeinGeld.Services.Base
{
    public static class DateUtil
    {
        public static DateTime Today => DateTime.Today;
    }
}

namespace Rendazo.MeinGeld.Services.Base.Helper
{
    public static class EnumHelper
    {
        /// <summary>The value's [Description], else its name.</summary>
        public static string ConvertEnumToString(Enum value)
        {
            var name = value.ToString();
            var description = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? name;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Base.Consts
{
    /// <summary>The Budget property each column of the budget overview shows.</summary>
    public static class BudgetColumnConsts
    {
        public const string Bezeichnung = "Bezeichnung";
        public const string Beschreibung = "Beschreibung";
        public const string Budgetart = "TypEnum";
        public const string Intervall = "IntervallEnum";
        public const string BudgetiertIntervall = "BudgetiertIntervall";
        public const string Budgetiert = "Budgetiert";
        public const string Gebucht = "Gebucht";
        public const string Differenz = "Differenz";
        public const string Verrechnen = "EinAusVerrechnen";
        public const string MitUnterkategorien = "MitUnterkategorien";
        public const string Ueberschreiten = "UeberschreitenIsGruen";
    }
}
