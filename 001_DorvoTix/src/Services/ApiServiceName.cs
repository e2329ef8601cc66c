/*
 * Names five API services, valued 0 for Search through 4 for Print.
 */
namespace DorvoTix.Services
{
    public enum ApiServiceName
    {
        Search,
        Hitlist,
        Security,
        Headlines,
        Print
    }
}
