/*
 * Holds one decoded live uplink message for display and reporting. It keeps the unit identity and
 * receive time, up to ten status type and value pairs, a page table and a recent table with their
 * column lists, the raw payload, and the text source rows. Rows are built by inserting a blank
 * record and then setting fields by column on that latest record, so each Update call needs an
 * Insert before it. SourceRows returns the accumulated rows as one string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zennetia.Tdc
{
    public class LiveUplinkMessage
    {
        private string ctn;
        private string decimalId;
        private string receiveTime;
        /// <summary>
        /// Fixed at ten slots, and only the first statusCount entries hold values. Adding an
        /// eleventh entry through AddStatusField or Error throws IndexOutOfRangeException.
        /// </summary>
        private LiveUplinkStatusTypes[] statusTypes;
        private string[] statusValues;
        private int statusCount;
        private string powerLevel;
        private LiveUplinkPageTypes pageType;
        private List<string[]> pageRows;
        private List<LiveUplinkDataColumns> pageColHeaders;
        /// <summary>
        /// The row most recently added by InsertPageRecord. UpdateFieldForPageRecord writes into
        /// it, and it is the same array object held in pageRows.
        /// </summary>
        private string[] currentPageRecord;
        private List<string[]> recentRows;
        private List<LiveUplinkDataColumns> recentColHeaders;
        private string[] currentRecentRecord;
        private string rawMessage;
        private StringBuilder sourceRows;

        public LiveUplinkMessage(string ctn, string decimalId, string receiveTime, List<LiveUplinkDataColumns> recentColumns)
        {
            this.ctn = ctn;
            this.decimalId = decimalId;
            this.receiveTime = receiveTime;
            this.statusTypes = new LiveUplinkStatusTypes[10];
            this.statusValues = new string[10];
            this.statusCount = 0;
            this.pageType = LiveUplinkPageTypes.None;
            this.pageRows = new List<string[]>();
            this.pageColHeaders = new List<LiveUplinkDataColumns>();
            this.recentRows = new List<string[]>();
            // Stored by reference, so the caller's list defines the recent columns.
            this.recentColHeaders = recentColumns;
            this.rawMessage = string.Empty;
            this.sourceRows = new StringBuilder();
        }

        public string RawMessage
        {
            get { return this.rawMessage; }
            set { this.rawMessage = value; }
        }
        public string SourceRows
        {
            get { return this.sourceRows.ToString(); }
        }
        public LiveUplinkPageTypes PageType
        {
            get { return this.pageType; }
            set { this.pageType = value; }
        }
        public string Ctn
        {
            get { return this.ctn; }
        }
        public string DecimalId
        {
            get { return this.decimalId; }
        }
        public string ReceiveTime
        {
            get { return this.receiveTime; }
        }
        public LiveUplinkStatusTypes[] StatusTypes
        {
            get { return this.statusTypes; }
        }
        public string[] StatusValues
        {
            get { return this.statusValues; }
        }
        public int StatusCount
        {
            get { return this.statusCount; }
        }
        public string PowerLevel
        {
            get { return this.powerLevel; }
            set { this.powerLevel = value; }
        }
        /// <summary>
        /// Write-only. A non-empty value goes into slot 0 and existing entries shift up by one.
        /// Empty strings are ignored, and so is any error set while slot 0 already holds one.
        /// Example: [Power, Temp] with count 2 becomes [Error, Power, Temp] with count 3.
        /// </summary>
        public string Error
        {
            set
            {
                if (value.Length > 0)
                {
                    if(this.statusCount == 0 || this.statusTypes[0] != LiveUplinkStatusTypes.Error)
                    {
                        Array.Copy(this.statusTypes, 0, this.statusTypes, 1, this.statusCount);
                        Array.Copy(this.statusValues, 0, this.statusValues, 1, this.statusCount);
                        this.statusCount++;
                        this.statusTypes[0] = LiveUplinkStatusTypes.Error;
                        this.statusValues[0] = value;
                    }
                }
            }
        }

        /// <summary>
        /// These return the internal lists, so changes made by callers change this message.
        /// </summary>
        public ICollection<string[]> PageRows
        {
            get { return this.pageRows; }
        }
        public ICollection<LiveUplinkDataColumns> PageColHeaders
        {
            get { return this.pageColHeaders; }
        }
        public ICollection<LiveUplinkDataColumns> RecentColHeaders
        {
            get { return this.recentColHeaders; }
        }
        public ICollection<string[]> RecentRows
        {
            get { return this.recentRows; }
        }
        public void AddStatusField(LiveUplinkStatusTypes statusType, string statusValue)
        {
            this.statusTypes[this.statusCount] = statusType;
            this.statusValues[this.statusCount++] = statusValue;
        }

        /// <summary>
        /// The new row gets one empty string for each recent column present at the time of the
        /// call.
        /// </summary>
        public void InsertRecentRecord()
        {
            this.currentRecentRecord = new string[this.recentColHeaders.Count];
            for (int i = 0; i < this.recentColHeaders.Count; ++i)
                this.currentRecentRecord[i] = string.Empty;
            this.recentRows.Add(this.currentRecentRecord);
        }
        /// <summary>
        /// Returns false and leaves the row unchanged when the column is not among the headers.
        /// When headers repeat, the first match is used.
        /// </summary>
        public bool UpdateFieldForRecentRecord(LiveUplinkDataColumns recentColumn, string value)
        {
            int colIndex = this.recentColHeaders.IndexOf(recentColumn);
            if(colIndex >= 0)
                this.currentRecentRecord[colIndex] = value;
            return colIndex >= 0;
        }

        public void InsertPageRecord()
        {
            this.currentPageRecord = new string[this.pageColHeaders.Count];
            for (int i = 0; i < this.pageColHeaders.Count; ++i)
                this.currentPageRecord[i] = string.Empty;
            this.pageRows.Add(this.currentPageRecord);
        }
        public bool UpdateFieldForPageRecord(LiveUplinkDataColumns pageColumn, string value)
        {
            int colIndex = this.pageColHeaders.IndexOf(pageColumn);
            if (colIndex >= 0)
                this.currentPageRecord[colIndex] = value;
            return colIndex >= 0;
        }

        public void AddSourceRow(string row)
        {
            // AppendLine adds Environment.NewLine after each row, so batches joined by the report
            // generator keep their rows on separate lines.
            this.sourceRows.AppendLine(row);
        }

        public void CompactSourceRow()
        {
            // Trims the buffer to the current text plus one character; later appends grow it
            // again.
            this.sourceRows.Capacity = this.sourceRows.Length + 1;
        }

        /// <summary>
        /// Replaces the list by reference. Rows inserted earlier keep their old width, so call this
        /// before InsertPageRecord.
        /// </summary>
        public void SetPageColumns(List<LiveUplinkDataColumns> columns)
        {
            this.pageColHeaders = columns;
        }
    }
}
