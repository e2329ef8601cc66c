namespace DorvoTix.Models
{
    /// <summary>
    /// A name with its short label, such as a tribunal's.
    /// </summary>
    public class GeneralObj
    {
        public string GOShortName { get; set; }
        public string GOFullName { get; set; }
    }
}
