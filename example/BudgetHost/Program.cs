// The host's part for the budget module: seeds an in-memory database, builds the container and a main window with
// an "Ansicht" menu and the "MainRegion", loads the module and activates it; validates and closes it on exit. It
// runs in German, as the program does, and stands in for the bookings and online-center modules.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Rendazo.ApplicationModel;
using Rendazo.ApplicationModel.Contracts;
using Rendazo.ApplicationModel.ModelVisualization;
using Rendazo.ApplicationModel.Services;
using Rendazo.ApplicationModel.ViewToRegionBinding;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Modules.Budgetverwaltung;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.Commands;
using Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.Interfaces;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.PocoEntities.Datenbank;
using Rendazo.Utils.Interfaces;
using Unity;

namespace BudgetHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Sets German for both thread cultures and for WPF element language. string.Format and
            // {0:C} read the thread culture, while WPF bindings format with an element's Language,
            // which is en-US unless overridden. With both set, 2500m shows as "2.500,00 €" in the
            // booking message and in bound cells alike.
            var culture = new CultureInfo("de-DE");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
            var app = new Application();

            // The seeded in-memory unit of work and the two providers go into
            // DataProviderContainer before the container and the module are built.
            var db = new Datenbank();
            Seed(db);
            DataProviderContainer.DefaultUnitOfWork = db;
            DataProviderContainer.Register<IWaehrungsCache>(new WaehrungsCache());
            DataProviderContainer.Register<IBusyStateProvider>(new BusyStateProvider());

            // A text whose last non-blank character is '?' gets Yes and No buttons; any other text
            // gets only OK. The MessageBoxResult is returned as an int: OK is 1, Yes is 6 and No
            // is 7.
            HinweisProvider.Anzeige = text => (int)MessageBox.Show(text, "Hinweis",
                text.TrimEnd().EndsWith("?") ? MessageBoxButton.YesNo : MessageBoxButton.OK);

            var container = new UnityContainer();
            var applicationModel = new ApplicationModel();
            var registry = new ModelVisualizationRegistry();
            var binder = new ViewToRegionBinder(container, registry);
            container.RegisterInstance<IApplicationModel>(applicationModel);
            container.RegisterInstance<IModelVisualizationRegistry>(registry);
            container.RegisterInstance<IViewToRegionBinder>(binder);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            // The popup service is registered under the name "GridColumnChooserDialog", so only a
            // resolve that asks for that name gets this instance.
            container.RegisterInstance<IPopupService>("GridColumnChooserDialog", new PopupService<GridColumnChooserDialog>());

            // The bookings and online-center modules are not here: show which booking they would open.
            Action<Buchung> zeigeBuchung = b => MessageBox.Show(b == null ? "Keine Buchung"
                : string.Format("{0:d}   {1:C}   {2}", b.Buchungsdatum, b.Betrag, b.Textzeile), "Buchung öffnen");
            // Executing the bookings command with a Buchung opens the message below. The message
            // reads "Keine Buchung" for null, or otherwise shows the short German date, the amount
            // as currency and the text line.
            TransactionCommands.ActivateBuchungsverwaltungByBuchung.RegisterCommand(new DelegateCommand<Buchung>(zeigeBuchung));
            // The basket's BuchungID is looked up among the seeded bookings. When no booking
            // matches, FirstOrDefault gives null and the message reads "Keine Buchung".
            PaymentTransactionCommands.OpenOnlinecenterByAusgangskorbCommand.RegisterCommand(new DelegateCommand<Ausgangskorb>(k =>
                zeigeBuchung(db.GetRepository<Buchung>().FirstOrDefault(b => b.BuchungID == k?.BuchungID))));

            var ansicht = new MenuItem { Header = "Ansicht" };
            // Each execution clears the menu before adding the parameter's items, so the Ansicht
            // menu always shows only the items of the latest registration.
            MainCommands.RegisterAnsichtMenuCommand.RegisterCommand(new DelegateCommand<RegisterAnsichtMenuCommandParameter>(p =>
            {
                ansicht.Items.Clear();
                p.RendazoMenuItems.ForEach(item => ansicht.Items.Add(item));
            }));

            var menu = new Menu();
            menu.Items.Add(ansicht);
            // The DockPanel fills its last child, so the menu is docked at the top and the region
            // takes the rest of the window.
            DockPanel.SetDock(menu, Dock.Top);
            var region = new ContentControl();
            // The ContentControl is the region the binder knows by the name "MainRegion".
            binder.RegisterRegion("MainRegion", region);
            var panel = new DockPanel();
            panel.Children.Add(menu);
            panel.Children.Add(region);
            var window = new Window
            {
                Title = "Budget",
                Width = 1200,
                Height = 800,
                Content = panel,
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/MG_MAINICON.ico"))
            };

            // Resolving the concrete module type through Unity fills its constructor from the
            // instances registered above, so every registration must be in place before this call.
            container.Resolve<BudgetverwaltungModule>().Initialize();
            // Module applications are activated only once the window has loaded. Each one in
            // MainModuleApplications gets IsActive set to true.
            window.Loaded += (s, e) => applicationModel.MainModuleApplications.ForEach(m => m.IsActive = true);
            window.Closing += (s, e) =>
            {
                // Validation and OnClose alternate module by module. The first module that fails
                // validation for Close cancels the window's closing and ends the loop there, so
                // later modules are neither validated nor closed.
                foreach (var moduleApplication in applicationModel.MainModuleApplications)
                {
                    if (!moduleApplication.Validate(ValidationReason.Close))
                    {
                        e.Cancel = true;
                        return;
                    }

                    moduleApplication.OnClose();
                }
            };

            // Run shows the window and blocks until the application shuts down.
            app.Run(window);
        }

        /// <summary>
        /// The periods (12 = all, the default), a few categories (one with a subcategory), the home currency, four
        /// months of bookings and one monthly expense budget on the food category and its subcategory.
        /// </summary>
        private static void Seed(IUnitOfWork db)
        {
            // Each tuple holds an ID, a name, the start and the end. The current month runs from
            // day 1 to the day before the next month's first, so a 30-day month ends on day 30.
            // Period 12 has no bounds.
            var zeitraeume = new[]
            {
                Tuple.Create(1, "Aktueller Monat", (DateTime?)Monat(0), (DateTime?)Monat(1).AddDays(-1)),
                Tuple.Create(2, "Vormonat", (DateTime?)Monat(-1), (DateTime?)Monat(0).AddDays(-1)),
                Tuple.Create(3, "Aktuelles Jahr", (DateTime?)new DateTime(DateTime.Today.Year, 1, 1), (DateTime?)new DateTime(DateTime.Today.Year, 12, 31)),
                Tuple.Create(12, "Gesamter Zeitraum", (DateTime?)null, (DateTime?)null)
            };
            foreach (var z in zeitraeume)
            {
                var zeitraum = db.CreateObject<Zeitraum>();
                zeitraum.ZeitraumID = z.Item1;
                zeitraum.Bezeichnung = z.Item2;
                zeitraum.IstBericht = false;
                zeitraum.CalcVon = z.Item3;
                zeitraum.CalcBis = z.Item4;
            }

            // A category with no parent gets a null ParentKategorieID. Restaurant takes
            // Lebensmittel's ID as its parent.
            var einkommen = NeueKategorie(db, "Einkommen", null);
            var lebensmittel = NeueKategorie(db, "Lebensmittel", null);
            var wohnen = NeueKategorie(db, "Wohnen", null);
            var restaurant = NeueKategorie(db, "Restaurant", lebensmittel);
            db.CreateObject<Waehrung>().Kuerzel = "EUR";

            // The loop runs from three months back (i = -3) to the current month (i = 0). Each
            // month gets a salary on day 1, rent on day 3, groceries on day 7 and a dinner on day
            // 13. Groceries are -240 + i*15, that is -285, -270, -255 and -240. With the -45
            // dinner, food totals -330, -315, -300 and -285 against the -300 limit below.
            for (int i = -3; i <= 0; i++)
            {
                NeueBuchung(db, Monat(i), 2500m, "Gehalt", einkommen);
                NeueBuchung(db, Monat(i).AddDays(2), -900m, "Miete", wohnen);
                NeueBuchung(db, Monat(i).AddDays(6), -240m + i * 15, "Wocheneinkauf", lebensmittel);
                NeueBuchung(db, Monat(i).AddDays(12), -45m, "Abendessen", restaurant);
            }

            var budget = db.CreateObject<Budget>();
            budget.Bezeichnung = "Lebensmittel";
            budget.Beschreibung = "Einkauf und Restaurant";
            budget.IntervallEnum = BudgetIntervall.Monat;
            budget.TypEnum = BudgetTyp.Ausgabe;
            budget.UeberschreitenIsGruen = false;
            // One limit detail of -300 starts in the first seeded month, so it covers all four
            // months of bookings.
            var detail = db.CreateObject<BudgetDetail>();
            detail.StartDatum = Monat(-3);
            detail.Typ = (int)BudgetDetailTyp.Limit;
            detail.Betrag = -300m;
            budget.BudgetDetailSet.Add(detail);
            // The assignment is linked from both sides: its Budget is set and it is added to the
            // budget's BudgetZuordnungSet.
            var zuordnung = db.CreateObject<BudgetZuordnung>();
            zuordnung.Kategorie = lebensmittel;
            zuordnung.MitUnterkategorien = true;
            zuordnung.Budget = budget;
            budget.BudgetZuordnungSet.Add(zuordnung);
            // All seeded objects are saved together in one Save at the end.
            db.Save();
        }

        private static DateTime Monat(int offset)
        {
            // Takes the first of the current month and shifts it by whole months, and AddMonths
            // rolls the year. An offset of -3 in January gives October of the year before.
            // Monat(1).AddDays(-1) is the last day of the current month.
            return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(offset);
        }

        private static Kategorie NeueKategorie(IUnitOfWork db, string name, Kategorie parent)
        {
            var kategorie = db.CreateObject<Kategorie>();
            kategorie.Kategoriename = name;
            kategorie.ParentKategorieID = parent?.KategorieID;
            return kategorie;
        }

        private static void NeueBuchung(IUnitOfWork db, DateTime datum, decimal betrag, string text, Kategorie kategorie)
        {
            var buchung = db.CreateObject<Buchung>();
            buchung.Buchungsdatum = datum;
            buchung.Betrag = betrag;
            buchung.Textzeile = text;
            buchung.KategorieID = kategorie.KategorieID;
        }
    }
}
