// Temporary declarations of helper "data"'s types until its branch is merged; to be dropped then.
namespace Rendazo.MeinGeld.DatabaseAccess.UnitOfWorkInterfaces
{
    public interface IUnitOfWork
    {
    }

    public static class DataProviderContainer
    {
        public static IUnitOfWork DefaultUnitOfWork { get; set; }
    }
}

namespace Rendazo.MeinGeld.Services.Configurations
{
    public static class Config
    {
        public enum Scope { Current, User }

        public static double GetDoubleProperty(string module, string key, double defaultValue) => defaultValue;

        public static void SetProperty(Scope scope, string module, string key, object value)
        {
        }
    }
}
