using Xamarin.Forms;

namespace DorvoTix.Models
{
    /// <summary>
    /// One row of every list: a headline, a headnote of the hit list, a content item or a ledger line.
    /// The (id, text, star, doc id) constructor takes a record's "a:b:c" header as (a, text, c, b).
    /// </summary>
    public class Headnote
    {
        public Headnote()
        {
        }

        public Headnote(string headnoteId, string headnoteText, long starRating, long lfDocId)
        {
            HeadnoteId = headnoteId;
            HeadnoteText = headnoteText;
            StarRating = (int)starRating;
            LFDocId = lfDocId;
        }

        public string HeadnoteId { get; set; }
        public string HeadnoteText { get; set; }
        public long HeadlineId { get; set; }
        public long LFDocId { get; set; }
        /// <summary>
        /// "docId-END_FIELD-link": the full-text tap opens the link for the kinds that are not judgments.
        /// </summary>
        public string LFDocInfo { get; set; }
        public string DocURL { get; set; }
        public long FavoriteId { get; set; }
        public int StarRating { get; set; }
        public Color BackgroundColor { get; set; }
        public Color AmountColor { get; set; }
        public bool ShareVisible { get; set; }
        public bool FavoriteVisible { get; set; }
        public bool FullTextVisible { get; set; }
        public bool ShowInList { get; set; }
        public string PublishDate { get; set; }
        public string FullTextLabel { get; set; }
        /// <summary>
        /// Headlines sets it from the user's font size; rows added without it (a pushed headline) keep
        /// the list's default size.
        /// </summary>
        public double SizeOfFont { get; set; } = 16;
        public string DODText { get; set; }
        public bool DODTextVisible { get; set; }
        public string Frequency { get; set; }
        public string Court { get; set; }
        public string Judge { get; set; }
        public string DOD { get; set; }
        public string ReportedIn { get; set; }
        public bool ReportLineVisible { get; set; }
        public string Citation { get; set; }
        public bool CitationVisible { get; set; }
        public string JalvaNoDocIdLine { get; set; }
        public string PageNumber { get; set; }
        public bool Star1 { get; set; }
        public bool Star2 { get; set; }
        public bool Star3 { get; set; }
        public bool Star4 { get; set; }
        public bool Star5 { get; set; }
        public bool Star6 { get; set; }
        public bool Star7 { get; set; }
        public bool Star8 { get; set; }
        public bool Star9 { get; set; }
        public bool Star10 { get; set; }
        public bool StarGray1 { get; set; }
        public bool StarGray2 { get; set; }
        public bool StarGray3 { get; set; }
        public bool StarGray4 { get; set; }
        public bool StarGray5 { get; set; }
        public bool StarGray6 { get; set; }
        public bool StarGray7 { get; set; }
        public bool StarGray8 { get; set; }
        public bool StarGray9 { get; set; }
        public bool StarGray10 { get; set; }
    }
}
