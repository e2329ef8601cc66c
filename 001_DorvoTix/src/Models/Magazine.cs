namespace DorvoTix.Models
{
    /// <summary>
    /// A law journal that citation search offers.
    /// </summary>
    public class Magazine
    {
        public int MagazineId { get; set; }
        public string MagazineName { get; set; }

        /// <summary>
        /// The journals bundled with the app, as the server sends them: "id-END_FIELD-name" records,
        /// each ending "-END_OF_RECORD-\r\n".
        /// </summary>
        public string GetMagazineInitData()
        {
            return "1-END_FIELD-CLT-END_OF_RECORD-\r\n" +
                   "2-END_FIELD-CrLR-END_OF_RECORD-\r\n" +
                   "3-END_FIELD-RCR-END_OF_RECORD-\r\n" +
                   "4-END_FIELD-SLR-END_OF_RECORD-\r\n" +
                   "5-END_FIELD-SCJ-END_OF_RECORD-\r\n" +
                   "6-END_FIELD-JLR-END_OF_RECORD-\r\n";
        }
    }
}
