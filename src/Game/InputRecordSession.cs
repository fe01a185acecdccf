/*
 * Holds one recording session's device and screen details and, when run as a database transaction,
 * writes them as a "RecordSession" entity row with one key-value property row per detail.
 * RestartSession marks the start time and clears the id. Execute then takes a fresh id from the
 * entity sequence, so Started becomes true once that id is assigned. The other recorders use
 * SessionEntityId as the parent of their rows and TimeStarted as the base for their elapsed times.
 */
using Velnotra;
using UnityEngine;

namespace Game
{
	public class InputRecordSession : TransactionAdapter
	{
		private const string GAME_VAR_BUILD_NUMBER_KEY = "BuildNumber";
		
		private float timeStarted;
		
		private static string DEVICE_MODEL = SystemInfo.deviceModel;
		
		private static string DEVICE_UNIQUE_IDENTIFIER = SystemInfo.deviceUniqueIdentifier;
		
		private string buildNumber;
		
		private int screenWidth;
		
		private int screenHeight;
		
		/// <summary>
		/// Stays -1 until Execute assigns an id; any value of zero or more makes Started true.
		/// </summary>
		private int sessionEntityId = -1;
		
		public InputRecordSession()
		{
			// Build number and screen size are captured once, at construction, and reused by every
			// later Execute.
			buildNumber = GameVariablesComponent.GetInstance().GetAsString(GAME_VAR_BUILD_NUMBER_KEY);
			screenWidth = Screen.width;
			screenHeight = Screen.height;
		}
		
		/// <summary>
		/// The time is reset and the entity id cleared, so nothing is recorded until Execute assigns
		/// a new one.
		/// </summary>
		public void RestartSession()
		{
			timeStarted = Time.time;
			sessionEntityId = -1;
		}
		
		public override void Execute(Connection conn)
		{
			// The id taken here becomes the parent_id of the touch and level rows written by the
			// other transactions.
			sessionEntityId = InputRecorderUtils.GetNextEntityId(conn);
			
			Record entityRecord = new Record(EntityRd.GetInstance());
			entityRecord.SetValue(EntityRd.ID, sessionEntityId);
			entityRecord.SetValue(EntityRd.NAME, "RecordSession");
			entityRecord.Insert(conn);
			
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, "DeviceModel", DEVICE_MODEL);
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, "DeviceUID", DEVICE_UNIQUE_IDENTIFIER);
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, "ScreenWidth", screenWidth.ToString());
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, "ScreenHeight", screenHeight.ToString());
			// This is the Time.time value set by the last RestartSession; it stays 0 if
			// RestartSession was never called.
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, "TimeStarted", timeStarted.ToString());
			InputRecorderUtils.InsertProperty(conn, sessionEntityId, GAME_VAR_BUILD_NUMBER_KEY, buildNumber);
		}
		
		public int SessionEntityId
		{
			get
			{
				return sessionEntityId;
			}
		}
		
		public float TimeStarted
		{
			get
			{
				return timeStarted;
			}
		}
		
		public bool Started
		{
			get
			{
				return sessionEntityId >= 0;
			}
		}
	}
}
