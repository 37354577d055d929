using System;
using System.Collections;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The forwarding rules. Changes since the last TrackNewChanges are counted and can be undone
    /// with CancelChanges.
    /// </summary>
    public abstract class ForwardEmailGroupCollection : ICollection
    {
        public abstract int Count { get; }

        public abstract ForwardEmailGroup this[int index] { get; }

        public abstract object SyncRoot { get; }

        public abstract bool IsSynchronized { get; }

        public abstract int NewChangesCount { get; }

        public abstract void TrackNewChanges();

        public abstract void CopyTo(Array array, int index);

        public abstract void CancelChanges();

        /// <summary>
        /// Adds a new rule and returns it.
        /// </summary>
        public abstract ForwardEmailGroup Add();

        public abstract void Clear();

        public abstract IEnumerator GetEnumerator();
    }
}
