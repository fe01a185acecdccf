/*
 * Buffers touch samples in memory and saves them to the database in batches. RecordTouch fills
 * pooled TouchPhaseData objects into a buffer. Once the buffer holds 50 or more, a state machine
 * moves them into a separate dump list and writes that list on a worker thread. It waits for the
 * write to finish, then returns the dumped objects to the pool. Touches recorded during a write go
 * into the emptied buffer, so recording does not add to the list being written. DumpTouchDataList
 * writes a whole batch in one transaction by running InsertTouchPhase for each item.
 */
using Common.Fsm;
using Common.Fsm.Action;
using Common.Utils;
using Velnotra;
using UnityEngine;

namespace Game
{
	public class TouchPhaseProcessor
	{
		private const int BUFFER_SIZE = 50;
		
		private const string IDLE = "Idle";
		
		private const string BUFFER_LIMIT_REACHED = "BufferLimitReached";
		
		private const string FINISHED = "Finished";
		
		private Pool<TouchPhaseData> dataPool;
		
		private SimpleList<TouchPhaseData> buffer;
		
		private SimpleList<TouchPhaseData> dump;
		
		/// <summary>
		/// Set on the main thread when a write begins and cleared by the worker thread when it
		/// ends; the Dumping state polls it.
		/// </summary>
		private bool dumping;
		
		private InputRecordSession recordSession;
		
		private Fsm fsm;
		
		private Database database;
		
		private DumpTouchDataList dumpTransaction;
		
		public TouchPhaseProcessor(Database database, InputRecordSession recordSession)
		{
			this.database = database;
			this.recordSession = recordSession;
			dataPool = new Pool<TouchPhaseData>();
			buffer = new SimpleList<TouchPhaseData>();
			dump = new SimpleList<TouchPhaseData>();
			dumping = false;
			dumpTransaction = new DumpTouchDataList();
			PrepareFsm();
		}
		
		private void PrepareFsm()
		{
			fsm = new Fsm("TouchPhaseProcessor");
			
			FsmState idle = fsm.AddState(IDLE);
			// This local shadows the dumping field, which is why the flag below is read as
			// this.dumping.
			FsmState dumping = fsm.AddState("Dumping");
			FsmState returnToPool = fsm.AddState("ReturnToPool");
			
			idle.AddAction(new FsmDelegateAction(
				idle,
				delegate(FsmState owner)
				{},
				delegate(FsmState owner)
				{
					// The size is checked on each update, so a batch holds at least 50 items.
					if (buffer.Count >= BUFFER_SIZE)
					{
						owner.SendEvent(BUFFER_LIMIT_REACHED);
					}
				}));
			
			dumping.AddAction(new FsmDelegateAction(
				dumping,
				delegate(FsmState owner)
				{
					StartDump();
				},
				delegate(FsmState owner)
				{
					if (!this.dumping)
					{
						owner.SendEvent(FINISHED);
					}
				}));
			
			returnToPool.AddAction(new FsmDelegateAction(
				returnToPool,
				delegate(FsmState owner)
				{
					// Runs only after the write has finished, so the objects handed back to the
					// pool are no longer being read.
					for (int i = 0; i < dump.Count; i++)
					{
						dataPool.Return(dump[i]);
					}
					dump.Clear();
					owner.SendEvent(FINISHED);
				}));
			
			idle.AddTransition(BUFFER_LIMIT_REACHED, dumping);
			dumping.AddTransition(FINISHED, returnToPool);
			returnToPool.AddTransition(FINISHED, idle);
			
			fsm.Start(IDLE);
		}
		
		private void StartDump()
		{
			// The dump must be empty here; ReturnToPool clears it after each write.
			Assertion.Assert(dump.IsEmpty());
			
			for (int i = 0; i < buffer.Count; i++)
			{
				dump.Add(buffer[i]);
			}
			
			buffer.Clear();
			
			dumping = true;
			
			UnityThreadHelper.CreateThread(SavePersistentDump);
		}
		
		private void SavePersistentDump()
		{
			Assertion.Assert(!dump.IsEmpty());
			
			// The session id is read when the write runs, not when the touches were recorded.
			dumpTransaction.Init(recordSession.SessionEntityId, dump);
			VelnotraUtils.ExecuteTransaction(database, dumpTransaction);
			
			dumping = false;
		}
		
		public void RecordTouch(TouchPhase touchPhase)
		{
			TouchPhaseData newData = dataPool.Request();
			float timePassed = Time.time - recordSession.TimeStarted;
			newData.Init(
				touchPhase,
				timePassed,
				UnityEngine.Input.mousePosition.x,
				UnityEngine.Input.mousePosition.y);
			buffer.Add(newData);
		}
		
		public void Update()
		{
			fsm.Update();
		}
	}
	
	/// <summary>
	/// Writes a batch of samples in one transaction by running a single reused InsertTouchPhase for
	/// each item on the same connection.
	/// </summary>
	public class DumpTouchDataList : TransactionAdapter
	{
		private SimpleList<TouchPhaseData> dataList;
		
		private int sessionId;
		
		private InsertTouchPhase insertTouch;
		
		public DumpTouchDataList()
		{
			insertTouch = new InsertTouchPhase();
		}
		
		public void Init(int sessionId, SimpleList<TouchPhaseData> dataList)
		{
			this.sessionId = sessionId;
			this.dataList = dataList;
		}
		
		public override void Execute(Connection conn)
		{
			Assertion.AssertNotNull(dataList);
			for (int i = 0; i < dataList.Count; i++)
			{
				insertTouch.Init(sessionId, dataList[i]);
				insertTouch.Execute(conn);
			}
			// Dropping the list reference means Init has to be called again before the next
			// Execute, which asserts that the list is set.
			dataList = null;
		}
	}
}
