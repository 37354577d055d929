/*
 * Builds and tears down the live uplink part of the main form: two icon maps holding the two
 * states of each status type, the column headers for the page and recent data views, and the
 * communication object, decoder and per-unit message stores. Each Initialize method creates
 * dictionaries that the matching Dispose method later walks, disposes and sets to null.
 * DisposeLiveUplinkColumns does not check its maps for null, so it must follow
 * InitializeLiveUplinkColumns. The communication object may be a loaned instance. Source switches
 * and DisposeUplinkMembers leave the loaned instance alone, and DisposeLiveUplink disposes it
 * last. Power suspend and resume notifications are handed to the UI thread through Invoke.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Collections;
using System.Collections.Concurrent;

namespace Zennetia.Tdc
{
	public partial class MainForm : Form
	{
        #region Live Uplink methods

        /// <summary>
        /// Frees every bitmap in both status icon maps and drops the maps. Each map is checked for
        /// null first, so a second call, or a call before InitializeLiveUplinkStatusIcons, leaves
        /// the maps untouched and only repeats the status field reset.
        /// </summary>
        private void DisposeLiveUplinkStatusIcons()
        {
            // The status fields are reset with null arguments before any bitmap in the maps is
            // disposed, so nothing is handed a disposed bitmap after this point.
            UpdateStatusFields(null, null, 0);

            if (liveUplinkStatusTypeToBitmap0 != null)
            {
                foreach (Bitmap bitmap in liveUplinkStatusTypeToBitmap0.Values)
                {
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                }
                // Clearing and then nulling the field means any later null test sees the map as
                // gone, and the disposed bitmaps can no longer be reached through it.
                liveUplinkStatusTypeToBitmap0.Clear();
                liveUplinkStatusTypeToBitmap0 = null;
            }

            if (liveUplinkStatusTypeToBitmap1 != null)
            {
                foreach (Bitmap bitmap in liveUplinkStatusTypeToBitmap1.Values)
                {
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                }
                liveUplinkStatusTypeToBitmap1.Clear();
                liveUplinkStatusTypeToBitmap1 = null;
            }
        }

        /// <summary>
        /// Builds two maps keyed by every value of the status enum. Map 0 holds the icon for the 0
        /// state of each status and map 1 the icon for the 1 state. The icons are loaded as
        /// embedded resources through Bitmap(Type, string), which looks the name up in MainForm's
        /// assembly, qualified by MainForm's namespace.
        /// </summary>
        private void InitializeLiveUplinkStatusIcons()
        {
            liveUplinkStatusTypeToBitmap0 = new Dictionary<LiveUplinkStatusTypes, Bitmap>();
            liveUplinkStatusTypeToBitmap1 = new Dictionary<LiveUplinkStatusTypes, Bitmap>();
            string rootName;

            foreach (LiveUplinkStatusTypes statusType in Enum.GetValues(typeof(LiveUplinkStatusTypes)))
            {
                // Error does not follow the root name plus 0/1 suffix pattern, so it gets two
                // separately named icons and skips the switch below.
                if (statusType == LiveUplinkStatusTypes.Error)
                {
                    liveUplinkStatusTypeToBitmap0.Add(statusType, new Bitmap(typeof(MainForm), "icons.errorOther.ico"));
                    liveUplinkStatusTypeToBitmap1.Add(statusType, new Bitmap(typeof(MainForm), "icons.errorCRC.ico"));
                    continue;
                }

                switch (statusType)
                {
                    case LiveUplinkStatusTypes.DigitalInput1: rootName = "digitalInput1Value"; break;
                    case LiveUplinkStatusTypes.DigitalInput2: rootName = "digitalInput2Value"; break;
                    case LiveUplinkStatusTypes.DigitalInput3: rootName = "digitalInput3Value"; break;
                    case LiveUplinkStatusTypes.DigitalInput4: rootName = "digitalInput4Value"; break;
                    case LiveUplinkStatusTypes.MotionDetectedFlag: rootName = "motionDetectedValue"; break;
                    case LiveUplinkStatusTypes.DataloggerMessageFlag: rootName = "dataloggerMessageFlagValue"; break;
                    case LiveUplinkStatusTypes.LowVoltage: rootName = "lowVoltageValue"; break;
                    case LiveUplinkStatusTypes.Mortality: rootName = "mortalityValue"; break;
                    case LiveUplinkStatusTypes.TrapTriggeredFlag: rootName = "trapValue"; break;
                    case LiveUplinkStatusTypes.SaltwaterFailsafe: rootName = "saltwaterFailsafeValue"; break;
                    case LiveUplinkStatusTypes.PredeploymentFlag: rootName = "predeploymentValue"; break;
                    // Any enum value not listed here gets an empty root name, which gives the
                    // resource names "icons.0.ico" and "icons.1.ico". If no resource has that
                    // name, the Bitmap constructor throws and initialization stops part way.
                    default: rootName = String.Empty; break;
                }

                // Example: DigitalInput1 has the root "digitalInput1Value", so map 0 loads
                // "icons.digitalInput1Value0.ico" and map 1 loads "icons.digitalInput1Value1.ico".
                // The invariant culture keeps the formatted name independent of the user's locale.
                liveUplinkStatusTypeToBitmap0.Add(statusType, new Bitmap(typeof(MainForm), String.Format(CultureInfo.InvariantCulture, "icons.{0}0.ico", rootName)));
                liveUplinkStatusTypeToBitmap1.Add(statusType, new Bitmap(typeof(MainForm), String.Format(CultureInfo.InvariantCulture, "icons.{0}1.ico", rootName)));
            }
        }

        /// <summary>
        /// Removes all columns from both data views, then disposes every header held by the page
        /// and recent maps and drops the maps. The maps are dereferenced without a null check, so
        /// this must run after InitializeLiveUplinkColumns and only once per initialization.
        /// </summary>
        private void DisposeLiveUplinkColumns()
        {
            // ListView.Clear removes both items and columns, so the headers are detached from the
            // views before they are disposed below.
            pageDataView.Clear();
            recentDataView.Clear();

            foreach (ColumnHeader header in liveUplinkDataColumnEnumToPageColumn.Values)
            {
                header.Dispose();
            }
            liveUplinkDataColumnEnumToPageColumn.Clear();
            liveUplinkDataColumnEnumToPageColumn = null;

            foreach (ColumnHeader header in liveUplinkDataColumnEnumToRecentColumn.Values)
            {
                header.Dispose();
            }
            liveUplinkDataColumnEnumToRecentColumn.Clear();
            liveUplinkDataColumnEnumToRecentColumn = null;
        }

        /// <summary>
        /// Creates one titled header for each data column, in a fixed display order, keyed by enum
        /// value. It sizes each header to the wider of its title and a sample of the widest value
        /// expected in that column. It then gives the recent view its own cloned set with the same
        /// text and width.
        /// </summary>
        private void InitializeLiveUplinkColumns()
        {
            // The capacity is the number of enum values, so the map does not have to grow as every
            // column is added.
            liveUplinkDataColumnEnumToPageColumn = new Dictionary<LiveUplinkDataColumns, ColumnHeader>(Enum.GetValues(typeof(LiveUplinkDataColumns)).Length);
            ColumnHeader columnHeader;

            // Two temporary detail-mode views used only for measuring. headerListView holds the
            // real headers, and sizeListView holds a parallel header per column whose text is a
            // sample value. Both are filled in the same order, so index i in one matches index i
            // in the other.
            ListView headerListView = new ListView();
            headerListView.View = View.Details;
            ListView sizeListView = new ListView();
            sizeListView.View = View.Details;

            // Each block follows the same steps: create the titled header, add it to
            // headerListView and to the map, then add a sizing header with sample text at the same
            // index. Dropping either add shifts every later width comparison by one column.
            columnHeader = new ColumnHeader(); columnHeader.Text = "Acquisition Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.AcquisitionTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Acquisition Start Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.AcquisitionStartTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "GPS Fix Start";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsAcquisitionStartTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "GPS Fix Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsAcquisitionTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "GPS Fix Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsFixTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Fix Attempt";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsFixAttempt, columnHeader);
            // Here the sizing text is a word rather than a number, so the column is as wide as
            // that text when it is wider than the title.
            columnHeader = new ColumnHeader(); columnHeader.Text = "Resolved QFP";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Latitude";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsLatitude, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "-90.000000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Longitude";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsLongitude, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "-180.000000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "UTM Zone";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsUtmZone, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "20W";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "UTM Northing";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsUtmNorthing, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "9328000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "UTM Easting";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsUtmEasting, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "833000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Altitude";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsAltitude, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Speed";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsSpeed, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "655.35";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Heading";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsHeading, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "360.0";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Horizontal Error";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsHorizontalError, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "655.35";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "PDOP";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsPosDilution, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "25.5";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Satellite Bitmap";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsSatBitmap, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "0x00000000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Geofence Count";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsGeofenceCount, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "0000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Geofence List";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.GpsGeofenceList, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "0000";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Activity Start Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.ActivityAcquisitionStartTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Activity End Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.ActivityAcquisitionTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Activity Count";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.ActivityCount, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Acquisition Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.TemperatureAcquisitionTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Temperature";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.Temperature, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "-40";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Acquisition Start Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.UnderwaterAcquisitionStartTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Acquisition Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.UnderwaterAcquisitionTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Underwater Percentage";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.UnderwaterPercentage, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "100.000%";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Count";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveCount, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Average Dive Duration";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.AverageDiveDuration, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Duration Standard Deviation";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.StDevDiveDuration, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Maximum Dive Duration";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.MaximumDiveDuration, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Maximum Dive Depth";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.MaximumDiveDepth, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "4095";
            sizeListView.Columns.Add(columnHeader);

            // The loops rely on consecutive enum values starting at each first member. Here i =
            // 1..10 maps to DurationLimit1Count + 0 through + 9. If the enum were reordered,
            // columns would map to the wrong member, or Add would throw on a duplicate key.
            for (int i = 1; i <= 10; ++i)
            {
                columnHeader = new ColumnHeader();
                columnHeader.Text = String.Format(CultureInfo.InvariantCulture, "Duration Limit {0} Count", i);
                headerListView.Columns.Add(columnHeader);
                liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DurationLimit1Count + (i - 1), columnHeader);
                columnHeader = new ColumnHeader();
                columnHeader.Text = "65535";
                sizeListView.Columns.Add(columnHeader);
            }

            // 32 layer percentage columns. For example, i = 5 gives the title "Layer 5 %" and the
            // key Layer1 + 4, sized against a sample of "100.000%".
            for (int i = 1; i <= 32; ++i)
            {
                columnHeader = new ColumnHeader();
                columnHeader.Text = String.Format(CultureInfo.InvariantCulture, "Layer {0} %", i);
                headerListView.Columns.Add(columnHeader);
                liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.Layer1 + (i - 1), columnHeader);
                columnHeader = new ColumnHeader();
                columnHeader.Text = "100.000%";
                sizeListView.Columns.Add(columnHeader);
            }

            // The same pattern for 32 per-layer dive counts, starting at Layer1DiveCount.
            for (int i = 1; i <= 32; ++i)
            {
                columnHeader = new ColumnHeader();
                columnHeader.Text = String.Format(CultureInfo.InvariantCulture, "Layer {0} Dive Count", i);
                headerListView.Columns.Add(columnHeader);
                liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.Layer1DiveCount + (i - 1), columnHeader);
                columnHeader = new ColumnHeader();
                columnHeader.Text = "65535";
                sizeListView.Columns.Add(columnHeader);
            }

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Reference Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveReferenceTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive #";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveNumber, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "255";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Start Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveStartTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive End Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveEndTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Duration";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveDuration, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Depth";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveDepth, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "4095";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Dive Lunge Count";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveLungeCounter, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Profile Pt Interval";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveProfilePointInterval, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "65535";
            sizeListView.Columns.Add(columnHeader);

            // 32 dive profile point columns, keyed from DiveProfilePoint1 upward, each sized
            // against a four-digit sample.
            for (int i = 1; i <= 32; ++i)
            {
                columnHeader = new ColumnHeader();
                columnHeader.Text = String.Format(CultureInfo.InvariantCulture, "Profile Pt {0}", i);
                headerListView.Columns.Add(columnHeader);
                liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.DiveProfilePoint1 + (i - 1), columnHeader);
                columnHeader = new ColumnHeader();
                columnHeader.Text = "4095";
                sizeListView.Columns.Add(columnHeader);
            }

            columnHeader = new ColumnHeader(); columnHeader.Text = "Transmission Count";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.TransmissionCount, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "999999";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Battery Voltage T1";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.BatteryVoltageT1, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "9.999";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Battery Voltage T2";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.BatteryVoltageT2, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "9.999";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Battery Voltage T3";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.BatteryVoltageT3, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "9.999";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Transmission Efficiency Indicator";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.TransmissionEfficiencyIndicator, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "15";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Lunge Detection Mean";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.LungeDetectionMean, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "999";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Lunge Detection Stdev";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.LungeDetectionStdev, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "999";
            sizeListView.Columns.Add(columnHeader);

            // Eight analog input columns, keyed from AnalogInput1 upward, with titles "Analog 1"
            // through "Analog 8".
            for (int i = 1; i <= 8; ++i)
            {
                columnHeader = new ColumnHeader();
                columnHeader.Text = String.Format(CultureInfo.InvariantCulture, "Analog {0}", i);
                headerListView.Columns.Add(columnHeader);
                liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.AnalogInput1 + (i - 1), columnHeader);
                columnHeader = new ColumnHeader();
                columnHeader.Text = "65535";
                sizeListView.Columns.Add(columnHeader);
            }

            columnHeader = new ColumnHeader(); columnHeader.Text = "Trap Trigger Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.TrapTriggerTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            columnHeader = new ColumnHeader(); columnHeader.Text = "Release Time";
            headerListView.Columns.Add(columnHeader);
            liveUplinkDataColumnEnumToPageColumn.Add(LiveUplinkDataColumns.ReleaseTime, columnHeader);
            columnHeader = new ColumnHeader(); columnHeader.Text = "2006.08.08 20:00:00";
            sizeListView.Columns.Add(columnHeader);

            // HeaderSize fits each column to its title text. Six pixels are then added to every
            // titled column as a margin.
            headerListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            foreach (ColumnHeader header in headerListView.Columns)
            {
                header.Width += 6;
            }
            // The sizing headers are fitted to their sample text, and each column keeps the larger
            // of the two widths. For example, "Temperature" is wider than "-40", so the title
            // width plus 6 is kept; "-180.000000" may be wider than "Longitude", in which case the
            // sample width replaces it.
            sizeListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            for (int i = 0; i < headerListView.Columns.Count; ++i)
            {
                if (headerListView.Columns[i].Width < sizeListView.Columns[i].Width)
                {
                    headerListView.Columns[i].Width = sizeListView.Columns[i].Width;
                }
            }

            // The sizing headers are disposed because nothing else holds them. The real headers
            // are only cleared from headerListView, not disposed, because the same objects live on
            // in the page map.
            foreach (ColumnHeader header in sizeListView.Columns)
            {
                header.Dispose();
            }
            sizeListView.Columns.Clear();
            sizeListView.Dispose();
            headerListView.Columns.Clear();
            headerListView.Dispose();

            // The recent view gets clones, so each view owns separate header objects with the same
            // text and measured width. The clones are made after the width pass, so they carry the
            // final widths.
            liveUplinkDataColumnEnumToRecentColumn = new Dictionary<LiveUplinkDataColumns, ColumnHeader>(Enum.GetValues(typeof(LiveUplinkDataColumns)).Length);
            foreach (KeyValuePair<LiveUplinkDataColumns, ColumnHeader> kvp in liveUplinkDataColumnEnumToPageColumn)
            {
                liveUplinkDataColumnEnumToRecentColumn.Add(kvp.Key, (ColumnHeader)kvp.Value.Clone());
            }
        }

        /// <summary>
        /// Shows the PC time checkbox only to factory users and resizes the port group to match.
        /// The early comparison means the layout shift is applied once per change of state and
        /// never stacks. Showing the checkbox grows the group by extraUplinkPortHeight and moves
        /// the label, picture box and combo up by half that amount; hiding it reverses both.
        /// Example: a height of 25 gives +25 height and a 12 pixel upward shift, since 12.5 is
        /// truncated by the cast.
        /// </summary>
        private void UpdateVisibilityOfFactoryOnlyLiveUplink()
        {
            if (usePcTimeVisible != Authorization.IsFactoryUser)
            {
                usePcTimeVisible = Authorization.IsFactoryUser;

                usePcTimeCheckbox.Visible = usePcTimeVisible;
                int deltaHeight = (int)extraUplinkPortHeight;
                int deltaOffset = (int)(extraUplinkPortHeight / 2d);
                if (!usePcTimeVisible)
                {
                    // Negating both deltas turns the growth and the upward shift into a shrink and
                    // a downward shift, undoing the shown layout.
                    deltaHeight *= -1;
                    deltaOffset *= -1;
                }
                uplinkPortGroup.Height += deltaHeight;
                uplinkPortLabel.Top -= deltaOffset;
                uplinkPictureBox.Top -= deltaOffset;
                uplinkPortCB.Top -= deltaOffset;
            }
        }

        /// <summary>
        /// Leaves live uplink mode: it stops the uplink, hides the status box and reset button, and
        /// disposes the communication object unless it is the loaned one. The loaned instance is
        /// kept so OnSourceChangedToLiveUplink can pick it up again.
        /// </summary>
        private void OnSourceChangedFromLiveUplink()
        {
            OnLiveUplinkStop();
            liveStatusTB.Visible = false;
            resetButton.Visible = false;
            if ((liveUplinkComm != loanedUplinkComm) && (liveUplinkComm != null))
            {
                liveUplinkComm.Dispose();
                liveUplinkComm = null;
            }
            sourceTabControl.Focus();
        }

        /// <summary>
        /// Enters live uplink mode. If the loaned communication object already uses the port named
        /// in the port combo, it is reused as is and not started again. Otherwise a new object is
        /// created for that port and started.
        /// </summary>
        private void OnSourceChangedToLiveUplink()
        {
            resetButton.Visible = true;
            liveStatusTB.Visible = true;
            if ((loanedUplinkComm != null) && (loanedUplinkComm.SelectedPort == uplinkPortCB.Text))
            {
                liveUplinkComm = loanedUplinkComm;
                return;
            }

            liveUplinkComm = new LiveUplinkCommunication(this, uplinkPortCB.Text);
            liveUplinkComm.Start();
        }

        #region Terminate methods

        /// <summary>
        /// Releases the communication object and decoder and drops the message stores. A loaned
        /// communication object is only unlinked here, not disposed; DisposeLiveUplink disposes it
        /// separately.
        /// </summary>
        private void DisposeUplinkMembers()
        {
            if (liveUplinkComm != null)
            {
                if (loanedUplinkComm != liveUplinkComm)
                {
                    liveUplinkComm.Dispose();
                }
                liveUplinkComm = null;
            }

            if (liveUplinkDecoder != null)
            {
                liveUplinkDecoder.Dispose();
                liveUplinkDecoder = null;
            }

            // The message maps and list are only set to null, not cleared. InitializeUplinkMembers
            // creates fresh ones for the next session.
            liveUplinkCtnToMessages = null;
            liveUplinkCtnToMessageCount = null;
            liveUplinkAllMessages = null;
            liveUplinkCtnToResolutionAndRange = null;
            liveUplinkCtnToProductModel = null;
        }

        /// <summary>
        /// Full teardown: uplink members first, then columns, status icons, the report generator,
        /// and finally the loaned communication object. The static PowerModeChanged event is
        /// unsubscribed last, because a static event keeps a reference to its handler's object for
        /// as long as it stays subscribed.
        /// </summary>
        private void DisposeLiveUplink()
        {
            DisposeUplinkMembers();

            DisposeLiveUplinkColumns();
            DisposeLiveUplinkStatusIcons();

            if (liveUplinkReportGenerator != null)
            {
                liveUplinkReportGenerator.Dispose();
                liveUplinkReportGenerator = null;
            }

            // The loaned object has to be disposed here, because DisposeUplinkMembers skips it
            // when it is also the live one.
            if (loanedUplinkComm != null)
            {
                loanedUplinkComm.Dispose();
                loanedUplinkComm = null;
            }

            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;
        }

        #endregion Terminate methods

        #region Initialize methods

        /// <summary>
        /// Resets the uplink state for a new session. It clears the detected format, the totals,
        /// the status text, the receive time and both views. It puts pause mode back to a disabled
        /// Pause button and creates empty message stores. It leaves the unit selector with only the
        /// all-units entry selected, and finishes by calling OnSelectedTransmitterChanged.
        /// </summary>
        private void InitializeUplinkMembers()
        {
            liveUplinkDetectedFormat = UplinkMessageSetFormat.none;

            liveUplinkTotalMessageCount = 0;
            liveStatusTB.Text = String.Empty;
            liveStatusTB.BackColor = BackColor;
            receiveTime.Text = String.Empty;
            pageDataView.Clear();
            recentDataView.Clear();
            resumeButton.Visible = false;
            pauseButton.Visible = true;
            // Pause stays visible but disabled, and Resume is hidden, until something else enables
            // pausing.
            pauseButton.Enabled = false;
            // LIVEUPLINK_MAX_MESSAGES only sets the queue's starting capacity; the queue itself
            // does not enforce it as a limit.
            liveUplinkMessagesWhilePaused = new Queue<LiveUplinkMessage>(LIVEUPLINK_MAX_MESSAGES);
            // The count of active Argos PTT parameters is only a capacity hint for the per-unit
            // maps below; they still grow for any additional unit.
            PttParameters[] allPtts = AppSettings.AllPttParameters.RetrieveAllActive(TxParametersType.Argos);
            liveUplinkDisplayedDataType = LiveUplinkDisplayedDataType.None;
            liveUplinkCtnToMessages = new Dictionary<String, List<LiveUplinkMessage>>(allPtts.Length);
            liveUplinkCtnToMessageCount = new Dictionary<String, Int32>(allPtts.Length);
            liveUplinkAllMessages = new List<LiveUplinkMessage>(1000);
            selectedUnitCB.Items.Clear();
            selectedUnitCB.Items.Add(LIVEUPLINK_ALL_UNITS);
            liveUplinkCtnToResolutionAndRange = new Dictionary<String, String>();
            liveUplinkCtnToProductModel = new Dictionary<string, ProductModelType>();
            // The single all-units entry is selected, and liveUplinkSelectedCtn is set to match
            // before OnSelectedTransmitterChanged runs, so that call sees the all-units selection.
            selectedUnitCB.SelectedIndex = 0;
            liveUplinkSelectedCtn = LIVEUPLINK_ALL_UNITS;
            OnSelectedTransmitterChanged();
        }

        /// <summary>
        /// PowerModeChanged is raised on a system events thread rather than the UI thread, so
        /// Invoke runs the suspend or resume handler on the form's thread and blocks until it
        /// finishes. Modes other than Suspend and Resume are ignored.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                Invoke(new ThreadStart(HandleSuspend));
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                Invoke(new ThreadStart(HandleResume));
            }
        }

        #endregion Initialize methods

        #endregion Live Uplink methods
    }
}
