// Stand-in for the program's services library (outside code, not in this repository): the settings with which a
// module sets up the shared bookings grid (filter row, expected bookings, footer, main grid and its columns).
using System;
using System.Collections.Generic;

namespace Rendazo.MeinGeld.Services.Buchungsgrid.Configuration
{
    [Flags]
    public enum GridFunction
    {
        Sort = 1,
        RowHeightChange = 2,
        ColumnConfiguration = 4,
        AutoFilter = 8,
        SelectColumn = 16
    }

    public enum GridColumn
    {
        Buchungsdatum,
        Textzeile,
        Betrag,
        BuchungsBezeichnung,
        Kontobezeichnung,
        KontoIBAN,
        Währung
    }

    public class GridPartConfig
    {
        public bool IsEnable { get; set; }
    }

    public class FooterConfig : GridPartConfig
    {
        public bool ShowSum { get; set; }
    }

    public class MainGridConfig
    {
        public bool IsModule { get; set; }
        public bool ShowContextMenu { get; set; }
        public GridFunction GridFunctions { get; set; }
        public int DefaultRowHeight { get; set; }
        public bool OrderColumnByDefaultColumns { get; set; }
        public List<GridColumn> DefaultColumns { get; set; }
    }

    public class BuchungsgridViewModelConfig
    {
        public bool DisableSelfUpdate { get; set; }
        public bool IsFlatMode { get; set; }
        public GridPartConfig FilterConfig { get; } = new GridPartConfig();
        public GridPartConfig ExpectedGridConfig { get; } = new GridPartConfig();
        public FooterConfig FooterConfig { get; } = new FooterConfig();
        public MainGridConfig MainGridConfig { get; } = new MainGridConfig();
    }
}
