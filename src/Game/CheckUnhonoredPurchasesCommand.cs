/*
 * Scans profile 0's consumable purchases that have no honored date. For the first row whose flag
 * decrypts to "N" and whose product id decrypts, it posts a RequestHonorPurchase notification and
 * stops. Rows whose flag or product id fails to decrypt, or whose flag is not "N", are collected
 * as tampered. The finally block stamps those rows with a date_honored, so later scans skip them,
 * even when the loop returns early or throws. At most one honor request is posted per run.
 */
using System;
using System.Globalization;
using Common.Notification;
using Common.Utils;
using Velnotra;

namespace Game
{
	public class CheckUnhonoredPurchasesCommand : DatabaseCommand
	{
		/// <summary>
		/// Filled by IsUnhonored and RequestHonorPurchase, and emptied at the start of Execute and
		/// after invalidation.
		/// </summary>
		private SimpleList<string> tamperedIds = new SimpleList<string>();
		
		[Inject]
		public IEncryption encryption { get; set; }

		protected override void Execute (Connection conn)
		{
			tamperedIds.Clear();
			
			try
			{
				string sql = "SELECT id, product_id, receipt, honored FROM consumable_purchase WHERE date_honored IS NULL AND profile_id=0";
				
				QueryReader reader = conn.ExecuteQuery(sql);
				while (reader.Read())
				{
					string id = reader.GetString(0);
					string encryptedProductId = reader.GetString(1);
					string receipt = reader.GetString(2);
					string encryptedHonored = reader.GetString(3);
					
					if (this.IsUnhonored(encryptedHonored, receipt, id))
					{
						if (this.RequestHonorPurchase(encryptedProductId, receipt, id))
						{
							// Only one purchase is requested per run; the remaining rows wait for
							// a later run.
							return;
						}
					}
				}
			}
			finally
			{
				this.InvalidateTamperedRecords(conn);	
			}
		}
		
		private bool RequestHonorPurchase(string encryptedProductId, string receipt, string id)
		{
			string productId = ConsumablePurchaseUtils.Decrypt(this.encryption, 
					encryptedProductId, receipt);
			if (productId == null)
			{
				this.tamperedIds.Add(id);
				return false;
			}
			else
			{
				NotificationInstance notification = NotificationSystem.GetInstance().Start(
						"RequestHonorPurchase");
				notification.AddParameter("ProductId", productId);
				notification.AddParameter("Receipt", receipt);
				NotificationSystem.GetInstance().Post(notification);
				return true;
			}
		}
		
		private bool IsUnhonored(string encryptedHonored, string receipt, string id)
		{
			string honored = ConsumablePurchaseUtils.Decrypt(this.encryption, 
					encryptedHonored, receipt);
			if (honored == null)
			{
				this.tamperedIds.Add(id);
				return false;
			}
			// A flag that decrypts to anything other than "N", for example "Y", while date_honored
			// is still empty is treated as tampered.
			if (!"N".Equals(honored))
			{
				this.tamperedIds.Add(id);
				return false;
			}
			return true;
		}
		
		
		private void InvalidateTamperedRecords(Connection conn)
		{
			if (tamperedIds.Count == 0)
			{
				return;
			}
			DateTime dateNow = DateTime.Now.ToUniversalTime();
			string dateNowStr = dateNow.ToString();
			
			for (int i = 0; i < tamperedIds.Count; ++i)
			{
				long recordId;
				// Ids that don't parse as integers are skipped, so only numbers go into the
				// unquoted id of the UPDATE.
				if (!long.TryParse(tamperedIds[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out recordId))
				{
					continue;
				}
				string sql = string.Format("UPDATE consumable_purchase SET date_honored='{0}' WHERE id={1}", 
					EscapeSql(dateNowStr), recordId.ToString(CultureInfo.InvariantCulture));
				conn.ExecuteNonQuery(sql);	
			}
			tamperedIds.Clear();
		}
	}
}
