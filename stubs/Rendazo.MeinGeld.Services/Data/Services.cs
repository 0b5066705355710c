// Stand-in for the program's services library (outside code, not in this repository): the licence check, which
// refuses every feature here, and the currency cache that finds the home currency.
using System.Linq;
using Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces;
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

    /// <summary>The home currency is the first currency stored in the default unit of work.</summary>
    public class WaehrungsCache : IWaehrungsCache
    {
        public Waehrung Hauswaehrung => DataProviderContainer.DefaultUnitOfWork?.GetRepository<Waehrung>().FirstOrDefault();
    }
}
