/*
 * Reads and writes the budget module's filter settings through Config under the module key
 * "Budget", with one property per setting. Getters fall back to a default when nothing is stored,
 * and setters write to user scope; nothing is cached, so each access goes to Config.
 */
using Rendazo.MeinGeld.Services.Configurations;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Model
{
    public class FilterPersistence
    {
        /// <summary>
        /// Module key shared by every setting, so all of them live in one section of the
        /// configuration.
        /// </summary>
        private const string Module = "Budget";

        public int ZeitraumFilter
        {
            // Stored ID of the selected period filter, 12 when none is stored.
            get { return Config.GetIntProperty(Module, "ZeitraumFilter", 12); }
            set { Config.SetProperty(Config.Scope.User, Module, "ZeitraumFilter", value); }
        }

        public int FreierZeitraumFilter
        {
            // Stored ID of the last report-type (free) period, -1 when none is stored.
            get { return Config.GetIntProperty(Module, "FreierZeitraumFilter", -1); }
            set { Config.SetProperty(Config.Scope.User, Module, "FreierZeitraumFilter", value); }
        }

        public bool NurVerfehlt
        {
            // Defaults to false. The type and amount switches below default to true, so all
            // budgets show at first.
            get { return Config.GetBoolProperty(Module, "NurVerfehlt", false); }
            set { Config.SetProperty(Config.Scope.User, Module, "NurVerfehlt", value); }
        }

        public bool Einnahmen
        {
            get { return Config.GetBoolProperty(Module, "Einnahmen", true); }
            set { Config.SetProperty(Config.Scope.User, Module, "Einnahmen", value); }
        }

        public bool Ausgaben
        {
            get { return Config.GetBoolProperty(Module, "Ausgaben", true); }
            set { Config.SetProperty(Config.Scope.User, Module, "Ausgaben", value); }
        }

        public bool Einmalbetraege
        {
            get { return Config.GetBoolProperty(Module, "Einmalbetraege", true); }
            set { Config.SetProperty(Config.Scope.User, Module, "Einmalbetraege", value); }
        }

        public bool NurAktiveZeitraum
        {
            get { return Config.GetBoolProperty(Module, "NurAktiveZeitraum", true); }
            set { Config.SetProperty(Config.Scope.User, Module, "NurAktiveZeitraum", value); }
        }
    }
}
