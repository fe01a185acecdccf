/*
 * Reads a string player property for profile 0 into the result wrapper. When the key is in the
 * encrypted set, the value is decrypted with that key. If decryption fails, the result is null and
 * PersistentDataTampered is posted.
 */
using System;
using Common.Notification;
using Common.Utils;
using Velnotra;

namespace Game
{
	public class GetPlayerPropertyCommand : DatabaseCommand
	{
		[Inject]
		public string key { set; get; }	
		
		[Inject]
		public ResultWrapper<string> result { set; get; }
		
		[Inject]
		public IEncryptedProperties encryptedProperties { get; set; }
		
		[Inject]
		public IEncryption encryption { get; set; }
		
		protected override void Execute (Connection conn)
		{
			string value = VelnotraUtils.RetrieveOneValue(conn, string.Format("SELECT value FROM player_profile_properties WHERE key='{0}' and profile_id=0", 
					EscapeSql(this.key)), true);
			// Keys outside the encrypted set are returned as stored.
			if (this.encryptedProperties.Contains(this.key))
			{
				string decryptedValue = PlayerProfilePropertyUtils.Decrypt(this.encryption, value, this.key);
				if (decryptedValue == null)
				{
					this.result.Value = null;
					NotificationSystem.GetInstance().Post("PersistentDataTampered");
					return;
				}
				this.result.Value = decryptedValue;
			}
			else
			{
				this.result.Value = value;
			}
		}
	}
}
