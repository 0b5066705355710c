/*
 * Holds the three budget options edited in the budget dialog's settings, together with a read-only
 * switch and a license check for the forecast option. Each option setter raises a notification and
 * marks the model dirty only when the value actually changes. SetData copies the options from a
 * Budget and then clears IsDirty, because those setters have just set it.
 */
using Rendazo.MeinGeld.Services.LicenseAccess;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    public class SettingsViewModel : NotifyPropertyChanged
    {
        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                if (value != _isReadOnly)
                {
                    _isReadOnly = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsDirty { get; set; }

        public SettingsViewModel()
        {
            // The field starts false, so this assignment goes through the setter and raises a
            // notification.
            IsReadOnly = true;
        }

        private bool _einAusVerrechnen;
        public bool EinAusVerrechnen
        {
            get { return _einAusVerrechnen; }
            set
            {
                if (value != _einAusVerrechnen)
                {
                    _einAusVerrechnen = value;
                    OnPropertyChanged();
                    IsDirty = true;
                }
            }
        }

        private bool _prognoseBeruecksichtigen;
        public bool PrognoseBeruecksichtigen
        {
            get { return _prognoseBeruecksichtigen; }
            set
            {
                if (value != _prognoseBeruecksichtigen)
                {
                    _prognoseBeruecksichtigen = value;
                    OnPropertyChanged();
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Read from the license configuration on every access; no change notification is raised
        /// for it.
        /// </summary>
        public bool BudgetPrognoseEnabled
        {
            get
            {
                return LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Budget_Prognose);
            }
        }

        /// <summary>
        /// Defaults to true, the same value SetData derives when UeberschreitenIsGruen is missing.
        /// </summary>
        private bool _istLimit = true;
        public bool IstLimit
        {
            get { return _istLimit; }
            set
            {
                if (value != _istLimit)
                {
                    _istLimit = value;
                    OnPropertyChanged();
                    IsDirty = true;
                }
            }
        }

        public void SetData(Budget selectedItems)
        {
            // Inverted flag: UeberschreitenIsGruen true gives IstLimit false, while false or null
            // gives true.
            IstLimit = !(selectedItems.UeberschreitenIsGruen ?? false);
            EinAusVerrechnen = selectedItems.EinAusVerrechnen ?? false;
            // Missing values fall back differently: EinAusVerrechnen to false, but
            // PrognoseBeruecksichtigen to true.
            PrognoseBeruecksichtigen = selectedItems.PrognoseBeruecksichtigen ?? true;
            // Reset last, because each setter above marks the model dirty whenever the loaded
            // value differs.
            IsDirty = false;
        }
    }
}
