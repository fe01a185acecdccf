/*
 * Describes the player_profile record, which holds only an id and a timestamp. GetInstance returns
 * the single RecordDescription built at class initialization.
 */
using Velnotra;
namespace Game
{
    public class PlayerProfileRd : RecordDescription
    {
        public const string RECORD_NAME = "player_profile";
        public const string ID			= "id";
        public const string TIMESTAMP	= "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new PlayerProfileRd();


        private PlayerProfileRd() : base(RECORD_NAME)
        {
            // id passes true for every flag.
            AddField(ID,		FieldType.INT,	true,	true,	true);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
