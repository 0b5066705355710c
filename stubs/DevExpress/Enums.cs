// Stand-in for the grid library (outside code, not in this repository): the enums and the column width
// type the module uses, free of WPF types so that the tests can load them.
namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        String,
        Object
    }

    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }
}

namespace DevExpress.Xpf.Grid
{
    public enum GridColumnUnitType
    {
        Pixel,
        Star
    }

    public enum FixedStyle
    {
        None,
        Left
    }

    public struct GridColumnWidth
    {
        public GridColumnWidth(double value, GridColumnUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }

        public GridColumnUnitType UnitType { get; }

        public static implicit operator GridColumnWidth(double pixels) => new GridColumnWidth(pixels, GridColumnUnitType.Pixel);

        public static bool operator ==(GridColumnWidth left, GridColumnWidth right) => left.Value.Equals(right.Value) && left.UnitType == right.UnitType;

        public static bool operator !=(GridColumnWidth left, GridColumnWidth right) => !(left == right);

        public override bool Equals(object obj) => obj is GridColumnWidth other && this == other;

        public override int GetHashCode() => Value.GetHashCode() ^ (int)UnitType;
    }
}
