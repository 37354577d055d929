using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Zennetia.Tdc
{
    /// <summary>
    /// Typed values kept as attributes of one element of the settings document, each under the
    /// name of the property that reads or writes it; lists are child elements of that name. A
    /// missing or unreadable value reads as the default given. Writing a value that differs from
    /// the stored one calls the change callback, once for all changes between BeginUpdate and
    /// EndUpdate.
    /// </summary>
    internal class SettingsValues
    {
        private readonly Action changed;
        private bool updating;
        private bool changedWhileUpdating;

        public SettingsValues(XElement element, Action changed)
        {
            Element = element;
            this.changed = changed;
        }

        /// <summary>
        /// The element the values are kept in.
        /// </summary>
        public XElement Element { get; set; }

        public T Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {
            object value;
            XAttribute attribute = Element.Attribute(name);
            return attribute != null && TryParse(attribute.Value, typeof(T), out value) ? (T)value : defaultValue;
        }

        /// <summary>
        /// A null value removes the stored one, so it reads back as the default.
        /// </summary>
        public void Set<T>(T value, [CallerMemberName] string name = null)
        {
            string text = value == null ? null : TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(value);
            if (text != (string)Element.Attribute(name))
            {
                Element.SetAttributeValue(name, text);
                OnChanged();
            }
        }

        public string[] GetList([CallerMemberName] string name = null)
        {
            XElement list = Element.Element(name);
            return list == null ? new string[0] : list.Elements("Item").Select(item => item.Value).ToArray();
        }

        public void SetList(string[] values, [CallerMemberName] string name = null)
        {
            Element.SetElementValue(name, null);
            Element.Add(new XElement(name, (values ?? new string[0]).Select(value => new XElement("Item", value))));
            OnChanged();
        }

        public void BeginUpdate()
        {
            updating = true;
        }

        public void EndUpdate()
        {
            updating = false;
            if (changedWhileUpdating)
            {
                changedWhileUpdating = false;
                changed();
            }
        }

        /// <summary>
        /// Calls the change callback, or holds it back until EndUpdate.
        /// </summary>
        public void OnChanged()
        {
            if (updating)
            {
                changedWhileUpdating = true;
            }
            else
            {
                changed();
            }
        }

        /// <summary>
        /// Reads a stored text as a value of the type, with the invariant culture.
        /// </summary>
        public static bool TryParse(string text, Type type, out object value)
        {
            try
            {
                value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                return value != null;
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException || ex.InnerException is FormatException)
            {
                value = null;
                return false;
            }
        }
    }
}
