/*
 * Describes the shop_item_tree record. Each row links a text id and a state to a player id and a
 * parent id, with a notify_on_load text field, an id and a timestamp. A single shared instance
 * comes from GetInstance.
 */
using Velnotra;
namespace Game {
	public class ShopItemTreeRd : RecordDescription
	{
		public const string RECORD_NAME = "shop_item_tree";
		public const string ID			= "id";
		public const string PLAYER_ID   = "player_id";
		public const string PARENT_ID	= "parent_id";
		public const string TEXT_ID		= "text_id";
		public const string STATE		= "state";
		public const string NOTIFY_ON_LOAD = "notify_on_load";
		public const string TIMESTAMP	= "timestamp";


        private static readonly RecordDescription ONLY_INSTANCE = new ShopItemTreeRd();


        private ShopItemTreeRd() : base(RECORD_NAME)
        {
            AddField(ID,		FieldType.INT,	 true,	true,	true);
            AddField(PLAYER_ID, FieldType.INT,  false,	false,	true);
            // parent_id passes false as its last flag, unlike the other fields in this record.
            AddField(PARENT_ID, FieldType.INT,  false,	false,	false);
            AddField(TEXT_ID,	FieldType.TEXT,	false,	false,	true);
            AddField(STATE,		FieldType.TEXT,	false,	false,	true);
			// notify_on_load is the only field in these descriptions given a sixth argument, "Y".
			AddField(NOTIFY_ON_LOAD,FieldType.TEXT, false,	false,	true, "Y");

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
	}
}
