// Stand-in for the program's services library (outside code, not in this repository): remembers a dialog's size in
// the settings under a key, with a default size.
using System.Windows;
using Rendazo.MeinGeld.Services.Configurations;

namespace Rendazo.MeinGeld.Services.BaseClasses
{
    public class PopupSizeManager
    {
        private readonly string _key;
        private readonly double _width;
        private readonly double _height;

        public PopupSizeManager(string key, double width, double height)
        {
            _key = key;
            _width = width;
            _height = height;
        }

        public Size GetWindowSize()
        {
            return new Size(Config.GetDoubleProperty(_key, "Width", _width), Config.GetDoubleProperty(_key, "Height", _height));
        }

        public void SetWindowSize(Size size)
        {
            Config.SetProperty(Config.Scope.User, _key, "Width", size.Width);
            Config.SetProperty(Config.Scope.User, _key, "Height", size.Height);
        }
    }
}
