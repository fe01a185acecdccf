/*
 * Resets persisted player data once. If profile 0's ClearedDataOnRelease property is "N", it
 * rewrites each profile property to its default, encrypting those in the encrypted set. It then
 * empties five tables and sets the flag to "Y", so later runs return early. All of this happens in
 * the one transaction DatabaseCommand opens, so a failure also rolls back the flag.
 */
using System;
using Common.Notification;
using Common.Utils;
using Game.Util;
using Velnotra;

namespace Game
{
	public class ClearDataOnReleaseCommand : DatabaseCommand
	{
		[Inject]
		public IPlayerProfilePropertyEntries playerProfileEntries { set; get; }
		
		[Inject]
		public IEncryptedProperties encryptedProperties { get; set; }
		
		[Inject]
		public IEncryption encryption { get; set; }
		
		protected override void Execute (Connection conn)
		{
			if (!ClearDataOnReleaseCommand.ShouldClearData(conn))
			{
				return;
			}
			
			SetDefaultPlayerProperties(conn);
			ClearTable(conn, "discovered_crawler");
			ClearTable(conn, "level_performance");
			ClearTable(conn, "shop_item_tree");
			ClearTable(conn, "soft_currency_log");
			ClearTable(conn, "consumable_purchase");
			conn.ExecuteNonQuery(string.Format("UPDATE player_profile_properties SET value='{0}' WHERE key='{1}' and profile_id=0", 
					"Y", "ClearedDataOnRelease"));
		}
		
		private void SetDefaultPlayerProperties(Connection conn)
		{
			for (int i = 0; i < this.playerProfileEntries.Entries.Length; ++i)
			{
				PlayerProfileProperty entry = this.playerProfileEntries.Entries[i];
				string value = entry.Value;
				
				if (this.encryptedProperties.Contains(entry.Key))
				{
					// The property key is part of the encryption, matching how the Get and
					// Increment commands decrypt with the same key.
					value = PlayerProfilePropertyUtils.Encrypt(this.encryption, 
							value, entry.Key);
				}
				
				conn.ExecuteNonQuery(string.Format("UPDATE player_profile_properties SET value='{0}' WHERE key='{1}' and profile_id=0",
					EscapeSql(value), EscapeSql(entry.Key)));
			}
		}
		
		private static void ClearTable(Connection conn, string tableName)
		{
			conn.ExecuteNonQuery("DELETE FROM " + tableName);
		}
		
		private static bool ShouldClearData(Connection conn)
		{
			string sql = "SELECT value FROM player_profile_properties WHERE key='ClearedDataOnRelease' and profile_id=0";
			string value = VelnotraUtils.RetrieveOneValue(conn, sql, true);
			// Any value other than "N", including "Y", skips the clearing.
			return value.Equals("N");
		}	
	}
}
