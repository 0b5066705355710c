namespace Rendazo.MeinGeld.Modules.Budgetverwaltung.Interface
{
    /// <summary>
    /// The budget screen's view; the module registers it, no members are called.
    /// </summary>
    public interface IBudgetverwaltungView
    {
    }
}
