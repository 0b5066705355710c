// Stand-in for the program's services library (outside code, not in this repository): an action a view model keeps
// for its next activation.
using System;

namespace Rendazo.MeinGeld.Services
{
    public class StoreActionInfo
    {
        public StoreActionInfo(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }
}
