/*
 * Plain holder for one table's summary values, each stored as object without conversion.
 */
namespace DBBuilder
{
    public class SummaryData
    {
        public object TableName { get; set; }

        public object RecordsRead { get; set; }

        public object RecordsAdded { get; set; }

        public object RecordsUpdated { get; set; }

        public object Exceptions { get; set; }

    }
}
