/*
 * Describes the consumable_purchase record as one shared RecordDescription. The private
 * constructor registers seven fields in order, then a timestamp field, and GetInstance returns the
 * single instance built during static initialization.
 */
using Velnotra;
namespace Game {
    public class ConsumablePurchaseRd : RecordDescription
    {
        public const string RECORD_NAME   = "consumable_purchase";
        public const string ID            = "id";
        public const string PROFILE_ID    = "profile_id";
        public const string PRODUCT_ID    = "product_id";
        public const string RECEIPT       = "receipt";
        public const string DATE_PURCHASED = "date_purchased";
        public const string HONORED        = "honored";
        public const string DATE_HONORED   = "date_honored";
        public const string TIMESTAMP      = "timestamp";

        /// <summary>
        /// Built once when the class initializes; the private constructor makes this the only
        /// instance.
        /// </summary>
        private static readonly RecordDescription ONLY_INSTANCE = new ConsumablePurchaseRd();

        private ConsumablePurchaseRd() : base(RECORD_NAME)
        {
            // Of these fields, only id passes true for the first two flags; the others pass false
            // for both.
            AddField(ID,            FieldType.INT, true, true, true);
            AddField(PROFILE_ID,    FieldType.INT, false, false, true);
            AddField(PRODUCT_ID,    FieldType.TEXT, false, false, true);
            AddField(RECEIPT,       FieldType.TEXT, false, false, true);
            AddField(DATE_PURCHASED,FieldType.TEXT, false, false, true);
            AddField(HONORED,       FieldType.TEXT, false, false, true);
            // date_honored is the only field in this record registered with its last flag false.
            AddField(DATE_HONORED,  FieldType.TEXT, false, false, false);

            AddTimestampField(TIMESTAMP);
        }

        public static RecordDescription GetInstance()
        {
            return ONLY_INSTANCE;
        }
    }
}
