// Small working replacement for the rest of the UnityThreading library (ThreadBase, TaskBase, Dispatcher,
// UnityThreadHelper): threads run their work on worker threads, and tasks dispatched to the main thread run in the
// frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UnityThreading {
    /// <summary>A unit of work run by a dispatcher; others may wait for it to end.</summary>
    public abstract class TaskBase {
        private readonly ManualResetEvent ended = new ManualResetEvent(false);

        public bool HasEnded {
            get { return ended.WaitOne(0); }
        }

        public void Wait() {
            ended.WaitOne();
        }

        protected abstract IEnumerator Do();

        internal void Run() {
            try {
                IEnumerator routine = Do();
                while (routine != null && routine.MoveNext()) {
                }
            } finally {
                ended.Set();
            }
        }
    }

    /// <summary>A queue of tasks, run when the owning thread processes it (the main one: once a frame).</summary>
    public class Dispatcher {
        private readonly Queue<TaskBase> tasks = new Queue<TaskBase>();

        /// <summary>The main thread's dispatcher.</summary>
        public static Dispatcher Current {
            get { return UnityThreadHelper.MainDispatcher; }
        }

        public TaskBase Dispatch(TaskBase task) {
            lock (tasks) {
                tasks.Enqueue(task);
            }
            return task;
        }

        public void ProcessTasks() {
            while (true) {
                TaskBase task;
                lock (tasks) {
                    if (tasks.Count == 0) {
                        return;
                    }
                    task = tasks.Dequeue();
                }
                task.Run();
            }
        }
    }

    /// <summary>
    /// Runs Do on its own thread. A TaskBase that Do's enumerator yields is dispatched to the target dispatcher and
    /// waited for, so work can be handed back to the frame loop.
    /// </summary>
    public abstract class ThreadBase {
        private readonly Dispatcher targetDispatcher;
        private Thread thread;

        public ThreadBase(Dispatcher targetDispatcher, bool autoStartThread) {
            this.targetDispatcher = targetDispatcher;
            if (autoStartThread) {
                Start();
            }
        }

        public bool IsAlive {
            get { return thread != null && thread.IsAlive; }
        }

        public void Start() {
            thread = new Thread(Run);
            thread.Start();
        }

        protected abstract IEnumerator Do();

        private void Run() {
            try {
                IEnumerator routine = Do();
                while (routine != null && routine.MoveNext()) {
                    TaskBase task = routine.Current as TaskBase;
                    if (task != null) {
                        targetDispatcher.Dispatch(task).Wait();
                    }
                }
            } catch (Exception e) {
                UnityEngine.Debug.LogError(e);
            }
        }
    }

    /// <summary>A thread that runs one action.</summary>
    public class ActionThread : ThreadBase {
        private readonly Action action;

        public ActionThread(Action action) : base(Dispatcher.Current, false) {
            this.action = action;
            Start();
        }

        protected override IEnumerator Do() {
            action();
            return null;
        }
    }
}

/// <summary>Makes threads, and processes the main thread's dispatcher each frame from a hidden scene object.</summary>
public class UnityThreadHelper : MonoBehaviour {
    private static UnityThreadHelper instance;
    private readonly UnityThreading.Dispatcher dispatcher = new UnityThreading.Dispatcher();

    internal static UnityThreading.Dispatcher MainDispatcher {
        get {
            if (instance == null) {
                instance = new GameObject("[UnityThreadHelper]").AddComponent<UnityThreadHelper>();
            }
            return instance.dispatcher;
        }
    }

    public static UnityThreading.ThreadBase CreateThread(Action action) {
        return new UnityThreading.ActionThread(action);
    }

    private void Update() {
        dispatcher.ProcessTasks();
    }
}
