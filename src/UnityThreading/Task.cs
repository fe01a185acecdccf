namespace UnityThreading
{
	using System;
    using System.Collections;

    public class Task : TaskBase
    {
        private Action action;

        public Task(Action action) 
        {
            this.action = action;
        }

        /// <summary>
        /// Internal start method being called from its own thread.
        /// </summary>
        protected override IEnumerator Do()
        {
            action();   
            
            // The action runs to completion above; no enumerator is handed back.
            return null;
        }
    }
}
