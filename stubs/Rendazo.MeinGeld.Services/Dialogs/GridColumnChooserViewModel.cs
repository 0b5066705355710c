// Stand-in for the program's services library (outside code, not in this repository): the column chooser of a grid;
// it edits a copy of each column's visibility and hands the choice to the columns only on OK.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Rendazo.MeinGeld.Services.Base.BaseViewModel;
using Rendazo.MeinGeld.Services.BaseClasses;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.MeinGeld.Services.Dialogs.GridColumnChooserDialog
{
    public class GridColumnChooserViewModel : DialogBaseViewModel
    {
        /// <summary>The module passes false for the option; this dialog offers the visibility only.</summary>
        public GridColumnChooserViewModel(IEnumerable<GridSettingItemV2> columns, bool option)
        {
            Columns = columns.OrderBy(c => c.Index).Select(c => new GridColumnChoice(c)).ToList();
        }

        public List<GridColumnChoice> Columns { get; }

        public override void Ok_Execute(Window window)
        {
            foreach (var choice in Columns)
                choice.Column.Visible = choice.Visible;
            base.Ok_Execute(window);
        }
    }

    public class GridColumnChoice : NotifyPropertyChanged
    {
        private bool _visible;

        public GridColumnChoice(GridSettingItemV2 column)
        {
            Column = column;
            _visible = column.Visible;
        }

        public GridSettingItemV2 Column { get; }

        public string Header => Column.Header;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (value == _visible) return;
                _visible = value;
                OnPropertyChanged();
            }
        }
    }
}
