namespace Zennetia.Tdc.Reports
{
    /// <summary>
    /// How a time value of a record is to be read: a date and time, a time of day, a day of the
    /// week, or an absolute span.
    /// </summary>
    public enum DateType
    {
        DateTime,
        TimeOfDay,
        DayOfWeek,
        Absolute
    }
}
