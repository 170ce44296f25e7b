namespace CsvCount_ES
{
    /// <summary>
    /// The item document stored in Elasticsearch.
    /// </summary>
    public class Item
    {
        public string ItemID { get; set; }

        /// <summary>
        /// Stored as ESItemAccess.NullValue when there is none.
        /// </summary>
        public string DuplicationID { get; set; }
    }
}
