/*
 * Describes the db_info record, which holds an id, a version text and a timestamp, as one shared
 * RecordDescription returned by GetInstance.
 */
using Velnotra;

namespace Game
{
    public class DbInfoRd : RecordDescription
    {
        public const string RECORD_NAME = "db_info";
        public const string ID          = "id";
        public const string VERSION     = "version";
        public const string TIMESTAMP   = "timestamp";

        private static readonly RecordDescription ONLY_INSTANCE = new DbInfoRd();


        private DbInfoRd() : base(RECORD_NAME)
        {
            AddField(ID,        FieldType.INT, true, true, true);
            AddField(VERSION,   FieldType.TEXT, false, false, true);
            // Unlike the other descriptions, timestamp is added here as a plain TEXT field rather
            // than through AddTimestampField.
            AddField(TIMESTAMP, FieldType.TEXT, false, false, true);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
