namespace Zennetia.Tdc
{
    /// <summary>
    /// A forwarding rule: which priority messages of which transmitters go to which addresses, and
    /// in what form.
    /// </summary>
    public abstract class ForwardEmailGroup
    {
        public abstract Transmitter[] Transmitters { get; }

        public abstract string[] DestinationAddresses { get; set; }

        /// <summary>
        /// True sends a full e-mail with a subject; false a shortened message for SMS.
        /// </summary>
        public abstract bool SubjectFlag { get; set; }

        /// <summary>
        /// True links the location to Google Maps; false to Apple Maps.
        /// </summary>
        public abstract bool GoogleLinkFlag { get; set; }

        public abstract SpecialMessageType MessageTypes { get; set; }

        /// <summary>
        /// True applies the rule to every transmitter, whatever Transmitters holds.
        /// </summary>
        public abstract bool AllUnitsFlag { get; set; }

        public abstract void AddTransmitter(string ctn, long imei);

        public abstract void ClearTransmitters();

        /// <summary>
        /// Removes the rule from its collection.
        /// </summary>
        public abstract void Delete();

        public void AddTransmitter(string ctn)
        {
            AddTransmitter(ctn, 0);
        }

        public void AddTransmitter(long imei)
        {
            AddTransmitter(string.Empty, imei);
        }

        /// <summary>
        /// Starts a group of changes that are stored together at EndUpdate.
        /// </summary>
        public virtual void BeginUpdate()
        {
        }

        public virtual void EndUpdate()
        {
        }
    }
}
