using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The SST units stored with the settings. Changes since the last TrackNewChanges are counted
    /// and can be undone with CancelChanges.
    /// </summary>
    public class SpreadSpectrumUnitCollection : IEnumerable<SpreadSpectrumUnit>
    {
        private readonly Func<bool> save;
        private readonly List<StoredSpreadSpectrumUnit> list = new List<StoredSpreadSpectrumUnit>();
        private XElement container;
        private XElement trackedState;
        private int newChangesCount;

        public event SpreadSpectrumUnitChangedEventHandler SpreadSpectrumUnitAdded;
        public event SpreadSpectrumUnitChangedEventHandler SpreadSpectrumUnitChanged;
        public event SpreadSpectrumUnitChangedEventHandler SpreadSpectrumUnitDeleted;

        internal SpreadSpectrumUnitCollection(Func<bool> save)
        {
            this.save = save;
        }

        internal void Load(XElement newContainer)
        {
            container = newContainer;
            list.Clear();
            list.AddRange(container.Elements("Unit").Select(element => new StoredSpreadSpectrumUnit(element, this)));
            TrackNewChanges();
        }

        public int Count
        {
            get { return list.Count; }
        }

        public SpreadSpectrumUnit this[int index]
        {
            get { return list[index]; }
        }

        /// <summary>
        /// The unit with the CTN, or null.
        /// </summary>
        public SpreadSpectrumUnit this[string ctn]
        {
            get { return list.FirstOrDefault(unit => unit.Ctn == ctn); }
        }

        /// <summary>
        /// The units' CTNs, in the order of the index.
        /// </summary>
        public string[] Ctns
        {
            get { return list.Select(unit => unit.Ctn).ToArray(); }
        }

        /// <summary>
        /// The number of additions, deletions and edits since TrackNewChanges.
        /// </summary>
        public int NewChangesCount
        {
            get { return newChangesCount; }
        }

        public SpreadSpectrumUnit Add(string ctn)
        {
            XElement element = new XElement("Unit", new XAttribute("Ctn", ctn));
            container.Add(element);
            StoredSpreadSpectrumUnit unit = new StoredSpreadSpectrumUnit(element, this);
            list.Add(unit);
            newChangesCount++;
            save();
            SpreadSpectrumUnitAdded?.Invoke(this, new SpreadSpectrumUnitEventArgs(unit));
            return unit;
        }

        /// <summary>
        /// Marks the present units as the state CancelChanges returns to.
        /// </summary>
        public void TrackNewChanges()
        {
            trackedState = new XElement(container);
            newChangesCount = 0;
        }

        /// <summary>
        /// Returns to the units as they were at TrackNewChanges: the units of now are deleted and
        /// those of then added again.
        /// </summary>
        public void CancelChanges()
        {
            List<StoredSpreadSpectrumUnit> oldUnits = new List<StoredSpreadSpectrumUnit>(list);
            container.ReplaceNodes(trackedState.Nodes());
            list.Clear();
            list.AddRange(container.Elements("Unit").Select(element => new StoredSpreadSpectrumUnit(element, this)));
            newChangesCount = 0;
            save();
            foreach (StoredSpreadSpectrumUnit unit in oldUnits)
            {
                SpreadSpectrumUnitDeleted?.Invoke(this, new SpreadSpectrumUnitEventArgs(unit));
            }
            foreach (StoredSpreadSpectrumUnit unit in list)
            {
                SpreadSpectrumUnitAdded?.Invoke(this, new SpreadSpectrumUnitEventArgs(unit));
            }
        }

        public IEnumerator<SpreadSpectrumUnit> GetEnumerator()
        {
            return list.Cast<SpreadSpectrumUnit>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void OnChanged(StoredSpreadSpectrumUnit unit)
        {
            if (list.Contains(unit))
            {
                newChangesCount++;
                save();
                SpreadSpectrumUnitChanged?.Invoke(this, new SpreadSpectrumUnitEventArgs(unit));
            }
        }

        internal void Remove(StoredSpreadSpectrumUnit unit)
        {
            if (list.Remove(unit))
            {
                unit.Element.Remove();
                newChangesCount++;
                save();
                SpreadSpectrumUnitDeleted?.Invoke(this, new SpreadSpectrumUnitEventArgs(unit));
            }
        }
    }
}
