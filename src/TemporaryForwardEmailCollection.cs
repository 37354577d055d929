/*
 * Keeps forward-email groups and their transmitters in memory only.
 * TemporaryForwardEmailCollection holds the groups in a List. Its parameterless Add builds a group
 * with default settings, while the typed Add appends a group the caller built. Each
 * TemporaryForwardEmailGroup keeps its settings in fields and its transmitters as
 * TemporaryTransmitter records made by AddTransmitter. Change tracking, cancel and delete do
 * nothing, and NewChangesCount stays 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zennetia.Tdc
{
    public class TemporaryForwardEmailGroup : ForwardEmailGroup
    {
        private string[] destinations;
        private bool subjectFlag;
        private bool googleLinkFlag;
        private SpecialMessageType messageTypes;
        private bool allUnitsFlag;
        private List<Transmitter> transmitters;

        /// <summary>
        /// Pairs a CTN with an IMEI. Both are set only by the constructor, so a listed transmitter
        /// cannot be edited; it can only be cleared and added again.
        /// </summary>
        private class TemporaryTransmitter : Transmitter
        {
            private string ctn;
            private long imei;

            public TemporaryTransmitter(string ctn, long imei)
            {
                this.ctn = ctn;
                this.imei = imei;
            }

            public override string Ctn
            {
                get
                {
                    return ctn;
                }
            }

            public override long Imei
            {
                get
                {
                    return imei;
                }
            }
        }

        public TemporaryForwardEmailGroup(string[] destinations, bool subjectFlag, bool googleLinkFlag, SpecialMessageType messageTypes)
        {
            this.destinations = destinations;
            this.subjectFlag = subjectFlag;
            this.googleLinkFlag = googleLinkFlag;
            this.messageTypes = messageTypes;
            // All-units starts true whatever else the caller passes; only the AllUnitsFlag setter
            // changes it.
            allUnitsFlag = true;

            // Each instance gets its own object, so Equals and GetHashCode below come down to
            // identity: two groups with identical settings still compare unequal.
            obj = new object();
            transmitters = new List<Transmitter>();
        }

        public override void AddTransmitter(string ctn, long imei)
        {
            transmitters.Add(new TemporaryTransmitter(ctn, imei));
        }

        public override void ClearTransmitters()
        {
            transmitters.Clear();
        }
        
        private object obj;
        public override bool Equals(object obj)
        {
            // The parameter hides the field, hence this.obj. A null or non-group argument fails
            // the is test and yields false.
            return obj is TemporaryForwardEmailGroup && this.obj.Equals(((TemporaryForwardEmailGroup)obj).obj);
        }

        public override int GetHashCode()
        {
            return obj.GetHashCode();
        }

        public override void Delete()
        {
            //quite intentionally does nothing
        }

        public override Transmitter[] Transmitters
        {
            // ToArray copies, so changes to the returned array do not reach the stored list.
            get { return transmitters.ToArray(); }
        }

        public override string[] DestinationAddresses
        {
            // Returns the stored array itself, so element edits made through it show up in the
            // group.
            get { return destinations; }
            set { destinations = value; }
        }

        public override bool SubjectFlag
        {
            get { return subjectFlag; }
            set { subjectFlag = value; }
        }

        public override bool GoogleLinkFlag
        {
            get { return googleLinkFlag; }
            set { googleLinkFlag = value; }
        }

        public override SpecialMessageType MessageTypes
        {
            get { return messageTypes; }
            set { messageTypes = value; }
        }

        public override bool AllUnitsFlag
        {
            get { return allUnitsFlag; }
            set { allUnitsFlag = value; }
        }      
    }

    public class TemporaryForwardEmailCollection : ForwardEmailGroupCollection
    {
        private List<ForwardEmailGroup> list;

        public TemporaryForwardEmailCollection()
        {
            list = new List<ForwardEmailGroup>();
        }

        public override int Count
        {
            get { return list.Count; }
        }

        public override ForwardEmailGroup this[int index]
        {
            get
            {
                return list[index];
            }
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
            get {
                return 0;
            }
        }

        public override void TrackNewChanges()
        {
            //quite intentionally does nothing
        }

        public override void CopyTo(Array array, int index)
        {
            // The array must be a ForwardEmailGroup[], or the cast throws InvalidCastException.
            // List.CopyTo then throws if the array lacks room for Count items from index.
            list.CopyTo((ForwardEmailGroup[])array, index);
        }

        public override void CancelChanges()
        {
            //quite intentionally does nothing
        }

        public override ForwardEmailGroup Add()
        {            
            // The defaults are no destinations, subject and Google-link flags on, and all message
            // types. The caller sets the rest through the returned reference.
            ForwardEmailGroup c = new TemporaryForwardEmailGroup(new string[] { }, true, true, SpecialMessageType.All);
            list.Add(c);
            return c;
        }

        public void Add(TemporaryForwardEmailGroup newGroup)
        {
            // There is no null or duplicate check, so the same group can be appended twice.
            list.Add(newGroup);
        }

        public override void Clear()
        {
            list.Clear();
        }

        public override IEnumerator GetEnumerator()
        {
            // Changing the list while this enumerator is in use makes it throw
            // InvalidOperationException.
            return list.GetEnumerator();
        }
    }
}
