/*
 * Pairs a search text with a details string and compares instances only by search text.
 */
using System.Collections.Generic;

namespace DorvoTix.Models
{
    public class QueryText : IEqualityComparer<QueryText>
    {
        public string SearchText { get; set; }
        public string SearchDetails { get; set; }
        public QueryText()
        {
        }
        public QueryText(string qText, string qDate)
        {
            SearchText = qText;
            SearchDetails = qDate;
        }

        /// <summary>
        /// Returns false if either side is null, even both; SearchDetails is ignored.
        /// </summary>
        public bool Equals(QueryText x, QueryText y)
        {
            if (x == null || y == null) return false;
            return x.SearchText == y.SearchText;
        }

        /// <summary>
        /// Hashes a null object or a null SearchText to 0.
        /// </summary>
        public int GetHashCode(QueryText obj)
        {
            return obj?.SearchText?.GetHashCode() ?? 0;
        }
    }
}
