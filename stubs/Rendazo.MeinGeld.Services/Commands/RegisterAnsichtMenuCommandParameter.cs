// Stand-in for the program's services library (outside code, not in this repository): what a module hands to
// RegisterAnsichtMenuCommand, the menu entries it puts into the view menu.
using System.Collections.Generic;
using Rendazo.UI.Controls;

namespace Rendazo.MeinGeld.Services.Commands
{
    public class RegisterAnsichtMenuCommandParameter
    {
        /// <summary>The host here does not need the owner of the entries.</summary>
        public RegisterAnsichtMenuCommandParameter(object owner)
        {
        }

        public List<RendazoMenuItem> RendazoMenuItems { get; set; }
    }
}
