using System;
using Common.Notification;
using Common.Utils;
using Velnotra;

namespace Game
{
	/// <summary>
	/// Marks the single purchase row that matches this receipt as honored, switching its flag from
	/// "N" to "Y" and setting date_honored.
	/// </summary>
	public class HonorConsumablePurchaseCommand : DatabaseCommand
	{
		[Inject]
		public string receipt { set; get; }
		
		[Inject]
		public IEncryption encryption { get; set; }		

		protected override void Execute (Connection conn)
		{
			string sql = string.Format("SELECT product_id, honored FROM consumable_purchase WHERE receipt='{0}' AND profile_id=0", 
				EscapeSql(this.receipt));
			string encryptedHonored = null;
			QueryReader reader = conn.ExecuteQuery(sql);
			if (reader.Read())
			{	
				encryptedHonored = reader.GetString(1);
				if (string.IsNullOrEmpty(encryptedHonored))
				{
					NotificationSystem.GetInstance().Post("PersistentDataTampered");
					return;
				}
			}
			else
			{
				// It means that this consumable purchase was already honored.
				// Example: it is being honored right from the Purchase Service (e.g. Facebook),
				//  while the system is checking if there are unhonored purchases.
				return;
			}
			// A second row with the same receipt is treated as tampering, and nothing gets
			// updated.
			if (reader.Read())
			{
				// There should be only one record at this point.
				NotificationSystem.GetInstance().Post("PersistentDataTampered");
				return;
			}
			this.HonorPurchase(conn, encryptedHonored);
		}
		
		
		private void HonorPurchase (Connection conn, string encryptedHonored)
		{
			string honored = ConsumablePurchaseUtils.Decrypt(this.encryption, 
					encryptedHonored, this.receipt);
			// A null result from a failed decryption also fails this check.
			if (!"N".Equals(honored))
			{
				// It means that this consumable purchase was already honored
				// Or the data has been tampered.
				NotificationSystem.GetInstance().Post("PersistentDataTampered");
				return;
			}
			string encryptedHonoredProperty = 
					ConsumablePurchaseUtils.Encrypt(this.encryption, 
					"Y", this.receipt);
			DateTime dateNow = DateTime.Now.ToUniversalTime();
			string now = Record.GetCurrentTimestamp();
	
			string updateHonored = string.Format ("UPDATE consumable_purchase SET honored='{0}', date_honored='{1}', timestamp='{2}' WHERE receipt='{3}' AND profile_id=0", 
				encryptedHonoredProperty, dateNow.ToString(), 
				now, EscapeSql(this.receipt));
			conn.ExecuteNonQuery(updateHonored);
		}
	}
}
