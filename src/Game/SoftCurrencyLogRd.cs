/*
 * Describes the soft_currency_log record. Each row stores a profile id, an action, an integer
 * value and an actor description, with the usual id and timestamp. GetInstance returns the one
 * instance.
 */
using Velnotra;
namespace Game
{
    public class SoftCurrencyLogRd : RecordDescription
    {
        public const string RECORD_NAME = "soft_currency_log";
        public const string ID			= "id";
        public const string PROFILE_ID  = "profile_id";
        public const string ACTION		= "action";
        public const string VALUE		= "value";
        public const string ACTOR_DESC  = "actor_desc";
        public const string TIMESTAMP	= "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new SoftCurrencyLogRd();


        private SoftCurrencyLogRd() : base(RECORD_NAME)
        {
            AddField(ID,		FieldType.INT,	true,	true,	true);
            AddField(PROFILE_ID, FieldType.INT,  false,	false,	true);
            // The action is a TEXT column, although SoftCurrencyLogData holds it as a
            // SoftCurrencyAction.
            AddField(ACTION,	FieldType.TEXT,	false,	false,	true);
            AddField(VALUE,		FieldType.INT,	false,	false,	true);
            AddField(ACTOR_DESC,FieldType.TEXT,	false,	false,	true);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
