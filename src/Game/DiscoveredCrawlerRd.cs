/*
 * Describes the discovered_crawler record, which links a player id to a text unit id alongside an
 * id and a timestamp. The private constructor registers the fields, and GetInstance hands out the
 * one static instance.
 */
using Velnotra;

namespace Game
{
    public class DiscoveredCrawlerRd : RecordDescription
    {
        public const string RECORD_NAME = "discovered_crawler";
        public const string ID = "id";
        public const string PLAYER_ID = "player_id";
        public const string UNIT_ID = "unit_id";
        public const string TIMESTAMP = "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new DiscoveredCrawlerRd();


        private DiscoveredCrawlerRd() : base(RECORD_NAME)
        {
            // id is the only field here passing true for the first two flags.
            AddField(ID,		FieldType.INT,	true,	true,	true);
            AddField(PLAYER_ID,	FieldType.INT,	false,	false,	true);
            AddField(UNIT_ID,	FieldType.TEXT,	false,	false,	true);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
