/*
 * Adds a ThreadHandler event on top of the thread helper base so subclasses can report to
 * listeners, and defines event args that expose a list of objects only through a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CommonHelper.SingleClass
{
    public abstract class ThreadHandlerHelperBase<T> : ThreadHelperBase<T>
        where T:class 
    {

        public event EventHandler<ThreadEventArgs> ThreadHandler;//事件处理
     
        /// <summary>
        /// Raises the event only when someone has subscribed, passing this instance as sender.
        /// </summary>
        protected void OnThreadHandler(ThreadEventArgs args)
        {
            if (this.ThreadHandler != null)
            {
                ThreadHandler(this, args);
            }
        }
    }

    public class ThreadEventArgs : EventArgs
    {
        private List<Object> _lst;
        public ThreadEventArgs(List<Object> lst)
        {
            _lst = lst;
        }
        private ReadOnlyCollection<Object> _readOnlyLst;
        /// <summary>
        /// Wraps the list on first read and caches the wrapper; a null list gives null each time,
        /// and since AsReadOnly is a live view, later changes to the list show through.
        /// </summary>
        public ReadOnlyCollection<Object> Lst
        {
            get 
            {
                if (_readOnlyLst == null)
                {
                    if (_lst != null)
                    {
                        return _readOnlyLst = _lst.AsReadOnly();  
                    }
                    else
                    {
                        return null; 
                    }
                }
                else
                {
                    return _readOnlyLst; 
                }
            }
           
        }
    }
}
