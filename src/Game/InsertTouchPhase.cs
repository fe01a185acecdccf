/*
 * Writes one buffered touch sample as a "TouchEvent" entity row under its session, followed by
 * four property rows: the phase name, the elapsed time and the two screen coordinates. Init
 * supplies the session id and the sample before each Execute.
 */
using Velnotra;
using UnityEngine;

namespace Game
{
	public class InsertTouchPhase : TransactionAdapter
	{
		private const string TOUCH_PHASE = "TouchPhase";
		
		private const string TIME_SINCE_SESSION_STARTED = "TimeSinceSessionStarted";
		
		private const string TOUCH_X = "TouchX";
		
		private const string TOUCH_Y = "TouchY";
		
		private const string ENTITY_NAME = "TouchEvent";
		
		private int sessionId;

		private TouchPhaseData data;
		
		/// <summary>
		/// Reused for each sample; ClearAll in Execute drops the previous sample's values.
		/// </summary>
		private Record entityRecord = new Record(EntityRd.GetInstance());
		
		public InsertTouchPhase()
		{
		}
		
		public void Init(int sessionId, TouchPhaseData data)
		{
			this.sessionId = sessionId;
			this.data = data;
		}

		public override void Execute(Connection conn)
		{
			int entityId = InputRecorderUtils.GetNextEntityId(conn);
			entityRecord.ClearAll();
			entityRecord.SetValue(EntityRd.ID, entityId);
			entityRecord.SetValue(EntityRd.PARENT_ID, sessionId);
			entityRecord.SetValue(EntityRd.NAME, ENTITY_NAME);
			entityRecord.Insert(conn);
			
			// All values are stored as text through ToString, so the phase is saved by its enum
			// name.
			InputRecorderUtils.InsertProperty(conn, entityId, TOUCH_PHASE, data.TouchPhase.ToString());
			InputRecorderUtils.InsertProperty(conn, entityId, TIME_SINCE_SESSION_STARTED, data.TimeSinceSessionStarted.ToString());
			InputRecorderUtils.InsertProperty(conn, entityId, TOUCH_X, data.TouchX.ToString());
			InputRecorderUtils.InsertProperty(conn, entityId, TOUCH_Y, data.TouchY.ToString());
		}
	}
}
