/*
 * Describes player_profile_properties, where each row stores one text key and value against a
 * profile id, plus an id and a timestamp. It is exposed as a single shared RecordDescription from
 * GetInstance.
 */
using Velnotra;

namespace Game {
	public class PlayerProfilePropertiesRd : RecordDescription
	{
		public const string RECORD_NAME = "player_profile_properties";
		public const string ID			= "id";
		public const string PROFILE_ID  = "profile_id";
		public const string KEY			= "key";
		public const string VALUE		= "value";
		public const string TIMESTAMP	= "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new PlayerProfilePropertiesRd();


        private PlayerProfilePropertiesRd() : base(RECORD_NAME)
        {
            AddField(ID,		FieldType.INT,	true,	true,	true);
            AddField(PROFILE_ID, FieldType.INT,  false,	false,	true);
            AddField(KEY,		FieldType.TEXT,	false,	false,	true);
            // value is the only field here registered with its last flag false.
            AddField(VALUE,		FieldType.TEXT,	false,	false,	false);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
	}
}
