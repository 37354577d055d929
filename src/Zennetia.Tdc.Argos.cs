namespace Zennetia.Tdc
{
    /// <summary>
    /// Specifies whether to download new or all data from the Argos server
    /// </summary>
    public enum ArgosDownloadDataType
    {
        /// <summary>
        /// Download all available data
        /// </summary>
        All,
        /// <summary>
        /// Only download new data since the last download (use after creating new devices or after importing database)
        /// </summary>
        NewDataOnly,
        /// <summary>
        /// Only download data within defined date range
        /// </summary>
        DateRange,
    }
    #region Event Args
    /// <summary>
    /// Passes information about changes to the currently selected Argos download unit (Affix collar)
    /// </summary>
    /// <param name="sender">Object that raised the event</param>
    /// <param name="e">Other information about the event</param>
    public delegate void ArgosDownloadUnitChangedEventHandler(object sender, ArgosDownloadUnitEventArgs e);
    /// <summary>
    /// Passes information about changes to the currently selected Argos account (login)
    /// </summary>
    /// <param name="sender">Object that raised the event</param>
    /// <param name="e">Other information about the event</param>
    public delegate void ArgosLoginChangedEventHandler(object sender, ArgosLoginEventArgs e);
    #endregion
}
