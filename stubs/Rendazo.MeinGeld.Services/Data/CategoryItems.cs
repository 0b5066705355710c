// Stand-in for the program's shared category tree (outside code, not in this repository): one tickable item per
// category, built parents before children with nested-set bounds from a depth-first walk.
using System.Collections.Generic;
using System.Linq;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.SharedUI.ViewModel
{
    public enum CategoryTrees
    {
        Alle
    }

    public class CategoryItemViewModel : NotifyPropertyChanged
    {
        private bool? _isChecked = false;
        private bool _mitUnterkategorie;

        public int Id { get; set; }
        public int? ParentId { get; set; }
        public Kategorie Kategorie { get; set; }
        public int TrieCodeLeftID { get; set; }
        public int TrieCodeRightID { get; set; }

        /// <summary>Null: covered by the ticked parent.</summary>
        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked)
                    return;
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        public bool MitUnterkategorie
        {
            get => _mitUnterkategorie;
            set
            {
                if (value == _mitUnterkategorie)
                    return;
                _mitUnterkategorie = value;
                OnPropertyChanged();
            }
        }
    }

    public class CategoryItemFactory
    {
        private readonly List<Kategorie> _kategorien;
        private readonly bool _nurAktive;

        /// <param name="nurAktive">true: only the active categories (plus the inactive ones asked for).</param>
        public CategoryItemFactory(IEnumerable<Kategorie> kategorien, bool nurAktive)
        {
            _kategorien = kategorien.ToList();
            _nurAktive = nurAktive;
        }

        /// <param name="isChecked">The tick every item starts with.</param>
        /// <param name="sortiert">true: siblings by name, else in the order given.</param>
        /// <param name="inactive">Ids of inactive categories to include all the same.</param>
        public IEnumerable<CategoryItemViewModel> GetCategoryItemsByBaum(CategoryTrees baum, bool isChecked, bool sortiert, IEnumerable<int> inactive)
        {
            var inactiveIds = inactive?.ToList() ?? new List<int>();
            var kategorien = _kategorien.Where(k => !_nurAktive || k.Aktiv || inactiveIds.Contains(k.KategorieID)).ToList();
            var items = new List<CategoryItemViewModel>();
            var counter = 0;

            // parentId is the item the walk came from, so an item lifted to the top level, because its parent is
            // not in the tree, gets none: it is a top-level item in full.
            void Walk(IEnumerable<Kategorie> level, int? parentId)
            {
                foreach (var kategorie in sortiert ? level.OrderBy(k => k.Kategoriename) : level)
                {
                    var item = new CategoryItemViewModel
                    {
                        Id = kategorie.KategorieID,
                        ParentId = parentId,
                        Kategorie = kategorie,
                        IsChecked = isChecked,
                        TrieCodeLeftID = ++counter
                    };
                    items.Add(item);
                    Walk(kategorien.Where(k => k.ParentKategorieID == kategorie.KategorieID), kategorie.KategorieID);
                    item.TrieCodeRightID = ++counter;
                }
            }

            Walk(kategorien.Where(k => k.ParentKategorieID == null || kategorien.All(p => p.KategorieID != k.ParentKategorieID)), null);
            return items;
        }
    }
}
