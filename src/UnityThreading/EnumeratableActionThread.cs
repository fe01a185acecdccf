namespace UnityThreading
{
    using System;
    using System.Collections;
        
    public class EnumeratableActionThread : ThreadBase
    {
    	private Func<ThreadBase , IEnumerator> enumeratableAction;

        /// <summary>
        /// Creates a new EnumeratableActionThread instance using the current dispatcher.
        /// The passed method returns an IEnumerator.
        /// </summary>
        /// <param name="enumeratableAction">The method to invoke as an IEnumerator.</param>
        public EnumeratableActionThread(Func<ThreadBase , IEnumerator> enumeratableAction)
            : this(enumeratableAction, true)
        {
        }

        /// <summary>
        /// Creates a new EnumeratableActionThread instance using the current dispatcher.
        /// The passed method returns an IEnumerator.
        /// </summary>
        /// <param name="enumeratableAction">The method to invoke as an IEnumerator.</param>
        /// <param name="autoStartThread">Indicates whether to automatically start the thread after creating the thread object.</param>
        public EnumeratableActionThread(Func<ThreadBase , IEnumerator> enumeratableAction, bool autoStartThread)
        	: base(Dispatcher.Current, false)
        {
            this.enumeratableAction = enumeratableAction;
            // Start is called only after enumeratableAction is set, since Do invokes that field.
            if(autoStartThread)
                this.Start();
        }

        /// <summary>
        /// Internal start method being called from its own thread.
        /// </summary>
        protected override IEnumerator Do()
        {
            // Passes this thread to the routine so it can reach its own ThreadBase.
            return this.enumeratableAction(this);
        }
    }
}
