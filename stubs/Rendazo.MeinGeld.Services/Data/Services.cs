// Stand-in for the program's services library (outside code, not in this repository): the licence check, which
// refuses every feature here, and the currency cache that holds the home currency.
using Rendazo.MeinGeld.Services.PocoEntities;

namespace Rendazo.MeinGeld.Services.LicenseAccess
{
    public enum BasicFeatures
    {
        Budget_Prognose,
        Prognoserechnung
    }

    public static class LicenseService
    {
        public static ProduktConfig ProduktConfig { get; } = new ProduktConfig();
    }

    public class ProduktConfig
    {
        public LicenseFeatures Features { get; } = new LicenseFeatures();
    }

    /// <summary>No licence is present here: every feature is refused.</summary>
    public class LicenseFeatures
    {
        public bool IsAllowed(BasicFeatures feature)
        {
            return false;
        }
    }
}

namespace Rendazo.MeinGeld.Services.Interfaces
{
    public interface IWaehrungsCache
    {
        Waehrung Hauswaehrung { get; }
    }

    public class WaehrungsCache : IWaehrungsCache
    {
        public WaehrungsCache(Waehrung hauswaehrung)
        {
            Hauswaehrung = hauswaehrung;
        }

        public Waehrung Hauswaehrung { get; }
    }
}
