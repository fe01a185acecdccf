/*
 * Records the moment a level starts as a "LevelStarted" entity row under the current session, with
 * the level name and the seconds since the session began as properties. Init captures both values
 * ahead of time and Execute only writes them. The parent id is read from the shared session object
 * when Execute runs.
 */
using Common.Query;
using Velnotra;
using UnityEngine;

namespace Game
{
	public class SaveLevelStarted : TransactionAdapter
	{
		private const string ENTITY_NAME = "LevelStarted";
		
		private const string LEVEL_NAME = "LevelName";
		
		private const string TIME_SINCE_SESSION_STARTED = "TimeSinceSessionStarted";
		
		private InputRecordSession session;
		
		private string levelName;
		
		private float timeSinceSessionStarted;
		
		private Record entityRecord = new Record(EntityRd.GetInstance());
		
		public SaveLevelStarted(InputRecordSession session)
		{
			this.session = session;
		}
		
		public void Init()
		{
			levelName = QuerySystem.Query<string>("GetCurrentLevel");
			// Elapsed seconds since the session's RestartSession; for example, 42.5 now and 10 at
			// start give 32.5.
			timeSinceSessionStarted = Time.time - session.TimeStarted;
		}
		
		public override void Execute(Connection conn)
		{
			int entityId = InputRecorderUtils.GetNextEntityId(conn);
			entityRecord.ClearAll();
			entityRecord.SetValue(EntityRd.ID, entityId);
			entityRecord.SetValue(EntityRd.PARENT_ID, session.SessionEntityId);
			entityRecord.SetValue(EntityRd.NAME, ENTITY_NAME);
			entityRecord.Insert(conn);
			
			InputRecorderUtils.InsertProperty(conn, entityId, LEVEL_NAME, levelName);
			InputRecorderUtils.InsertProperty(conn, entityId, TIME_SINCE_SESSION_STARTED, timeSinceSessionStarted.ToString());
		}
	}
}
