/*
 * Inserts one consumable purchase row for profile 0 inside the transaction that DatabaseCommand
 * opens. The product id and the honored flag are each stored encrypted together with the receipt,
 * so a later decrypt can check them against the row's receipt column.
 */
using System;
using Common.Notification;
using Velnotra;
using Common.Utils;

namespace Game
{
	public class AddConsumablePurchaseCommand : DatabaseCommand
	{
		[Inject]
		public ConsumablePurchaseData data { set; get; }
		
		[Inject]
		public IEncryption encryption { get; set; }
		
		private Record record = new Record(ConsumablePurchaseRd.GetInstance());

		protected override void Execute (Connection conn)
		{
			this.record.ClearAll();
			this.record.SetValue("profile_id", 0);
				
			string encryptedProductId = ConsumablePurchaseUtils.Encrypt(this.encryption, 
					this.data.ProductId, this.data.Receipt);
			this.record.SetValue("product_id", encryptedProductId);
					
			this.record.SetValue("receipt", this.data.Receipt);
			
			DateTime dateNow = DateTime.Now.ToUniversalTime();
			this.record.SetValue("date_purchased", dateNow.ToString());
			
			// The flag starts as an encrypted "N". The unhonored scan and the honor step both
			// decrypt it and act only on "N".
			string initialHonoredValue = ConsumablePurchaseUtils.Encrypt(this.encryption, 
				        "N", this.data.Receipt);
			this.record.SetValue("honored", 
					initialHonoredValue);
			
			this.record.Insert(conn);
		}
	}
}
