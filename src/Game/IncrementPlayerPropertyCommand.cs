/*
 * Adds one to a profile 0 player property, then dispatches PlayerPropertyUpdatedSignal with the
 * key. Plain values are incremented by the database in a single UPDATE. Encrypted values are read,
 * decrypted with the key, parsed, incremented and re-encrypted. Both paths stamp the same
 * timestamp.
 */
using System;
using strange.extensions.command.impl;
using Common.Utils;
using Velnotra;
using Common.Notification;

namespace Game
{
	public class IncrementPlayerPropertyCommand : DatabaseCommand
	{
		[Inject]
		public string key { set; get; }
		
		[Inject]
		public PlayerPropertyUpdatedSignal playerPropertyUpdated { set; get; }
		
		[Inject]
		public IEncryptedProperties encryptedProperties { get; set; }
		
		[Inject]
		public IEncryption encryption { get; set; }
		
		protected override void Execute (Connection conn)
		{
			string timestamp = Record.GetCurrentTimestamp();
			if (this.encryptedProperties.Contains(this.key))
			{
				this.ExecuteWithEncryption(conn, timestamp);
			}
			else
			{
				this.ExecuteWithoutEncryption(conn, timestamp);
			}
			// Dispatched even when the encrypted path stops on tampered data.
			this.playerPropertyUpdated.Dispatch(this.key);
		}

		private void ExecuteWithoutEncryption(Connection conn, string timestamp)
		{
			conn.ExecuteNonQuery(string.Format("UPDATE player_profile_properties SET value=(value + 1), timestamp='{0}' WHERE key='{1}' AND profile_id=0",
					timestamp, EscapeSql(this.key)))	;
		}
		
		private void ExecuteWithEncryption(Connection conn, string timestamp)
		{
			string encryptedValue = VelnotraUtils.RetrieveOneValue(conn, string.Format("SELECT value FROM player_profile_properties WHERE key='{0}' AND profile_id=0", 
					EscapeSql(this.key)), true);
			string value = PlayerProfilePropertyUtils.Decrypt(this.encryption, encryptedValue, this.key);
			int intValue = -1;
			// Undecryptable data posts PersistentDataTampered and leaves the row unchanged.
			if (value == null)
			{
				NotificationSystem.GetInstance().Post("PersistentDataTampered");
				return; // Data tampered
			}
			
			// For example, a stored 41 becomes an encrypted 42. Non-numeric text makes int.Parse
			// throw, and the transaction rolls back.
			intValue = int.Parse(value);
			int newValue = intValue + 1;
			string encryptedNewValue = PlayerProfilePropertyUtils.Encrypt(this.encryption, 
					newValue.ToString(), this.key);
			conn.ExecuteNonQuery(string.Format("UPDATE player_profile_properties SET value='{0}', timestamp='{1}' WHERE key='{2}' AND profile_id=0", 
				encryptedNewValue, timestamp, EscapeSql(this.key)));	
		}
	}
}
