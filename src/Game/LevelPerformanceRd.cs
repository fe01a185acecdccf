/*
 * Describes the level_performance record, which stores a star count per level for a player id
 * alongside an id and a timestamp. It is exposed as one shared RecordDescription from GetInstance.
 */
using Velnotra;

namespace Game
{
    public class LevelPerformanceRd : RecordDescription
    {
        public const string RECORD_NAME = "level_performance";
        public const string ID			= "id";
        public const string PLAYER_ID   = "player_id";
        public const string LEVEL		= "level";
        public const string NUM_STARS   = "num_stars";
        public const string TIMESTAMP	= "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new LevelPerformanceRd();


        private LevelPerformanceRd() : base(RECORD_NAME)
        {
            // Only id passes true for the first two flags; level is text while num_stars is an
            // integer.
            AddField(ID,		FieldType.INT,	true,	true,	true);
            AddField(PLAYER_ID, FieldType.INT,  false,	false,	true);
            AddField(LEVEL,		FieldType.TEXT,	false,	false,	true);
            AddField(NUM_STARS,	FieldType.INT,	false,	false,	true);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
