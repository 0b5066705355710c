// Stand-in for the DevExpress grid library (outside code, not in this repository): the enums and the column width
// type the module uses, free of WPF types so that the tests can load them.
using System;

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

    public struct GridColumnWidth : IEquatable<GridColumnWidth>
    {
        public GridColumnWidth(double value, GridColumnUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }

        public GridColumnUnitType UnitType { get; }

        public static implicit operator GridColumnWidth(double pixels) => new GridColumnWidth(pixels, GridColumnUnitType.Pixel);

        public static bool operator ==(GridColumnWidth left, GridColumnWidth right) => left.Equals(right);

        public static bool operator !=(GridColumnWidth left, GridColumnWidth right) => !left.Equals(right);

        public bool Equals(GridColumnWidth other) => Value.Equals(other.Value) && UnitType == other.UnitType;

        public override bool Equals(object obj) => obj is GridColumnWidth other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode() ^ (int)UnitType;
    }
}
