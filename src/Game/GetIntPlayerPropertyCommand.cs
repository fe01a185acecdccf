/*
 * Reads an integer player property for profile 0 into the injected result wrapper. When the key is
 * in the encrypted set, the value is first decrypted with that key.
 */
using System;
using Common.Notification;
using Common.Utils;
using Velnotra;

namespace Game
{
	public class GetIntPlayerPropertyCommand : DatabaseCommand
	{
		[Inject]
		public string key { set; get; }	
		
		[Inject]
		public ResultWrapper<int> result { set; get; }
		
		[Inject]
		public IEncryptedProperties encryptedProperties { get; set; }
		
		[Inject]
		public IEncryption encryption { get; set; }
	
		protected override void Execute (Connection conn)
		{
			string value = VelnotraUtils.RetrieveOneValue(conn, string.Format("SELECT value FROM player_profile_properties WHERE key='{0}' and profile_id=0", 
					EscapeSql(key)), true);
			if (this.encryptedProperties.Contains(this.key))
			{
				string decryptedValue = PlayerProfilePropertyUtils.Decrypt(this.encryption, value, this.key);
				// A failed decryption sets the result to 0 and posts PersistentDataTampered
				// instead of parsing.
				if (decryptedValue == null)
				{
					result.Value = 0;
					NotificationSystem.GetInstance().Post("PersistentDataTampered");
					return;
				}
				// int.Parse throws on non-numeric text; DatabaseCommand then rolls back, logs and
				// rethrows.
				result.Value = int.Parse(decryptedValue);
			}
			else
			{
				result.Value = int.Parse(value);
			}
		}
	}
}
