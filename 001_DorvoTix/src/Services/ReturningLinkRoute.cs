/*
 * Names five return routes, valued 0 to 4 in declared order.
 */
namespace DorvoTix.Services
{
    public enum ReturningLinkRoute
    {
        URL,
        FAVORITE,
        HOME,
        PACKAGE,
        HEADLINES
    }
}
