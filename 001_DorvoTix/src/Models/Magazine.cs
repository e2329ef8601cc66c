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
            return "1-END_FIELD-AIR-END_OF_RECORD-\r\n" +
                   "2-END_FIELD-SCC-END_OF_RECORD-\r\n" +
                   "3-END_FIELD-SCR-END_OF_RECORD-\r\n" +
                   "4-END_FIELD-CrLJ-END_OF_RECORD-\r\n" +
                   "5-END_FIELD-CWN-END_OF_RECORD-\r\n" +
                   "6-END_FIELD-CHN-END_OF_RECORD-\r\n" +
                   "7-END_FIELD-ITR-END_OF_RECORD-\r\n" +
                   "8-END_FIELD-GSTL-END_OF_RECORD-\r\n";
        }
    }
}
