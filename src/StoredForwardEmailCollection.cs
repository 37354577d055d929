/*
 * Keeps a list of group wrappers in step with the "Group" child elements of an XML container, so
 * that each edit goes to the XML, raises a change counter and calls the save delegate. Load must
 * come first, because the container is null until then and every member that edits or copies it
 * would throw. TrackNewChanges takes a deep copy of the container as a snapshot, and CancelChanges
 * puts that copy back, builds new wrappers and saves. A group reports its edits through the
 * owner's OnChanged only while it is still in the owner's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// The forwarding rules stored with the settings.
    /// </summary>
    public class StoredForwardEmailCollection : ForwardEmailGroupCollection
    {
        /// <summary>
        /// Called after every counted change and after a cancel; its bool result is ignored here.
        /// </summary>
        private readonly Func<bool> save;
        private readonly List<StoredForwardEmailGroup> list = new List<StoredForwardEmailGroup>();
        private XElement container;
        /// <summary>
        /// Deep copy taken by TrackNewChanges; CancelChanges restores the container from it.
        /// </summary>
        private XElement trackedState;
        /// <summary>
        /// Number of OnChanged calls since the last snapshot or cancel; for example, Add followed
        /// by Clear gives 2.
        /// </summary>
        private int newChangesCount;

        internal StoredForwardEmailCollection(Func<bool> save)
        {
            this.save = save;
        }

        internal void Load(XElement newContainer)
        {
            container = newContainer;
            // Rebuild runs before TrackNewChanges so that the snapshot and the wrappers describe
            // the same loaded XML with a count of zero; Load itself never calls save.
            Rebuild();
            TrackNewChanges();
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override ForwardEmailGroup this[int index]
        {
            get { return list[index]; }
        }

        public override object SyncRoot
        {
            get { return list; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override int NewChangesCount
        {
            get { return newChangesCount; }
        }

        public override void TrackNewChanges()
        {
            // The XElement copy constructor copies deeply, so later edits to the container leave
            // the snapshot unchanged.
            trackedState = new XElement(container);
            newChangesCount = 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        public override void CancelChanges()
        {
            // LINQ to XML copies nodes that already have a parent when they are added elsewhere,
            // so the snapshot keeps its children and a second cancel restores the same state.
            container.ReplaceNodes(trackedState.Nodes());
            // New wrappers replace the old ones, so group objects read before the cancel no longer
            // match list entries, and their edits stop being counted or saved.
            Rebuild();
            newChangesCount = 0;
            save();
        }

        /// <summary>
        /// The new rule has no destinations, the subject and link flags on, all message types and
        /// all units.
        /// </summary>
        public override ForwardEmailGroup Add()
        {
            XElement element = new XElement("Group", new XAttribute("SubjectFlag", true), new XAttribute("GoogleLinkFlag", true),
                new XAttribute("MessageTypes", SpecialMessageType.All), new XAttribute("AllUnitsFlag", true));
            // Appending both the element and the wrapper keeps the list in the same order as the
            // Group elements, as Rebuild would build it.
            container.Add(element);
            StoredForwardEmailGroup group = new StoredForwardEmailGroup(element, this);
            list.Add(group);
            OnChanged();
            return group;
        }

        public override void Clear()
        {
            // Removes every child node of the container, not only the Group elements.
            container.RemoveNodes();
            list.Clear();
            OnChanged();
        }

        public override IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        private void Rebuild()
        {
            list.Clear();
            // Only direct "Group" children become wrappers, and each wraps the live element, so
            // edits go straight into the container.
            list.AddRange(container.Elements("Group").Select(element => new StoredForwardEmailGroup(element, this)));
        }

        private void OnChanged()
        {
            // The counter goes up before save runs, even if save returns false.
            newChangesCount++;
            save();
        }

        /// <summary>
        /// A rule stored with the settings. Changes between BeginUpdate and EndUpdate are stored
        /// once, at EndUpdate.
        /// </summary>
        private class StoredForwardEmailGroup : ForwardEmailGroup
        {
            /// <summary>
            /// Wraps the group's own element, with this group's OnChanged as the change callback.
            /// </summary>
            private readonly SettingsValues values;
            private readonly StoredForwardEmailCollection owner;

            public StoredForwardEmailGroup(XElement element, StoredForwardEmailCollection owner)
            {
                this.owner = owner;
                values = new SettingsValues(element, OnChanged);
            }

            public override Transmitter[] Transmitters
            {
                get
                {
                    // Builds a new array on each read. A missing Imei attribute makes the long
                    // cast throw, while a missing Ctn reads as null.
                    return values.Element.Elements("Transmitter")
                        .Select(element => new StoredTransmitter((string)element.Attribute("Ctn"), (long)element.Attribute("Imei"))).ToArray();
                }
            }

            public override string[] DestinationAddresses
            {
                get { return values.GetList(); }
                set { values.SetList(value); }
            }

            public override bool SubjectFlag
            {
                get { return values.Get(true); }
                set { values.Set(value); }
            }

            public override bool GoogleLinkFlag
            {
                get { return values.Get(true); }
                set { values.Set(value); }
            }

            public override SpecialMessageType MessageTypes
            {
                get { return values.Get(SpecialMessageType.All); }
                set { values.Set(value); }
            }

            public override bool AllUnitsFlag
            {
                get { return values.Get(true); }
                set { values.Set(value); }
            }

            public override void AddTransmitter(string ctn, long imei)
            {
                // A null ctn is stored as an empty string.
                values.Element.Add(new XElement("Transmitter", new XAttribute("Ctn", ctn ?? string.Empty), new XAttribute("Imei", imei)));
                values.OnChanged();
            }

            public override void ClearTransmitters()
            {
                values.Element.Elements("Transmitter").Remove();
                values.OnChanged();
            }

            public override void Delete()
            {
                // Remove returns false for a group that is already deleted, so a second Delete
                // changes nothing and is not counted.
                if (owner.list.Remove(this))
                {
                    values.Element.Remove();
                    owner.OnChanged();
                }
            }

            public override void BeginUpdate()
            {
                values.BeginUpdate();
            }

            public override void EndUpdate()
            {
                values.EndUpdate();
            }

            private void OnChanged()
            {
                // The Contains check stops a deleted or replaced group from counting or saving
                // edits to its element, which is now detached.
                if (owner.list.Contains(this))
                {
                    owner.OnChanged();
                }
            }
        }

        private class StoredTransmitter : Transmitter
        {
            private readonly string ctn;
            private readonly long imei;

            public StoredTransmitter(string ctn, long imei)
            {
                this.ctn = ctn;
                this.imei = imei;
            }

            public override string Ctn
            {
                get { return ctn; }
            }

            public override long Imei
            {
                get { return imei; }
            }
        }
    }
}
