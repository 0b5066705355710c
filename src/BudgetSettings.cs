/*
 * Exposes the Budgetverwaltung module's stored view preferences as typed properties backed by
 * Config. Each getter reads one named key for Module and passes a fixed default along with the
 * read. Each setter writes the value back under Config.Scope.Current. Enum settings are stored as
 * their int values and cast back on read, so the stored numbers depend on the enum's numeric
 * values rather than on the member names.
 */
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.MeinGeld.Services.Configurations;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung
{
    public class BudgetSettings : SettingsBase
    {
        #region ctor
        public BudgetSettings()
            : base("Budgetverwaltung")
        {
        }
        #endregion

        #region interface

        /// <summary>
        /// Stored as the int value of DockStates, with DockStates.Right as the default, so a stored
        /// number that matches no member still casts without error.
        /// </summary>
        public DockStates DetailDockSide
        {
            get
            {
                return (DockStates)Config.GetIntProperty(Module, "DetailDockSide", (int)DockStates.Right);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "DetailDockSide", (int)value);
            }
        }

        public bool IsDetailsVisible
        {
            get
            {
                return Config.GetBoolProperty(Module, "IsDetailsVisible", true);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "IsDetailsVisible", value);
            }
        }

        /// <summary>
        /// The default is 0.25, and the setter accepts any double, since no range is checked here.
        /// </summary>
        public double PropertyGridHeight
        {
            get
            {
                return Config.GetDoubleProperty(Module, "PropertyGridHeight", 0.25);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "PropertyGridHeight", value);
            }
        }

        /// <summary>
        /// The default is 0.25 and it pairs with PropertyGridHeight; this class does nothing to
        /// link the two values.
        /// </summary>
        public double PropertyGridWidth
        {
            get
            {
                return Config.GetDoubleProperty(Module, "PropertyGridWidth", 0.25);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "PropertyGridWidth", value);
            }
        }

        /// <summary>
        /// Stored as an int like DetailDockSide, with BudgetIntervall.Monat as the default.
        /// </summary>
        public BudgetIntervall AnzeigeIntervall
        {
            get
            {
                return (BudgetIntervall)Config.GetIntProperty(Module, "AnzeigeIntervall", (int)BudgetIntervall.Monat);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "AnzeigeIntervall", (int)value);
            }
        }

        /// <summary>
        /// The cashflow sizes are plain ints with defaults of 160, 180 and 200, and the setters do
        /// not check them.
        /// </summary>
        public int CashflowColumnWidth
        {
            get
            {
                return Config.GetIntProperty(Module, "CashflowColumnWidth", 160);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "CashflowColumnWidth", value);
            }
        }

        public int CashflowDetailHeight
        {
            get
            {
                return Config.GetIntProperty(Module, "CashflowDetailHeight", 180);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "CashflowDetailHeight", value);
            }
        }

        public int CashflowNameColumnWidth
        {
            get
            {
                return Config.GetIntProperty(Module, "CashflowNameColumnWidth", 200);
            }
            set
            {
                Config.SetProperty(Config.Scope.Current, Module, "CashflowNameColumnWidth", value);
            }
        }
        #endregion
    }
}
