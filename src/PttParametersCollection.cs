using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    public delegate void PttParametersChangedEventHandler(object sender, PttParameters parameters);

    /// <summary>
    /// The transmitters stored with the settings.
    /// </summary>
    public class PttParametersCollection : IEnumerable<PttParameters>
    {
        private readonly Func<bool> save;
        private readonly List<PttParameters> list = new List<PttParameters>();
        private XElement container;

        public event PttParametersChangedEventHandler PttParametersAdded;
        public event PttParametersChangedEventHandler PttParametersChanged;
        public event PttParametersChangedEventHandler PttParametersDeleting;
        public event PttParametersChangedEventHandler PttParametersDeleted;

        internal PttParametersCollection(Func<bool> save)
        {
            this.save = save;
        }

        internal void Load(XElement newContainer)
        {
            container = newContainer;
            list.Clear();
            list.AddRange(container.Elements("Ptt").Select(element => new PttParameters(element, this)));
        }

        /// <summary>
        /// Adds a transmitter of the type with its CTN and parameter file.
        /// </summary>
        public PttParameters Add(TxParametersType type, string ctn, string tpfName)
        {
            XElement element = new XElement("Ptt");
            container.Add(element);
            PttParameters parameters = new PttParameters(element, this);
            list.Add(parameters);
            parameters.BeginUpdate();
            parameters.TxType = type;
            parameters.Ctn = ctn;
            parameters.TpfName = tpfName;
            parameters.EndUpdate();
            PttParametersAdded?.Invoke(this, parameters);
            return parameters;
        }

        /// <summary>
        /// Every active transmitter of the type.
        /// </summary>
        public PttParameters[] RetrieveAllActive(TxParametersType type)
        {
            return list.Where(p => p.TxType == type && p.DecodingStatus != DecodingState.Inactive).ToArray();
        }

        /// <summary>
        /// The active transmitter of the type with the CTN, or null.
        /// </summary>
        public PttParameters RetrieveActive(TxParametersType type, string ctn)
        {
            return RetrieveAllActive(type).FirstOrDefault(p => p.Ctn == ctn);
        }

        /// <summary>
        /// The transmitter of the type with the CTN and parameter file, or null.
        /// </summary>
        public PttParameters Retrieve(TxParametersType type, string ctn, string tpfName)
        {
            return list.FirstOrDefault(p => p.TxType == type && p.Ctn == ctn && string.Equals(p.TpfName, tpfName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Every Argos transmitter with the decimal ID, whatever its state.
        /// </summary>
        public PttParameters[] RetrieveByArgosId(string decimalId)
        {
            return list.Where(p => p.TxType == TxParametersType.Argos && p.DecimalId == decimalId).ToArray();
        }

        /// <summary>
        /// The Argos transmitter with the decimal ID that is to be decoded, or null.
        /// </summary>
        public PttParameters RetrieveArgosDecoding(string decimalId)
        {
            return RetrieveByArgosId(decimalId).FirstOrDefault(p => p.DecodingStatus == DecodingState.ActiveAndDecode);
        }

        /// <summary>
        /// The active Argos transmitter with the decimal ID that is not decoded, or null.
        /// </summary>
        public PttParameters RetrieveArgosActiveNoDecode(string decimalId)
        {
            return RetrieveByArgosId(decimalId).FirstOrDefault(p => p.DecodingStatus == DecodingState.ActiveNoDecode);
        }

        public IEnumerator<PttParameters> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void OnChanged(PttParameters parameters)
        {
            save();
            if (list.Contains(parameters))
            {
                PttParametersChanged?.Invoke(this, parameters);
            }
        }

        internal void Remove(PttParameters parameters)
        {
            if (list.Contains(parameters))
            {
                PttParametersDeleting?.Invoke(this, parameters);
                list.Remove(parameters);
                parameters.Element.Remove();
                save();
                PttParametersDeleted?.Invoke(this, parameters);
            }
        }
    }
}
