/*
 * Describes one column of the budget grid: header text, bound field, position, sort, resize and
 * fixed settings, width, a date range and the bookings (Buchung) that fall into it. Only Width
 * reports changes, in two steps: first through the ColumnWithChanged callback with the new numeric
 * width, then through property change notification. The other properties are plain auto-properties
 * and notify nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Rendazo.MeinGeld.Services.PocoEntities;
using Rendazo.Utils.Classes.BaseClasses;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using DevExpress.XtraGrid;

namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Classes
{
    /// <summary>
    /// Budget-Grid Spalten-Definition
    /// </summary>
    [DebuggerDisplay("BudgetColumn: {Headername}-{Fieldname}-{Index}")]
    public class BudgetColumn : NotifyPropertyChanged
    {
        /// <summary>
        /// Defaults for every column: bound, not resizable, not sortable, not fixed, 160 pixels
        /// wide and shown as a Soll/Ist column.
        /// </summary>
        public BudgetColumn()
        {
            Unbound = UnboundColumnType.Bound;

            AllowResizing = DefaultBoolean.False;
            AllowSorting = DefaultBoolean.False;
            SortMode = ColumnSortMode.Default;
            Fixed = FixedStyle.None;

            // Setting Width here also goes through the setter, but no handler can be attached yet,
            // so only the property change notification is raised.
            Width = new GridColumnWidth(160, GridColumnUnitType.Pixel);
            SollIstColumn = true;
        }

        public string Headername { get; set; }
        public string Fieldname { get; set; }
        public int Index { get; set; }
        public ColumnSortMode SortMode { get; set; }
        public DefaultBoolean AllowSorting { get; set; }
        public DefaultBoolean AllowResizing { get; set; }
        public UnboundColumnType Unbound { get; set; }
        public FixedStyle Fixed { get; set; }
        public object Key { get; set; }
        public string SortKey { get; set; }

        private GridColumnWidth _width;
        public GridColumnWidth Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Reassigning an equal width raises neither the callback nor a notification.
                if (_width != value)
                {
                    _width = value;
                    // Passes only the numeric part of the width, so a handler receives 160 for a
                    // 160-pixel width, without the unit.
                    ColumnWithChanged?.Invoke(this, value.Value);
                    OnPropertyChanged();
                }
            }
        }
        public bool SollIstColumn { get; set; }

        public event ColumnWithChangedCallback ColumnWithChanged;

        public DateTime DatumVon { get; set; }

        public DateTime DatumBis { get; set; }

        public List<Buchung> Buchungen { get; set; }
    }

    /// <summary>
    /// Signature of the width callback: the column that changed and its new width value.
    /// </summary>
    public delegate void ColumnWithChangedCallback(BudgetColumn sender, double newColumnWith);
}
