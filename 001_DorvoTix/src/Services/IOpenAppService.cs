/*
 * Declares three launches; only Launch returns a bool, and the other two return nothing.
 */
namespace DorvoTix.Services
{
    public interface IOpenAppService
    {
        bool Launch(string stringUri);
        void LaunchFileManager();
        void LaunchPlayStore(string strUri);
    }
}
