using System;

namespace Zennetia.Tdc.HelperClasses
{
    /// <summary>
    /// A list entry: the text shown, and the object it stands for. Entries sort by their text.
    /// </summary>
    public class StringAndTagClass<T> : IComparable
    {
        public StringAndTagClass(string displayString, T tag)
        {
            DisplayString = displayString;
            Tag = tag;
        }

        public string DisplayString { get; set; }

        public T Tag { get; private set; }

        public int CompareTo(object obj)
        {
            StringAndTagClass<T> other = obj as StringAndTagClass<T>;
            return string.Compare(DisplayString, other == null ? null : other.DisplayString, StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return DisplayString;
        }
    }
}
