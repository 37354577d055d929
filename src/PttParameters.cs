using System.Xml.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// One transmitter the user keeps in My Transmitters: its IDs, parameter file and decoding
    /// state, stored with the settings. Each change is saved and raises PttParametersChanged, once
    /// for a group of changes between BeginUpdate and EndUpdate. Parameters found in a file but not
    /// kept (no collection owns them) are changed in memory only.
    /// </summary>
    public class PttParameters
    {
        private readonly SettingsValues values;
        private readonly PttParametersCollection owner;

        internal PttParameters(XElement element, PttParametersCollection owner)
        {
            this.owner = owner;
            values = new SettingsValues(element, () => owner?.OnChanged(this));
        }

        internal XElement Element
        {
            get { return values.Element; }
        }

        public TxParametersType TxType
        {
            get { return values.Get(TxParametersType.Argos); }
            set { values.Set(value); }
        }

        public string Ctn
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The Argos ID in decimal; a Globalstar transmitter's ESN.
        /// </summary>
        public string DecimalId
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The Argos ID in hex, as uplink receivers show it.
        /// </summary>
        public string HexId
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public string Imei
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The full path of the parameter file (TPF).
        /// </summary>
        public string TpfName
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public string Model
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public string Family
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        public ProductModelType ModelType
        {
            get { return values.Get(ProductModelType.Unknown); }
            set { values.Set(value); }
        }

        /// <summary>
        /// When the parameters were programmed, UTC, as "yyyy.MM.dd HH:mm:ss"; empty when unknown.
        /// </summary>
        public string LoadTimeStamp
        {
            get { return values.Get(""); }
            set { values.Set(value); }
        }

        /// <summary>
        /// The parameter file's last write time (UTC ticks) when it was last read; 0 when never.
        /// </summary>
        public long FileTimeStamp
        {
            get { return values.Get(0L); }
            set { values.Set(value); }
        }

        public DecodingState DecodingStatus
        {
            get { return values.Get(DecodingState.ActiveAndDecode); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Which priority-message workaround the unit's firmware needs; below 0 when not known yet.
        /// </summary>
        public int IridiumMortalityType
        {
            get { return values.Get(-1); }
            set { values.Set(value); }
        }

        /// <summary>
        /// Holds back the Changed event until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            values.BeginUpdate();
        }

        public void EndUpdate()
        {
            values.EndUpdate();
        }

        /// <summary>
        /// Removes the transmitter from the settings.
        /// </summary>
        public void Delete()
        {
            owner?.Remove(this);
        }
    }
}
