// Stand-in for the host's application model (outside code, not in this repository): the program's window types; the
// host window shows its content above an OK / Abbrechen bar running the DataContext's OkCommand / CancelCommand.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Rendazo.ApplicationModel.Controls
{
    public class WindowExt : Window
    {
    }

    public class WindowExtHost : WindowExt
    {
        private static readonly ControlTemplate HostTemplate = CreateTemplate();

        public WindowExtHost()
        {
            Template = HostTemplate;
        }

        private static ControlTemplate CreateTemplate()
        {
            var bar = new FrameworkElementFactory(typeof(StackPanel));
            bar.SetValue(DockPanel.DockProperty, Dock.Bottom);
            bar.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            bar.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            bar.AppendChild(CreateButton("OK", "OkCommand"));
            bar.AppendChild(CreateButton("Abbrechen", "CancelCommand"));

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(MarginProperty, new Thickness(6));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(bar);
            dock.AppendChild(content);

            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(dock);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, SystemColors.ControlBrush);
            border.AppendChild(adorner);

            return new ControlTemplate(typeof(Window)) { VisualTree = border };
        }

        private static FrameworkElementFactory CreateButton(string text, string commandPath)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(MinWidthProperty, 80.0);
            button.SetValue(MarginProperty, new Thickness(6));
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            button.SetBinding(Button.CommandParameterProperty, new Binding { RelativeSource = RelativeSource.TemplatedParent });
            return button;
        }
    }
}
