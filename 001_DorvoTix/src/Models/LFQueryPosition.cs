/*
 * Declares five navigation positions, numbered from 1, so zero matches no name.
 */
namespace DorvoTix.Models
{
    public enum LFQueryPosition
    {
        Current = 1,
        First = 2,
        Previous = 3,
        Next = 4,
        Last = 5
    }
}
