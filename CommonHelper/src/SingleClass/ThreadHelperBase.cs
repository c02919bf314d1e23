/*
 * Gives each subclass type one lazily created shared instance and a start/stop worker loop. Start
 * sets a new running flag and starts a thread that calls Internal_Start over and over while that
 * flag stays true. Stop clears the newest flag so the loop ends after its current pass, then calls
 * Internal_Stop. Subclasses put the loop body in Internal_Start.
 */
using System.Collections.Generic;
using System.Threading;

namespace CommonHelper.SingleClass
{
    public abstract class ThreadHelperBase<T>
        where T : class
    {
        /// <summary>
        /// Index in isStartLst of the flag for the most recent Start; -1 means Start has not run
        /// yet.
        /// </summary>
        private int curLstIndex = -1;
        /// <summary>
        /// One flag per Start call, and each worker thread reads only its own entry, so a later
        /// Start never revives a thread that was already told to stop.
        /// </summary>
        protected List<bool> isStartLst = new List<bool>();

        protected bool isStart = false;

        private static T _ins = null;

        public static T Instance
        {
            get
            {
                if (_ins != null)
                    return _ins;

                // The instance is created by reflection from T's own assembly, using T's full type
                // name; if that yields nothing or not a T, null is stored and the next call tries
                // again.
                _ins = System.Reflection.Assembly.GetAssembly(typeof(T)).CreateInstance(typeof(T).ToString()) as T;
                return _ins;
            }
        }

        public void Start()
        {
            if (isStart)
            {
                return;
            }

            isStart = true;
            // For example, the first Start uses index 0, and Start after a Stop uses index 1 with
            // a new flag.
            curLstIndex++;
            isStartLst.Add(isStart);

            this.StartTop(curLstIndex);
        }

        protected bool IsBackground;
        protected ThreadPriority Priority = ThreadPriority.Normal;

        protected virtual void StartTop(int index)
        {
            new Thread(Internal_StartTop)
            {
                IsBackground = this.IsBackground,
                Priority = this.Priority,
            }.Start(index);
        }

        private void Internal_StartTop(object o)
        {
            // The flag is checked only between passes, so Stop takes effect after the running
            // Internal_Start call returns.
            while (isStartLst[(int)o])
            {
                this.Internal_Start();
            }
        }

        protected virtual void Internal_Start()
        {
        }

        public void Stop()
        {
            isStart = false;

            // Stop before any Start has no flag to clear but still runs Internal_Stop.
            if (curLstIndex == -1)
            {
                this.Internal_Stop();
                return;
            }

            isStartLst[curLstIndex] = false;
            this.Internal_Stop();
        }

        protected virtual void Internal_Stop()
        {
        }
    }
}
