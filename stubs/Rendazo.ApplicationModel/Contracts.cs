// Stand-in for the host's application model (outside code, not in this repository): why a module is validated.
namespace Rendazo.ApplicationModel.Contracts
{
    public enum ValidationReason
    {
        Deactivate,
        Close
    }
}
