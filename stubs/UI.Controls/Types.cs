// Stand-in for the program's UI.Controls library (outside code, not in this repository): the dock states, the
// column settings handed to the grid and the dockable details contract, free of WPF types.
using System;
using System.Collections.Generic;
using DevExpress.Data;

namespace Rendazo.UI.Controls
{
    /// <summary>Stored as int in the settings: the numbers must not change.</summary>
    public enum DockStates
    {
        Left,
        Top,
        Right,
        Bottom,
        TabIn,
        TabOut
    }

    public class PropertyGridVisibleEventArgs : EventArgs
    {
        public PropertyGridVisibleEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }

    public interface IDockablePropertyGridViewModel
    {
        DockStates DetailDockSide { get; set; }

        double PropertyGridHeight { get; set; }

        double PropertyGridWidth { get; set; }

        string PropertyGridSettings { get; set; }

        event EventHandler<PropertyGridVisibleEventArgs> PropertyGridVisibleChanged;

        void OnPropertyGridGotFocus(object sender, object args);
    }
}

namespace Rendazo.UI.Controls.Classes
{
    /// <summary>The visible columns of a grid layout, in their order.</summary>
    public class RendazoGridColumnSettings : List<RendazoGridColumnSetting>
    {
    }

    public class RendazoGridColumnSetting
    {
        public string FieldName { get; set; }

        public string Header { get; set; }

        public double Width { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        public int SortIndex { get; set; }
    }
}
