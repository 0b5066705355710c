/*
 * Keeps a flat list of category items, shown as a tree with tri-state checkboxes, and keeps their
 * tick states and MitUnterkategorie flags consistent when the user toggles one. A toggle arrives
 * through CheckChangedCommand. It applies the check-state rules first (children, then siblings,
 * then ancestors) and the MitUnterkategorie rules second, then marks the model dirty and raises
 * CategoryChanged. In the check state, true is an explicit tick, false is unticked, and null marks
 * an item whose selection comes from its parent. SetData loads a budget's assignments into the
 * same list, and UpdateTree rebuilds that list from scratch. Every helper queries Categories, so
 * all parent, child and sibling lookups depend on the list's current contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.MeinGeld.Services.Base.Enums;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.MeinGeld.Services.SharedUI.ViewModel;
using Rendazo.Utils.Classes.BaseClasses;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Dialog
{
    public class CategoryViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Raised after each toggle the command handles, once IsDirty is already true; SetData does
        /// not raise it.
        /// </summary>
        public EventHandler<EventArgs> CategoryChanged;

        private bool _isReadOnly;
        /// <summary>
        /// Raises PropertyChanged only on a real change; the constructor sets it to true, so a new
        /// instance starts read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (value != _isReadOnly)
                {
                    _isReadOnly = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected rows of the Tree
        /// </summary>
        public IEnumerable<CategoryItemViewModel> SelectedRows
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the flag for dirty
        /// </summary>
        public bool IsDirty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the categories for the tree
        /// </summary>
        public ObservableCollection<CategoryItemViewModel> Categories
        {
            get;
            set;
        }

        public DelegateCommand<object> CheckChangedCommand
        {
            get;
            set;
        }

        public CategoryViewModel(IEnumerable<Kategorie> kategories)
        {
            // The collection must exist before UpdateTree runs, because UpdateTree clears and
            // refills it.
            CheckChangedCommand = new DelegateCommand<object>(CheckChanged_Execute);
            Categories = new ObservableCollection<CategoryItemViewModel>();

            //Kategorietree vorbereiten
            UpdateTree(kategories);

            IsReadOnly = true;
        }

        private void CheckChanged_Execute(object obj)
        {
            // Any other parameter, including null, is ignored, so IsDirty stays as it is and
            // CategoryChanged is not raised.
            if (!(obj is CategoryItemViewModel viewModel))
            {
                return;
            }

            // Check states are settled before the MitUnterkategorie pass, because that pass reads
            // the final IsChecked values, including any null set by the sibling collapse.
            HandleCheckChanged(viewModel);

            HandleMitUnterkategorien(viewModel);
            IsDirty = true;

            CategoryChanged?.Invoke(this, new EventArgs());
        }

        #region Handle WithSubCategory

        private void HandleMitUnterkategorien(CategoryItemViewModel viewModel)
        {
            // An unticked item clears the flag on its subtree and up its ancestors; any other
            // state (true or null) sets the flag on its subtree and climbs while ancestors'
            // descendants are all null.
            if (viewModel.IsChecked == false)
            {
                viewModel.MitUnterkategorie = false;
                HandleChildMitUnterkategorien(viewModel, false);
                HandleSilbingMitUnterkategorien(viewModel);
                HandleParentMitUnterkategorien(viewModel);
            }
            else if (viewModel.IsChecked != false)
            {
                viewModel.MitUnterkategorie = true;
                HandleChildMitUnterkategorien(viewModel, true);
                HandleParentMitUnterkategorienPositive(viewModel);
            }
        }

        private void HandleSilbingMitUnterkategorien(CategoryItemViewModel viewModel)
        {
            // Only siblings that have children are touched. One whose direct children are all null
            // gets the flag set; the rest keep theirs.
            foreach (var categoryItemViewModel in GetSiblingsByKategorie(viewModel))
            {
                var children = GetChildren(categoryItemViewModel);

                if (children.Any())
                {
                    if (children.All(c => c.IsChecked.HasValue == false))
                    {
                        categoryItemViewModel.MitUnterkategorie = true;
                    }
                }
            }
        }

        private void HandleChildMitUnterkategorien(CategoryItemViewModel viewModel, bool state)
        {
            // GetAllChildren already returns every descendant, so the recursion sets deeper nodes
            // more than once; the result is the same state across the whole subtree.
            foreach (var vm in GetAllChildren(viewModel))
            {
                vm.MitUnterkategorie = state;
                HandleChildMitUnterkategorien(vm, state);
            }
        }

        private void HandleParentMitUnterkategorien(CategoryItemViewModel viewModel)
        {
            var parent = GetParent(viewModel);

            if (parent != null)
            {
                // The climb goes on while some descendant of the current parent is false, and
                // stops at the first ancestor with no false descendant, or at the root.
                if (GetAllChildren(parent).Any(c => c.IsChecked == false))
                {
                    parent.MitUnterkategorie = false;
                    HandleParentMitUnterkategorien(parent);
                }
            }
        }

        private void HandleParentMitUnterkategorienPositive(CategoryItemViewModel viewModel)
        {
            var parent = GetParent(viewModel);

            if (parent != null)
            {
                // A single explicit true or false descendant stops this climb.
                if (GetAllChildren(parent).All(c => c.IsChecked.HasValue == false))
                {
                    parent.MitUnterkategorie = true;
                    HandleParentMitUnterkategorienPositive(parent);
                }
            }
        }

        #endregion Handle WithSubCategory

        #region Hanlder Checker

        private void HandleCheckChanged(CategoryItemViewModel viewModel)
        {
            // Only an item with a definite state and at least one child category pushes that state
            // down.
            if (viewModel.IsChecked.HasValue && viewModel.Kategorie.ChildKategorieSet.Any())
            {
                HandleChildCheckChanged(viewModel); //Alle Childs als null markieren.
            }

            HandleSilbingCheckChanged(viewModel); //Alle gleichentrigen Prüfen, ggf. Parent setzen
            HandleParentCheckChanged(viewModel); //Wenn verändert, dann eine Eigenschaft ungleich null ttstzen.
        }

        private void HandleChildCheckChanged(CategoryItemViewModel viewModel)
        {
            // A ticked item passes null to its children and an unticked one passes false. Each
            // child then recurses with its new value, so the whole subtree ends up the same:
            // ticking A with child B and grandchild C gives B = null and C = null.
            var state = viewModel.IsChecked != true ? viewModel.IsChecked : null as bool?;

            if (viewModel.Kategorie.ChildKategorieSet != null && viewModel.Kategorie.ChildKategorieSet.Any())
            {
                // Children are found through the entity's ChildKategorieSet and matched to items
                // by KategorieID; a category without an item is skipped along with its subtree.
                foreach (Kategorie item in viewModel.Kategorie.ChildKategorieSet)
                {
                    var kategorieViewModel = GetKategorieExtByKategorie(item);
                    if (kategorieViewModel != null)
                    {
                        kategorieViewModel.IsChecked = state;
                        HandleChildCheckChanged(kategorieViewModel);
                    }
                }
            }
        }

        private void HandleSilbingCheckChanged(CategoryItemViewModel viewModel)
        {
            var siblings = GetSiblingsByKategorie(viewModel);

            if (viewModel.IsChecked == false)
            {
                // Siblings that were inherited (null) become explicit ticks, so they stay selected
                // once the parent no longer covers the unticked item.
                foreach (CategoryItemViewModel cz in siblings.Where(k => k.IsChecked.HasValue == false))
                {
                    cz.IsChecked = true;
                }
            }
            else if (viewModel.IsChecked == true)
            {
                var parent = GetParent(viewModel);

                if (siblings.Any())
                {
                    // When every sibling is ticked and the parent is true or null, the group
                    // collapses to null so that the parent alone carries the selection. Example:
                    // under a true parent P, Y was unticked, which made X true; ticking Y again
                    // sets both X and Y back to null. An item with no siblings stays true.
                    if (siblings.All(k => k.IsChecked == true))
                    {
                        if (parent.IsChecked != false)
                        {
                            viewModel.IsChecked = null;
                            foreach (CategoryItemViewModel cz in siblings)
                            {
                                cz.IsChecked = null;
                            }
                        }
                    }
                }
            }
        }

        private void HandleParentCheckChanged(CategoryItemViewModel viewModel)
        {
            var parent = GetParent(viewModel);

            if (parent != null)
            {
                if (viewModel.IsChecked == false)
                {
                    // Only unticking beneath a parent that is not already false needs any work
                    // upward.
                    if (parent.IsChecked != false)
                    {
                        HandleParentUncheck(parent);
                    }
                }
                // A null here, including one just set by the sibling step, lets the parent try to
                // absorb its children in turn.
                if (viewModel.IsChecked == null)
                {
                    HandleParentCheck(parent);
                }
            }
        }

        private void HandleParentCheck(CategoryItemViewModel parent)
        {
            // An unticked parent stops the walk, including the checks on its ancestors.
            if (parent.IsChecked == false)
            {
                return;
            }

            var children = GetChildren(parent);

            // When none of the direct children is false, they all become null, and the same test
            // repeats on each ancestor, so a collapse can cascade several levels.
            if (children.All(c => c.IsChecked != false))
            {
                foreach (CategoryItemViewModel item in children)
                {
                    item.IsChecked = null;
                }
            }

            var grandParent = GetParent(parent);

            if (grandParent != null)
            {
                HandleParentCheck(grandParent);
            }
        }

        private void HandleParentUncheck(CategoryItemViewModel parent)
        {
            // The recursion passes GetParent's result without checking it, so this test ends the
            // climb at the root.
            if (parent != null)
            {
                if (parent.IsChecked != true)
                {
                    // Unticking a child under an inherited parent turns the implicit selection
                    // into explicit ticks on the parent and its siblings. The recursive call goes
                    // on up the chain and stops at the first ancestor that is already true.
                    parent.IsChecked = true;
                    foreach (CategoryItemViewModel item in GetSiblingsByKategorie(parent))
                    {
                        item.IsChecked = true;
                    }

                    HandleParentUncheck(GetParent(parent));
                }
            }
        }

        #endregion Hanlder Checker

        #region Handeling Helper

        private IEnumerable<CategoryItemViewModel> GetAllChildren(CategoryItemViewModel kat)
        {
            // Nested-set range test that returns all descendants, not just direct children.
            // Example: a parent at (1,8) with children (2,5) and (6,7) and a grandchild (3,4)
            // yields all three.
            return Categories.Where(k => k.TrieCodeLeftID > kat.TrieCodeLeftID
                                         && k.TrieCodeRightID < kat.TrieCodeRightID);
        }

        private IEnumerable<CategoryItemViewModel> GetChildren(CategoryItemViewModel kat)
        {
            // Direct children only, matched by ParentId.
            return Categories.Where(k => k.ParentId == kat.Id);
        }

        private IEnumerable<CategoryItemViewModel> GetSiblingsByKategorie(CategoryItemViewModel kategorie)
        {
            // Items with a null ParentId never count as siblings, so top-level items have none;
            // the item itself is excluded by Id.
            return Categories.Where(k => k.ParentId != null
                                         && k.ParentId == kategorie.ParentId
                                         && k.Id != kategorie.Id);
        }

        private CategoryItemViewModel GetParent(CategoryItemViewModel viewModel)
        {
            // Returns null when no item has the requested Id, as happens for a top-level item
            // whose parent is not in Categories.
            return Categories.FirstOrDefault(k => k.Id == viewModel.ParentId);
        }

        /// <summary>
        /// Holt die KategorieExt anhand der übergebenen Kategorie, dazu wurde die ID benutzt.
        /// </summary>
        /// <param name="kategory"></param>
        /// <returns></returns>
        private CategoryItemViewModel GetKategorieExtByKategorie(Kategorie kategory)
        {
            return Categories.FirstOrDefault(k => k.Id == kategory.KategorieID);
        }

        #endregion Handling

        /// <summary>
        /// Löscht alle Checkboxen
        /// </summary>
        private void Clear()
        {
            // Only items not already cleared are touched; afterwards every item is false, with
            // MitUnterkategorie false.
            foreach (CategoryItemViewModel item in Categories.Where(k => k.IsChecked != false || k.MitUnterkategorie))
            {
                item.IsChecked = false;
                item.MitUnterkategorie = false;
            }
        }

        private bool _lockUpdates;
        /// <summary>
        /// SetData sets this to true for its whole run and resets it in a finally block, so
        /// observers see the flag drop again even if loading throws.
        /// </summary>
        public bool LockUpdates
        {
            get => _lockUpdates;
            set
            {
                if (value != _lockUpdates)
                {
                    _lockUpdates = value;
                    OnPropertyChanged();
                }
            }
        }

        public void SetData(Budget budget, IActiveEntities<Kategorie> kategorien)
        {
            LockUpdates = true;
            try
            {
                Clear();

                // Entferne inaktive Datensätze, die nicht bereits in der Budgetzuordnung vorkommen.
                IEnumerable<BudgetZuordnung> budgetZuordnungsInactive = budget.BudgetZuordnungSet.Where(z => z.Kategorie.Aktiv == false);
                // ToList copies the matches first, because removing from Categories while
                // enumerating the live query would throw.
                foreach (CategoryItemViewModel datensatzikv in Categories.Where(c => c.Kategorie.Aktiv == false).ToList())
                {
                    Categories.Remove(datensatzikv);
                }

                // Setze Füge Inaktive Budgetzuordnungsdatensätze hinzu.
                if (budgetZuordnungsInactive.Any())
                {
                    // The query over budget.BudgetZuordnungSet is evaluated here and is unaffected
                    // by the removals. UpdateTree then rebuilds Categories, passing each inactive
                    // assignment's KategorieID, with -1 where it is null.
                    UpdateTree(kategorien, budgetZuordnungsInactive.Select(i => i.KategorieID ?? -1));
                }

                var selectedkategorien = new List<CategoryItemViewModel>();
                foreach (BudgetZuordnung zuordnung in budget.BudgetZuordnungSet)
                {
                    // Assignments whose category has no item in Categories are skipped and are not
                    // selected.
                    CategoryItemViewModel kategorie = Categories.FirstOrDefault(k => k.Kategorie.KategorieID == zuordnung.KategorieID);
                    if (kategorie != null)
                    {
                        selectedkategorien.Add(kategorie);

                        //Markiert Zeile im CategoryLookup"
                        kategorie.IsChecked = true;
                        // A null MitUnterkategorien counts as false.
                        kategorie.MitUnterkategorie = zuordnung.MitUnterkategorien.GetValueOrDefault();

                        if (kategorie.MitUnterkategorie)
                        {
                            // The ticked item's subtree becomes null. Unlike the command path, no
                            // sibling or ancestor rules run here, so two sibling assignments stay
                            // explicitly true instead of collapsing.
                            HandleChildCheckChanged(kategorie);
                        }
                    }
                }

                //Markiert Zeile im CategoryLookup"
                SelectedRows = selectedkategorien;
                // Loading is not a user edit, so IsDirty is reset even though check states
                // changed.
                IsDirty = false;
            }
            finally
            {
                LockUpdates = false;
            }
        }

        /// <summary>
        /// Setzt den TreeView zurück, wird ein ausgedauntes, inaktive Kategeorien uausgeschlossen.
        /// </summary>
        /// <param name="kategories"></param>
        /// <param name="inactive"></param>
        public void UpdateTree(IEnumerable<Kategorie> kategories, IEnumerable<int> inactive = null)
        {
            // All earlier items are removed first, so the list holds only what the factory
            // returns.
            Categories.Clear();
            var categoryItemFactory = new CategoryItemFactory(kategories, true);
            Categories.AddRange(categoryItemFactory.GetCategoryItemsByBaum(CategoryTrees.Alle, false, true, inactive));
        }
    }
}
