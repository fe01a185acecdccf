/*
 * Holds player profile settings as Unity-serialized key/value pairs. PlayerProfileProperty is one
 * pair with a fixed key and an editable value. PlayerProfilePropertyEntries wraps the serialized
 * array and reads or writes values by searching for a key.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class PlayerProfileProperty
    {
		public const string LAST_OPENED 			 = "LastOpened";
		public const string GAME_OPEN_COUNT 		 = "GameOpenCount";
		public const string FREEZE_COUNT   			 = "FreezeCount";
		public const string FIREBOMB_COUNT 			 = "FirebombCount";
		public const string MAX_LEVEL				 = "MaxLevel";
		public const string NUM_SHARDS 				 = "NumShards";
		public const string CLEARED_DATA_ON_RELEASE  = "ClearedDataOnRelease";

		[SerializeField]
        private string key;
		[SerializeField]
		private string value;




		public string Key { get { return key; } }
		/// <summary>
		/// Key has no setter, so it comes only from serialized data; Value is writable so SetValue
		/// can change the entry in place.
		/// </summary>
		public string Value { get { return value; } set { this.value = value; } }

    }

	[Serializable]
	public class PlayerProfilePropertyEntries : IPlayerProfilePropertyEntries 
	{
		[SerializeField]
		private PlayerProfileProperty[] entries;




		public PlayerProfileProperty[] Entries
		{
			get { return entries; }
		}


		public string GetValue(string key)
		{
			return Find(key).Value;
		}

		public void SetValue(string key, string value)
		{
			Find(key).Value = value;
		}

		/// <summary>
		/// Scans the entries in array order and returns the first whose key matches exactly,
		/// case-sensitively. When nothing matches, it asserts and returns null.
		/// </summary>
		private PlayerProfileProperty Find(string key)
		{
			for(int i = 0; i < entries.Length; ++i) {
				PlayerProfileProperty property = entries[i];
				if (property.Key.Equals(key)) {
					return property;
				}
			}

			Assertion.Assert(false, "Can't find property: " + key);
			return null;
		}
	}
}
