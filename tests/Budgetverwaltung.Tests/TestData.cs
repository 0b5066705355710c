/*
 * Gives each test a fresh Datenbank registered as the program's default unit of work, plus helpers
 * that seed categories, bookings, budgets, category assignments and limits through
 * Db.CreateObject. The constructor and Dispose work as a pair: the constructor sets the static
 * DataProviderContainer entries. Dispose clears them again and removes the module and filter
 * Config keys in the Current and User scopes, so nothing carries into the next test. Saving is
 * left to the caller through Db.Save.
 */
using System;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntities.Datenbank;
using Rendazo.Utils.Interfaces;

namespace Budgetverwaltung.Tests
{
    /// <summary>
    /// A Datenbank registered as the default unit of work, with the currency cache and busy state the views
    /// resolve, and small seeding helpers. Dispose takes back the registrations and the settings the module writes.
    /// </summary>
    public class TestData : IDisposable
    {
        /// <summary>
        /// Keys stored under the Budgetverwaltung module; a key missing from this list survives
        /// into the next test.
        /// </summary>
        private static readonly string[] ModuleKeys =
        {
            "DetailDockSide", "IsDetailsVisible", "PropertyGridHeight", "PropertyGridWidth", "AnzeigeIntervall", "CashflowColumnWidth",
            "CashflowDetailHeight", "CashflowNameColumnWidth", "SortName", "SortDirection", "ColumnLayout"
        };

        /// <summary>
        /// Filter keys live under the separate module name "Budget".
        /// </summary>
        private static readonly string[] FilterKeys =
        {
            "ZeitraumFilter", "FreierZeitraumFilter", "NurVerfehlt", "Einnahmen", "Ausgaben", "Einmalbetraege", "NurAktiveZeitraum"
        };

        public TestData()
        {
            // Db's property initializer runs before this body, so the database is already there to
            // register.
            DataProviderContainer.DefaultUnitOfWork = Db;
            DataProviderContainer.Register<IWaehrungsCache>(new WaehrungsCache());
            DataProviderContainer.Register<IBusyStateProvider>(new BusyStateProvider());
        }

        public Datenbank Db { get; } = new Datenbank();

        /// <summary>
        /// Every seeded date lies in 2025, matching the year period of the grid tests.
        /// </summary>
        public static DateTime D(int month, int day) => new DateTime(2025, month, day);

        public Kategorie Kategorie(string name, Kategorie parent = null, bool aktiv = true)
        {
            var kategorie = Db.CreateObject<Kategorie>();
            kategorie.Kategoriename = name;
            // The parent is linked by its KategorieID, so a parent has to be created before its
            // children; top-level categories get null.
            kategorie.ParentKategorieID = parent?.KategorieID;
            kategorie.Aktiv = aktiv;
            return kategorie;
        }

        public Buchung Buchung(Kategorie kategorie, DateTime datum, decimal betrag)
        {
            var buchung = Db.CreateObject<Buchung>();
            buchung.KategorieID = kategorie.KategorieID;
            buchung.Buchungsdatum = datum;
            buchung.Betrag = betrag;
            return buchung;
        }

        public Budget Budget(string name, BudgetTyp typ, BudgetIntervall intervall)
        {
            var budget = Db.CreateObject<Budget>();
            budget.Bezeichnung = name;
            budget.TypEnum = typ;
            budget.IntervallEnum = intervall;
            return budget;
        }

        public void Zuordnung(Budget budget, Kategorie kategorie, bool mitUnterkategorien)
        {
            var zuordnung = Db.CreateObject<BudgetZuordnung>();
            zuordnung.Budget = budget;
            zuordnung.Kategorie = kategorie;
            zuordnung.MitUnterkategorien = mitUnterkategorien;
            // Both sides are wired: the assignment points to its budget, and the budget's set
            // holds the assignment.
            budget.BudgetZuordnungSet.Add(zuordnung);
        }

        public void Limit(Budget budget, DateTime start, decimal betrag)
        {
            var detail = Db.CreateObject<BudgetDetail>();
            detail.StartDatum = start;
            // The detail type is stored as an int.
            detail.Typ = (int)BudgetDetailTyp.Limit;
            detail.Betrag = betrag;
            budget.BudgetDetailSet.Add(detail);
        }

        public void Dispose()
        {
            DataProviderContainer.DefaultUnitOfWork = null;
            DataProviderContainer.Register<IWaehrungsCache>(null);
            DataProviderContainer.Register<IBusyStateProvider>(null);
            // Both scopes are cleared, since the settings may land in either one.
            foreach (var scope in new[] { Config.Scope.Current, Config.Scope.User })
            {
                foreach (var key in ModuleKeys)
                    Config.RemoveProperty(scope, "Budgetverwaltung", key);
                foreach (var key in FilterKeys)
                    Config.RemoveProperty(scope, "Budget", key);
            }
        }
    }
}
