/*
 * Logging contract; GameInstaller binds it to AppLogger as one shared object.
 */
namespace NorsaVio.Services
{
    public interface IAppLogger
    {
        void Log(string message);
    }
}
