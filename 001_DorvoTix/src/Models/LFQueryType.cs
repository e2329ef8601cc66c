/*
 * Declares ten query kinds: Default is 1 and the rest count up to Important at 10.
 */
namespace DorvoTix.Models
{
    public enum LfQueryType
    {
        Default = 1,
        Main, Docid, Citation,
        Section, CaseFurther, SupremeTracker,
        Label, New, Important
    }
}
