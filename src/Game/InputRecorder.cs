/*
 * Records mouse-button input as touch samples while a recording session is active. A three-state
 * machine polls the left button each frame. A press records a Began sample, each held frame a
 * Moved sample, and the release an Ended sample, all passed to a TouchPhaseProcessor that buffers
 * and saves them. Notifications drive the session: "RequestPlayGame" restarts it and writes its
 * row on a worker thread, and "LevelStarted" writes a level marker the same way. The helper class
 * hands out entity ids from a sequence table and writes key-value rows, and the two record
 * descriptions define the entity and property tables.
 */
using Common.Fsm;
using Common.Notification;
using Velnotra;
using UnityEngine;
using Velnotra.SimpleSql;

namespace Game
{
	/// <summary>
	/// Plain holder for one sampled touch. Instances are pooled and refilled through Init, which
	/// overwrites every field on reuse.
	/// </summary>
	public class TouchPhaseData
	{
		private TouchPhase touchPhase;
		private float timeSinceSessionStarted;
		private float touchX;
		private float touchY;
		
		public TouchPhaseData()
		{
		}
		
		public void Init(TouchPhase touchPhase, float timeSinceSessionStarted, float touchX, float touchY)
		{
			this.touchPhase = touchPhase;
			this.timeSinceSessionStarted = timeSinceSessionStarted;
			this.touchX = touchX;
			this.touchY = touchY;
		}
		
		public TouchPhase TouchPhase
		{
			get
			{
				return touchPhase;
			}
		}
		
		public float TimeSinceSessionStarted
		{
			get
			{
				return timeSinceSessionStarted;
			}
		}
		
		public float TouchX
		{
			get
			{
				return touchX;
			}
		}
		
		public float TouchY
		{
			get
			{
				return touchY;
			}
		}
	}

	public class InputRecorder : MonoBehaviour, NotificationHandler
	{
		private const string IDLE = "Idle";
		private const string TOUCH_STARTED = "TouchStarted";
		private const string TOUCH_ENDED = "TouchEnded";
		private const string FINISHED = "Finished";

		[SerializeField]
		private GameDatabaseManager dbManager;
		
		private Database database;
		
		private InputRecordSession session;
		
		private TouchPhaseProcessor touchProcessor;
		
		private SaveLevelStarted saveLevelStarted;
		
		private Fsm fsm;
		
		/// <summary>
		/// One session object is shared by the touch processor and the level-start writer, so both
		/// read the same id and start time.
		/// </summary>
		private void Awake()
		{
			Assertion.AssertNotNull(dbManager);
			database = new SimpleSqlDatabase(dbManager);
			session = new InputRecordSession();
			touchProcessor = new TouchPhaseProcessor(database, session);
			saveLevelStarted = new SaveLevelStarted(session);
			PrepareFsm();
			NotificationSystem.GetInstance().AddHandler(this);
		}
		
		private void OnDestroy()
		{
			NotificationSystem.GetInstance().RemoveHandler(this);
		}
		
		private void PrepareFsm()
		{
			fsm = new Fsm("InputRecorder");
			
			FsmState idle = fsm.AddState(IDLE);
			FsmState touchDown = fsm.AddState("TouchDown");
			FsmState touchReleased = fsm.AddState("TouchReleased");
			
			// Idle checks for a press on entry and on each update, so a press on the frame Idle is
			// entered is not missed.
			idle.AddAction(new FsmDelegateAction(
				idle,
				delegate(FsmState owner)
				{
					CheckTouchStart(owner);
				},
				delegate(FsmState owner)
				{
					CheckTouchStart(owner);
				}));
			
			touchDown.AddAction(new FsmDelegateAction(
				touchDown,
				delegate(FsmState owner)
				{
					// Began is recorded once on entering TouchDown; later frames go through
					// TouchDownUpdate.
					touchProcessor.RecordTouch(TouchPhase.Began);
				},
				delegate(FsmState owner)
				{
					TouchDownUpdate(owner);
				}));
			
			touchReleased.AddAction(new FsmDelegateAction(
				touchReleased,
				delegate(FsmState owner)
				{
					// Ended is recorded and FINISHED is sent at once, so this state only passes
					// through on its way back to Idle.
					touchProcessor.RecordTouch(TouchPhase.Ended);
					owner.SendEvent(FINISHED);
				}));
			
			idle.AddTransition(TOUCH_STARTED, touchDown);
			touchDown.AddTransition(TOUCH_ENDED, touchReleased);
			touchReleased.AddTransition(FINISHED, idle);
			
			fsm.Start(IDLE);
		}
		
		private void CheckTouchStart(FsmState owner)
		{
			if (UnityEngine.Input.GetMouseButtonDown(0))
			{
				owner.SendEvent(TOUCH_STARTED);
			}
		}

		private void TouchDownUpdate(FsmState owner)
		{
			// Release is checked first, so the frame the button comes up records no Moved sample,
			// only the Ended one from TouchReleased.
			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				owner.SendEvent(TOUCH_ENDED);
			}
			else if (UnityEngine.Input.GetMouseButton(0))
			{
				touchProcessor.RecordTouch(TouchPhase.Moved);
			}
		}
		
		private void Update()
		{
			// update fsm only when a session has started
			if (session.Started)
			{
				fsm.Update();
			}
			
			// The processor updates every frame regardless of the session, so a full buffer is
			// still flushed while the touch machine is paused.
			touchProcessor.Update();
		}
		
		#region NotificationHandler Impl
		
		public string GetNotificationHandlerId()
		{
			return "InputRecorder";
		}
		
		public void HandleNotification(Notification notification)
		{
			switch (notification.GetId())
			{
			case "RequestPlayGame":
				// Clearing the id before the thread starts pauses touch recording until the new
				// session row has its id.
				session.RestartSession();
				UnityThreadHelper.CreateThread(delegate
				{
					VelnotraUtils.ExecuteTransaction(database, session);
				});
				break;
			
			case "LevelStarted":
				// Init runs here, on the calling thread, so the level name and elapsed time are
				// read before the write moves to a worker thread.
				saveLevelStarted.Init();
				UnityThreadHelper.CreateThread(delegate
				{
					VelnotraUtils.ExecuteTransaction(database, saveLevelStarted);
				});
				break;
			}
		}
		
		#endregion NotificationHandler Impl
	}
	
	public static class InputRecorderUtils
	{
		/// <summary>
		/// One record is shared by every InsertProperty call and cleared before each use.
		/// </summary>
		private static Record propertyRecord = new Record(PropertyRd.GetInstance());
		
		/// <summary>
		/// Returns the current value of the 'entity' row in custom_sequence and then increments it.
		/// For example, a stored 7 returns 7 and leaves 8. With no row it asserts and returns -1,
		/// and the update still runs.
		/// </summary>
		public static int GetNextEntityId(Connection conn)
		{
			QueryReader reader = conn.ExecuteQuery("SELECT sequence_no FROM custom_sequence WHERE name='entity'");
			int result = -1;
			if (reader.Read())
			{
				// The value is read as text and parsed; int.Parse throws if it is not numeric.
				result = int.Parse(reader.GetString(0));
			}
			else
			{
				Assertion.Assert(false, "No sequence number found");
			}
			// The reader is closed before the update is issued on the same connection.
			reader.Close();
			conn.ExecuteNonQuery("UPDATE custom_sequence SET sequence_no=sequence_no+1 WHERE name='entity'");
			return result;
		}
		
		/// <summary>
		/// Writes one key-value row tied to entityId; callers convert numeric values to strings
		/// first.
		/// </summary>
		public static void InsertProperty(Connection conn, int entityId, string key, string value)
		{
			propertyRecord.ClearAll();
			propertyRecord.SetValue(PropertyRd.ENTITY_ID, entityId);
			propertyRecord.SetValue(PropertyRd.KEY, key);
			propertyRecord.SetValue(PropertyRd.VALUE, value);
			propertyRecord.Insert(conn);
		}
	}
	
	/// <summary>
	/// Describes the 'entity' table. parent_id is left unset for session rows and set to the
	/// session id for touch and level rows.
	/// </summary>
	public class EntityRd : RecordDescription
	{
		public const string RECORD_NAME = "entity";
		
		public const string ID = "id";
		
		public const string PARENT_ID = "parent_id";
		
		public const string NAME = "name";
		
		public const string TIMESTAMP = "timestamp";
		
		private EntityRd() : base(RECORD_NAME)
		{
			AddField(ID, FieldType.INT, true, false, true);
			AddField(PARENT_ID, FieldType.INT, false, false, false);
			AddField(NAME, FieldType.TEXT, false, false, true);
			AddTimestampField(TIMESTAMP);
		}
		
		private static readonly RecordDescription ONLY_INSTANCE = new EntityRd();
		
		public static RecordDescription GetInstance()
		{
			return ONLY_INSTANCE;
		}
	}
	
	/// <summary>
	/// Describes the 'property' table, which links key-value details to an entity row through
	/// entity_id; callers set every field except id and timestamp.
	/// </summary>
	public class PropertyRd : RecordDescription
	{
		public const string RECORD_NAME = "property";
		
		public const string ID = "id";
		
		public const string ENTITY_ID = "entity_id";
		
		public const string KEY = "key";
		
		public const string VALUE = "value";
		
		public const string TIMESTAMP = "timestamp";
		
		private PropertyRd() : base(RECORD_NAME)
		{
			AddField(ID, FieldType.INT, true, true, true);
			AddField(ENTITY_ID, FieldType.INT, false, false, true);
			AddField(KEY, FieldType.TEXT, false, false, true);
			AddField(VALUE, FieldType.TEXT, false, false, false);
			AddTimestampField(TIMESTAMP);
		}
		
		private static readonly RecordDescription ONLY_INSTANCE = new PropertyRd();
		
		public static RecordDescription GetInstance()
		{
			return ONLY_INSTANCE;
		}
	}
}
