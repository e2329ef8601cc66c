/*
 * Declares an internal class with no members but an empty parameterless constructor.
 */
namespace DorvoTix.Models
{
    class Test
    {
        public Test()
        {
        }
    }
}
