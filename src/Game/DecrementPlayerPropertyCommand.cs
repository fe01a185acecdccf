/*
 * Lowers a player profile property by one in player_profile_properties for profile 0, then
 * dispatches the updated signal with the key. For plain properties, the database does the
 * decrement in a single UPDATE. For properties listed as encrypted, the value is read, decrypted,
 * parsed, decremented, re-encrypted and written back with the new timestamp. If decryption fails,
 * PersistentDataTampered is posted and the row is left unchanged.
 */
using Common.Notification;
using Common.Utils;
using Velnotra;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using UnityEngine;
namespace Game
{
    public class DecrementPlayerPropertyCommand : DatabaseCommand {

        [Inject]
        public string key { get; set; }
        [Inject]
        public PlayerPropertyUpdatedSignal playerPropertyUpdated { get; set; }
        [Inject]
        public IEncryptedProperties encryptedProperties { get; set; }
        [Inject]
        public IEncryption encryption { get; set; }
        protected override void Execute (Connection conn)
        {
            string timestamp = Record.GetCurrentTimestamp();
            if(encryptedProperties.Contains(key))
            {
                ExecuteWithEncryption(conn, timestamp);
            }
            else
            {
                ExecuteWithoutEncryption(conn, timestamp);
            }
            // Dispatched even when the encrypted path returned early on a failed decryption.
            playerPropertyUpdated.Dispatch(key);
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so each value stays inside its quoted SQL literal. Null passes
            // through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        private void ExecuteWithoutEncryption(Connection conn, string timestamp)
        {
            // The subtraction runs in SQL, so no read is needed. A key with no row updates zero
            // rows.
            conn.ExecuteNonQuery(string.Format(
                "UPDATE player_profile_properties SET value=(value - 1), timestamp='{0}' WHERE key='{1}' AND profile_id=0",
                EscapeSql(timestamp),
                EscapeSql(key)));
        }

        private void ExecuteWithEncryption(Connection conn, string timestamp)
        {
            // Retrieve the current value of the property
            string value = VelnotraUtils.RetrieveOneValue(
                conn,
                string.Format("SELECT value FROM player_profile_properties WHERE key='{0}' AND profile_id=0", EscapeSql(key)),
                true);
            
            // Decrypt the current property value
            string decrypted = PlayerProfilePropertyUtils.Decrypt(encryption, value, key);
            int currentValue = -1;
            if(decrypted == null)
            {
                // If the decryption had failed, there are major problems
                NotificationSystem.GetInstance().Post("PersistentDataTampered");
                // Returning here keeps the stored value and timestamp as they were.
                return;
            }

            // Parse the new decremented value
            currentValue = int.Parse(decrypted);
            // For example, a decrypted "5" is written back encrypted as "4". There is no lower
            // bound, so 0 becomes -1. int.Parse throws on non-numeric plaintext.
            int newValue = currentValue - 1;
            
            // Encrypt the new value
            string encrypted = PlayerProfilePropertyUtils.Encrypt(encryption, newValue.ToString(), key);

            conn.ExecuteNonQuery(string.Format(
                "UPDATE player_profile_properties SET value='{0}', timestamp='{1}' WHERE key='{2}' AND profile_id=0",
                EscapeSql(encrypted),
                EscapeSql(timestamp),
                EscapeSql(key)));
        }
    }
}
