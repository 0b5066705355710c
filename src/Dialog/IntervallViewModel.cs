/*
 * Edits the interval, the type and the dated detail entries (limit or forecast amounts) of a
 * budget for the budget dialog. SetData loads a Budget while interval handling is suspended. After
 * loading, an edit to any detail row marks the model dirty and keeps an empty IsNew placeholder
 * row in the list. A changed StartDatum is realigned to the selected interval. Changing the
 * interval realigns a single row, or replaces several rows with one fresh initial row after the
 * user confirms a hint. A refused change is rolled back. Toggling IsReadOnly can add or remove the
 * placeholder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Rendazo.MeinGeld.Services.Base;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.BudgetHelper;
using Rendazo.MeinGeld.Services.Hinweise;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.BaseClasses;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    public class IntervallViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Re-entrancy guard for SetStartDate. Assigning StartDatum there can raise
        /// PropertyChanged, whose handler calls SetStartDate again; while the flag is set, that
        /// nested call returns at once.
        /// </summary>
        private bool _setStartDate;

        public IntervallViewModel(bool addRowOnReadOnlyChanged)
        {
            _addRowOnReadOnlyChanged = addRowOnReadOnlyChanged;
            DetailViewModels = new ObservableCollection<BudgetDetailViewModel>();
            // The field starts false, so this runs the setter. With row handling enabled it calls
            // DeleteNewRow on the still empty list, which removes nothing.
            IsReadOnly = true;
            RemoveDetailCommand = new DelegateCommand<BudgetDetailViewModel>(RemoveDetail_Execute);
        }

        private readonly bool _addRowOnReadOnlyChanged;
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
                    // Only with this option does the placeholder row follow the mode: it is
                    // removed when switching to read-only and appended when switching to editable.
                    if (_addRowOnReadOnlyChanged)
                    {
                        if (_isReadOnly)
                        {
                            DeleteNewRow();
                        }
                        else
                        {
                            AddNewRow();
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }

        public bool IsDirty { get; set; }

        public DelegateCommand<BudgetDetailViewModel> RemoveDetailCommand { get; set; }

        /// <summary>
        /// While true, interval changes realign or reset the rows. SetData clears it during
        /// loading, so the loaded interval is taken as is.
        /// </summary>
        private bool _init = true;
        
        /// <summary>
        /// Starting value before any data is loaded.
        /// </summary>
        private BudgetIntervall _selectedBudgetIntervall = BudgetIntervall.alleHalbeJahre;
        public BudgetIntervall SelectedBudgetIntervall
        {
            get
            {
                return _selectedBudgetIntervall;
            }
            set
            {
                if (value != _selectedBudgetIntervall)
                {
                    // The new value is stored before handling it, because AddInitialRow reads
                    // SelectedBudgetIntervall and must already see the new interval.
                    var origValue = _selectedBudgetIntervall;
                    _selectedBudgetIntervall = value;

                    if (!HandleIntervallChanged(value))
                    {
                        if (Application.Current?.Dispatcher != null)
                        {
                            // The rollback is deferred to ContextIdle priority, so the restored
                            // value and its notification arrive after the current binding update
                            // has finished. Until then the getter still returns the refused value.
                            // Without a dispatcher the value is restored at once.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                _selectedBudgetIntervall = origValue;
                                OnPropertyChanged();
                            }), DispatcherPriority.ContextIdle, null);
                        }
                        else
                        {
                            _selectedBudgetIntervall = origValue;
                            OnPropertyChanged();
                        }
                        return;
                    }

                    OnPropertyChanged();
                    // Only an accepted change marks the model dirty.
                    IsDirty = true;
                }
            }
        }

        private BudgetTyp _selectedBudgetTyp = BudgetTyp.Ausgeblendet;
        public BudgetTyp SelectedBudgetTyp
        {
            get
            {
                return _selectedBudgetTyp;
            }
            set
            {
                if (value != _selectedBudgetTyp)
                {
                    _selectedBudgetTyp = value;
                    OnPropertyChanged();
                    IsDirty = true;
                }
            }
        }

        public ObservableCollection<BudgetDetailViewModel> DetailViewModels { get; set; }
        
        private BudgetDetailViewModel _selectedItem;
        public BudgetDetailViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Creates the first real entry: a Limit of 0 starting today, aligned to the start of the
        /// current interval. IsNew is false, so it counts as a real row for validation and interval
        /// handling. The change handler is attached only after the alignment, so building the row
        /// neither marks the model dirty nor adds a placeholder.
        /// </summary>
        public void AddInitialRow()
        {
            var budgetDetail = new BudgetDetailViewModel()
            {
                StartDatum = DateUtil.Today,
                BudgetDetailTyp = BudgetDetailTyp.Limit,
                Betrag = 0,
                IsFirst = true
            };
            
            SetStartDate(budgetDetail, SelectedBudgetIntervall);

            budgetDetail.IsNew = false;
            budgetDetail.PropertyChanged += OnBudgetDetailViewModel_PropertyChanged;
            DetailViewModels.Add(budgetDetail);
            SelectedItem = budgetDetail;
        }
        
        /// <summary>
        /// The placeholder is skipped, and checking stops at the first invalid row. An empty list
        /// counts as valid.
        /// </summary>
        public bool Validate()
        {
            foreach (var detailViewModel in DetailViewModels.Where(b=>!b.IsNew))
            {
                if (!detailViewModel.Validate())
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Replaces all rows with the budget's details, which also drops any placeholder. Stored
        /// amounts are shown without sign, and a missing amount becomes 0. A missing Typ or
        /// StartDatum makes the Value access throw. Handlers are attached after the values are set,
        /// so loading realigns nothing.
        /// </summary>
        public void SetData(Budget budget)
        {
            _init = false;
            DetailViewModels.Clear();

            foreach (var budgetDetail in budget.BudgetDetailSet)
            {
                var budgetDetailVm = new BudgetDetailViewModel()
                {
                    Betrag = Math.Abs(budgetDetail.Betrag.GetValueOrDefault()),
                    BudgetDetailTyp = (BudgetDetailTyp)budgetDetail.Typ.Value,
                    StartDatum = budgetDetail.StartDatum.Value,
                };

                budgetDetailVm.PropertyChanged += OnBudgetDetailViewModel_PropertyChanged;
                DetailViewModels.Add(budgetDetailVm);
            }

            // With _init cleared, this only stores the interval; it neither realigns rows nor
            // shows the hint.
            SelectedBudgetIntervall = budget.IntervallEnum;
            SelectedBudgetTyp = budget.TypEnum;

            // The interval and type setters just marked the model dirty; loading must not count as
            // an edit.
            IsDirty = false;
            _init = true;
        }

        private void RemoveDetail_Execute(BudgetDetailViewModel obj)
        {
            // Detached so the removed row no longer marks the model dirty or triggers new
            // placeholder rows.
            obj.PropertyChanged -= OnBudgetDetailViewModel_PropertyChanged;
            DetailViewModels.Remove(obj);
            IsDirty = true;
        }

        /// <summary>
        /// Removes the first IsNew row, if any. The selection is cleared first when it points at
        /// that row, so SelectedItem never refers to a row that is gone.
        /// </summary>
        private void DeleteNewRow()
        {
            BudgetDetailViewModel budgetDetailViewModel = null;
            foreach (var detailViewModel in DetailViewModels)
            {
                if (detailViewModel.IsNew)
                {
                    budgetDetailViewModel = detailViewModel;
                    break;
                }
            }

            if (budgetDetailViewModel != null)
            {
                if (SelectedItem == budgetDetailViewModel)
                {
                    SelectedItem = null;
                }

                DetailViewModels.Remove(budgetDetailViewModel);
            }
        }

        /// <summary>
        /// Only alle6Wochen and igegAllgemeinBudget pass the last row's StartDatum to the helper as
        /// a reference; that row may be the one being aligned. Forecast rows start on the day after
        /// GetEndOfIntervall. All other types start at GetFirstOfIntervall. Either way the date
        /// comes from the row's current StartDatum, which must have a value.
        /// </summary>
        private void SetStartDate(BudgetDetailViewModel budgetDetail, BudgetIntervall selectedBudgetIntervall)
        {
            if (_setStartDate)
            {
                return;
            }

            try
            {
                _setStartDate = true;
                DateTime? lastStartDatum = null;
                if ((selectedBudgetIntervall == BudgetIntervall.alle6Wochen ||
                     selectedBudgetIntervall == BudgetIntervall.igegAllgemeinBudget) && DetailViewModels.Any())
                {
                    lastStartDatum = DetailViewModels.Last().StartDatum;
                }


                if (budgetDetail.BudgetDetailTyp == BudgetDetailTyp.Prognose)
                {
                    budgetDetail.StartDatum =
                        BudgetIntervallHelper.GetEndOfIntervall(budgetDetail.StartDatum.Value,
                                                                selectedBudgetIntervall, lastStartDatum).AddDays(1);
                }
                else
                {
                    budgetDetail.StartDatum =
                        BudgetIntervallHelper.GetFirstOfIntervall(budgetDetail.StartDatum.Value,
                                                                  selectedBudgetIntervall, lastStartDatum);
                }
            }
            finally
            {
                // Reset in finally so an exception from the helper does not leave later alignments
                // blocked.
                _setStartDate = false;
            }
        }

        /// <summary>
        /// Returns whether the new interval is accepted. With no rows or during SetData it is
        /// accepted unchanged. The hint is asked only when more than one real row exists.
        /// </summary>
        private bool HandleIntervallChanged(BudgetIntervall budgetIntervall)
        {
            if (!DetailViewModels.Any() || !_init)
            {
                return true;
            }
            
            // The empty IsNew placeholder row is no entry, so it is neither counted nor aligned.
            var rows = DetailViewModels.Where(d => !d.IsNew).ToList();
            // One real row is kept and only its start date is realigned to the new interval.
            if (rows.Count == 1)
            {
                SetStartDate(rows.First(), budgetIntervall);
            }
            else if (rows.Count > 1)
            {
                // With several rows the user must confirm; only a Yes proceeds, and then
                // all rows are replaced by one fresh initial row.
                if (ShowHBudgetInverallAenderungHint() != DialogResult.Yes)
                {
                    return false;
                }

                // Clearing also drops the placeholder; AddInitialRow then uses the already stored
                // new interval.
                DetailViewModels.Clear();

                AddInitialRow();
            }

            return true;
        }
        
        /// <summary>
        /// Returns the user's answer to the interval-change hint. A derived class can override it
        /// to supply the answer without showing the hint.
        /// </summary>
        protected virtual int ShowHBudgetInverallAenderungHint()
        {
            return HinweisProvider.Show(HinweisKonstanten.HBudgetInverallAenderung);
        }

        /// <summary>
        /// Any property change on a tracked row marks the model dirty and ensures a placeholder
        /// exists. Only a StartDatum change is realigned, and the guard in SetStartDate stops the
        /// assignment it makes from looping.
        /// </summary>
        private void OnBudgetDetailViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
            AddNewRow();
            if (e.PropertyName == "StartDatum")
            {
                var budgetDetailViewModel = sender as BudgetDetailViewModel;
                if (budgetDetailViewModel != null)
                {
                    SetStartDate(budgetDetailViewModel, SelectedBudgetIntervall);
                }
            }
        }

        /// <summary>
        /// Keeps at most one placeholder: nothing is added while any IsNew row exists. The new row
        /// is selected and then tracked, so its own initial values do not trigger the handler.
        /// </summary>
        private void AddNewRow()
        {
            if (DetailViewModels.Any(a => a.IsNew))
            {
                return;
            }

            var budgetDetail = new BudgetDetailViewModel()
                               {
                                   Betrag = 0,
                                   BudgetDetailTyp = BudgetDetailTyp.Limit,
                                   IsNew = true
                               };
            DetailViewModels.Add(budgetDetail);
            SelectedItem = budgetDetail;
            budgetDetail.PropertyChanged += OnBudgetDetailViewModel_PropertyChanged;
        }
    }
}
