// Stand-in for the host's application model (outside code, not in this repository): shows a view model in a modal
// window of a given type, with title, icon, sizes and an action on closing.
using System;
using System.Windows;
using System.Windows.Media;

namespace Rendazo.ApplicationModel.Services
{
    public interface IPopupService
    {
        bool? ShowViewModelInDialog(object viewModel, PopupArgs args);

        Size GetActualWindowSize();
    }

    public class PopupArgs
    {
        public PopupArgs(string title)
        {
            Title = title;
        }

        public string Title { get; }

        public bool CanResize { get; set; }

        public ImageSource Icon { get; set; }

        /// <summary>
        /// Null: the window takes the size of its content.
        /// </summary>
        public Size? WindowSize { get; set; }

        public Size? MinSize { get; set; }

        public Action<IPopupService> ClosingAction { get; set; }
    }

    public class PopupService<T> : IPopupService where T : Window, new()
    {
        private Window _window;

        public bool? ShowViewModelInDialog(object viewModel, PopupArgs args)
        {
            var window = new T
            {
                DataContext = viewModel,
                Title = args.Title,
                ResizeMode = args.CanResize ? ResizeMode.CanResize : ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            if (args.Icon != null)
            {
                window.Icon = args.Icon;
            }

            if (args.WindowSize.HasValue)
            {
                window.Width = args.WindowSize.Value.Width;
                window.Height = args.WindowSize.Value.Height;
            }
            else
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }

            if (args.MinSize.HasValue)
            {
                window.MinWidth = args.MinSize.Value.Width;
                window.MinHeight = args.MinSize.Value.Height;
            }

            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }

            if (args.ClosingAction != null)
            {
                window.Closing += (s, e) => args.ClosingAction(this);
            }

            _window = window;
            return window.ShowDialog();
        }

        /// <summary>
        /// The size of the window shown last (Size.Empty before any).
        /// </summary>
        public Size GetActualWindowSize()
        {
            return _window == null ? Size.Empty : new Size(_window.ActualWidth, _window.ActualHeight);
        }
    }
}
