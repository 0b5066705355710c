// Stand-in for the program's services library (outside code, not in this repository): code of the filter bar view
// and the converter that shows an enum entry by its description.
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Rendazo.MeinGeld.Services.Base.Helper;

namespace Rendazo.MeinGeld.Services.FilterService.FilterBar
{
    public partial class FilterBarView : UserControl
    {
        public FilterBarView()
        {
            InitializeComponent();
        }
    }

    public class EnumTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum entry ? EnumHelper.ConvertEnumToString(entry) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
