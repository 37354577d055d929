using System;
using System.ComponentModel;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Hands a worker's callbacks to the thread of the window that owns the work, and drops them
    /// once the work is disposed or the window is gone.
    /// </summary>
    internal sealed class OwnerCallbacks
    {
        private readonly ISynchronizeInvoke owner;
        private volatile bool disposed;

        public OwnerCallbacks(ISynchronizeInvoke owner)
        {
            this.owner = owner;
        }

        public bool Disposed
        {
            get { return disposed; }
        }

        public void Dispose()
        {
            disposed = true;
        }

        /// <summary>
        /// Runs the callback on the owner's thread without waiting for it.
        /// </summary>
        public void Post(Action callback)
        {
            try
            {
                if (!disposed)
                {
                    owner.BeginInvoke(new Action(() =>
                    {
                        if (!disposed)
                        {
                            callback();
                        }
                    }), null);
                }
            }
            catch (InvalidOperationException)
            {
                // The owner's window is closed.
            }
        }

        /// <summary>
        /// Runs the question on the owner's thread and waits for its answer; false once disposed.
        /// </summary>
        public bool Ask(Func<bool> question)
        {
            try
            {
                return !disposed && (bool)owner.Invoke(new Func<bool>(() => !disposed && question()), null);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
