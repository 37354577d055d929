/*
 * Builds a fixed catalogue of report columns as static instances, each holding a title, a unit
 * string, a count of fractional digits and a position taken from the private ColPos enum. Both
 * constructors are private, and the four-argument one writes each new instance into the static
 * allInOrder array at its position, so AllInOrder becomes a position-indexed table as a side
 * effect of static field initialization. Static initializers run top to bottom, so the array is
 * declared above every column and the grouping arrays below them. CompareTo orders columns by
 * position, and the grouping arrays gather the columns of one data kind.
 */
using System;
using System.Collections.Generic;

namespace Zennetia.Tdc.Reports
{
   /// <summary>
   /// Instances never change after construction: every field is set once in the constructor and
   /// only read through getter properties. Because both constructors are private, the set of
   /// columns is exactly the static fields declared below; other code reaches a column by naming
   /// its field or by indexing AllInOrder. IComparable here is the non-generic form, so Array.Sort
   /// or List.Sort on DataColumn elements without an explicit comparer orders them by ColPos
   /// through CompareTo.
   /// </summary>
   public class DataColumn : IComparable
   {
      /// <summary>
      /// Lowest valid Index, taken from the first ColPos member. Because it is a const, its value
      /// is copied into calling code at compile time, so code in another assembly keeps the old
      /// number until it is rebuilt if the first member ever changes.
      /// </summary>
      public const int MinIndex = (int)ColPos.Ctn; // 0
      /// <summary>
      /// Tied to ColPos.Error rather than written as a literal, so inserting members anywhere
      /// before Error raises it and enlarges allInOrder without further edits. Counting the enum
      /// gives 309 members, which is also the length of allInOrder. The same compile-time copying
      /// as for MinIndex applies here.
      /// </summary>
      public const int MaxIndex = (int)ColPos.Error; // 308

      #region DataColumn tracking in order of Index

      /// <summary>
      /// Position-indexed table sized MaxIndex + 1, so every ColPos value is a valid slot. It has
      /// to stay above every DataColumn field: a constructor that ran before this initializer would
      /// find the array null, and the type initializer would fail with a
      /// TypeInitializationException on first use of the class. Slots are filled by the
      /// constructor, not here, so a ColPos value with no column built for it stays null.
      /// </summary>
      private static readonly DataColumn[] allInOrder = new DataColumn[MaxIndex + 1];
      /// <summary>
      /// Exposes the same array the constructors fill, so element i is the column whose Index is i,
      /// whatever the order of the field declarations. For example AllInOrder[0] is Ctn,
      /// AllInOrder[11] is ArgosLatitude and AllInOrder[58] is GpsLatitude.
      /// </summary>
      public static DataColumn[] AllInOrder => allInOrder;

      #endregion DataColumn tracking in order of Index

      /// <summary>
      /// Header text exactly as passed in; it often differs from the field name, as with HitCount,
      /// whose title is Repetition Count.
      /// </summary>
      private string title;
      /// <summary>
      /// The single value that decides both the slot in allInOrder and the sort order: Index
      /// exposes it as an int and CompareTo compares it directly.
      /// </summary>
      private ColPos index;
      /// <summary>
      /// Unit label as passed in; unitless columns pass string.Empty rather than null, and some
      /// labels such as Yes/No, Hit or dives describe the form of the value rather than a physical
      /// unit.
      /// </summary>
      private string measUnits;
      /// <summary>
      /// Count of fractional digits recorded for the column; columns built through the
      /// three-argument constructor get 0, and the largest value among the columns below is 6.
      /// </summary>
      private int floatingPointDigits;

      /// <summary>
      /// Shortcut for columns with no fractional digits: it chains to the four-argument constructor
      /// with 0, so registration in allInOrder happens in exactly one place. Most fields below use
      /// this form; both the named-argument and the positional-argument calls resolve to it.
      /// </summary>
      private DataColumn( string title, ColPos columnPosition, string measurementUnits ) : this ( title, columnPosition, measurementUnits, 0 )
      { }

      /// <summary>
      /// Stores the four values and registers the new instance in allInOrder under its position.
      /// Each call changes shared static state, so building two columns with the same ColPos would
      /// leave only the later one in the table, and a position outside MinIndex to MaxIndex would
      /// throw IndexOutOfRangeException from inside the type initializer.
      /// </summary>
      private DataColumn( string title, ColPos columnPosition, string measurementUnits, int floatingPointDigits )
      {
         this.title = title;
         index = columnPosition;
         measUnits = measurementUnits;
         this.floatingPointDigits = floatingPointDigits;
         // The cast turns the enum into its underlying int: ColPos.ArgosLatitude is member 11, so
         // ArgosLatitude lands in allInOrder[11] even though it is declared before ArgosNopc,
         // which is member 5 and lands in allInOrder[5].
         allInOrder[ (int)index ] = this;
      }

      public string Title => title;
      /// <summary>
      /// Returns the enum's underlying int, which equals this column's slot in AllInOrder;
      /// inserting a ColPos member renumbers the Index of every column after it.
      /// </summary>
      public int Index => (int)index;
      public string MeasurementUnits => measUnits;
      /// <summary>
      /// Only stored and returned by this class; for example GpsSpeed reports 2, GpsLatitude
      /// reports 6 and Ctn reports 0.
      /// </summary>
      public int FloatingPointDigits => floatingPointDigits;

      /// <summary>
      /// Orders columns purely by ColPos position. With ArgosLatitude at 11 and GpsLatitude at 58,
      /// ArgosLatitude.CompareTo(GpsLatitude) is negative, the reverse call is positive, and a
      /// column compared with itself gives 0. Titles, units and digits play no part.
      /// </summary>
      public int CompareTo( object obj )
      {
         // The as cast yields null both for a null argument and for an object of another type, so
         // both cases fall through to the enum comparison below.
         DataColumn other = obj as DataColumn;
         if ( other != null )
            return index.CompareTo( other.index );
         // Hands a non-DataColumn argument to the boxed enum's own CompareTo. For null that
         // returns a positive number, placing this column after null; a boxed ColPos compares by
         // value; an object of any other type makes Enum.CompareTo throw ArgumentException.
         return index.CompareTo( obj );
      }

      /// <summary>
      /// Position 0, the first ColPos member, so AllInOrder[MinIndex] is this column.
      /// </summary>
      static public readonly DataColumn Ctn = new DataColumn( title: "CTN", columnPosition: ColPos.Ctn, measurementUnits: string.Empty );

      // BeaconIds
      static public readonly DataColumn ArgosId    = new DataColumn( title: "Argos ID",       columnPosition: ColPos.ArgosId, measurementUnits: string.Empty );
      /// <summary>
      /// The beacon identifier columns follow Ctn directly: ArgosId is position 1, GlobalstarEsn 2
      /// and IridiumImei 3, all with empty units and 0 digits.
      /// </summary>
      static public readonly DataColumn GlobalstarEsn    = new DataColumn( title: "Globalstar Esn",           columnPosition: ColPos.GlobalstarEsn,    measurementUnits: string.Empty );
      static public readonly DataColumn IridiumImei = new DataColumn( title: "Iridium IMEI", columnPosition: ColPos.IridiumImei, measurementUnits: string.Empty );

      // ArgosLocation
      static public readonly DataColumn ArgosLocationClass = new DataColumn( title: "Argos Location Class", columnPosition: ColPos.ArgosLocationClass, measurementUnits: string.Empty );
      /// <summary>
      /// Field order here does not follow ColPos: latitude, longitude and altitude are members 11
      /// to 13, after ArgosNopc through ArgosGdop at 5 to 10. Only the ColPos argument decides the
      /// slot, so reordering these declarations changes nothing in AllInOrder or in sorting.
      /// </summary>
      static public readonly DataColumn ArgosLatitude      = new DataColumn( title: "Argos Latitude",       columnPosition: ColPos.ArgosLatitude,      measurementUnits: "degrees",               floatingPointDigits:  3 );
      static public readonly DataColumn ArgosLongitude     = new DataColumn( title: "Argos Longitude",      columnPosition: ColPos.ArgosLongitude,     measurementUnits: "degrees",               floatingPointDigits:  3 );
      /// <summary>
      /// Passes no digit count, so it gets 0 through the three-argument constructor even though it
      /// carries a unit.
      /// </summary>
      static public readonly DataColumn ArgosAltitude      = new DataColumn( title: "Argos Altitude",       columnPosition: ColPos.ArgosAltitude,      measurementUnits: "meters"    );
      /// <summary>
      /// ArgosLocationClass, declared just above, is position 4; NOPC and the five error and
      /// precision columns declared here fill 5 to 10, each with 0 digits.
      /// </summary>
      static public readonly DataColumn ArgosNopc                        = new DataColumn( title: "Argos NOPC",                 columnPosition: ColPos.ArgosNopc,                    measurementUnits: string.Empty );
      static public readonly DataColumn ArgosErrorRadius                 = new DataColumn( title: "Argos Error Radius",         columnPosition: ColPos.ArgosErrorRadius,             measurementUnits: "meters" );
      static public readonly DataColumn ArgosErrorSemiMajor              = new DataColumn( title: "Argos Semi-Major Error",     columnPosition: ColPos.ArgosErrorSemiMajor,          measurementUnits: "meters" );
      static public readonly DataColumn ArgosErrorSemiMinor              = new DataColumn( title: "Argos Semi-Minor Error",     columnPosition: ColPos.ArgosErrorSemiMinor,          measurementUnits: "meters" );
      static public readonly DataColumn ArgosErrorOrientation            = new DataColumn( title: "Argos Error Orientation",    columnPosition: ColPos.ArgosErrorOrientation,        measurementUnits: "degrees" );
      /// <summary>
      /// The unit string is stored exactly as given; nothing in this class checks or converts
      /// units.
      /// </summary>
      static public readonly DataColumn ArgosGdop                        = new DataColumn( title: "Argos GDOP",                 columnPosition: ColPos.ArgosGdop,                    measurementUnits: "meters/hz" );

      // IridiumLocation
      static public readonly DataColumn IridiumLocationCep = new DataColumn( title: "Iridium CEP Radius", columnPosition: ColPos.IridiumLocationCep, measurementUnits: "km" );
      /// <summary>
      /// Iridium location takes positions 14 to 16, CEP radius first. Both Iridium coordinates keep
      /// 6 fractional digits, while the Argos coordinates above keep 3.
      /// </summary>
      static public readonly DataColumn IridiumLatitude    = new DataColumn( title: "Iridium Latitude",    columnPosition: ColPos.IridiumLatitude,    measurementUnits: "degrees", floatingPointDigits:  6 );
      static public readonly DataColumn IridiumLongitude   = new DataColumn( title: "Iridium Longitude",   columnPosition: ColPos.IridiumLongitude,   measurementUnits: "degrees", floatingPointDigits:  6 );

      // IridiumDiagnostic
      static public readonly DataColumn IridiumTxSessionsAttempted          = new DataColumn( title: "Tx Sessions Attempted",               columnPosition: ColPos.IridiumTxSessionsAttempted,          measurementUnits: string.Empty                       );
      /// <summary>
      /// The Iridium diagnostic group spans positions 17 (IridiumTxSessionsAttempted) to 55
      /// (IridiumMaximumVoltageLastSession), 39 columns declared in the same order as their enum
      /// members. Their titles drop the Iridium prefix the field names carry. This percentage
      /// column has an empty unit string, unlike the % columns of the underwater statistics.
      /// </summary>
      static public readonly DataColumn IridiumTxSessionsPercentSuccessful  = new DataColumn( title: "Tx Sessions Percentage Successful",     columnPosition: ColPos.IridiumTxSessionsPercentSuccessful,  measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumSessionsSuccessful           = new DataColumn( title: "Sessions Successful",                 columnPosition: ColPos.IridiumSessionsSuccessful,           measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumSessionsUnsuccessful         = new DataColumn( title: "Sessions Unsuccessful",               columnPosition: ColPos.IridiumSessionsUnsuccessful,         measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBuffersTxSuccessful          = new DataColumn( title: "Buffers Tx Successful",               columnPosition: ColPos.IridiumBuffersTxSuccessful,          measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBuffersTxUnsuccessful        = new DataColumn( title: "Buffers Tx Unsuccessful",             columnPosition: ColPos.IridiumBuffersTxUnsuccessful,        measurementUnits: string.Empty                       );
      /// <summary>
      /// Position 23; the retry factor keeps 2 fractional digits while the neighbouring counters
      /// keep 0.
      /// </summary>
      static public readonly DataColumn IridiumRetryFactor                  = new DataColumn( title: "Transmit Retry Factor",               columnPosition: ColPos.IridiumRetryFactor,                  measurementUnits: string.Empty, floatingPointDigits: 2 );
      static public readonly DataColumn IridiumRetryAccountBalance          = new DataColumn( title: "Retry Account Balance",               columnPosition: ColPos.IridiumRetryAccountBalance,          measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBuffersRxSuccessful          = new DataColumn( title: "Buffers Rx Successful",               columnPosition: ColPos.IridiumBuffersRxSuccessful,          measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBuffersRxUnsuccessful        = new DataColumn( title: "Buffers Rx Unsuccessful",             columnPosition: ColPos.IridiumBuffersRxUnsuccessful,        measurementUnits: string.Empty                       );
      /// <summary>
      /// The six average and standard deviation signal strength columns, positions 27 to 32, keep 1
      /// fractional digit; the minimum, totals and counts at 33 to 38 keep 0.
      /// </summary>
      static public readonly DataColumn IridiumSigStrAvg                    = new DataColumn( title: "Average Signal Strength",             columnPosition: ColPos.IridiumSigStrAvg,                    measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrAvgSuccessful          = new DataColumn( title: "Average Signal Strength Successful",   columnPosition: ColPos.IridiumSigStrAvgSuccessful,          measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrAvgUnsuccessful        = new DataColumn( title: "Average Signal Strength Unsuccessful", columnPosition: ColPos.IridiumSigStrAvgUnsuccessful,        measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrStdev                  = new DataColumn( title: "Standard Deviation Signal Strength",  columnPosition: ColPos.IridiumSigStrStdev,                  measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrStdevSuccessful        = new DataColumn( title: "Standard Deviation Signal Strength Successful",   columnPosition: ColPos.IridiumSigStrStdevSuccessful, measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrStdevUnsuccessful      = new DataColumn( title: "Standard Deviation Signal Strength Unsuccessful", columnPosition: ColPos.IridiumSigStrStdevUnsuccessful, measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumSigStrMinimumLevel           = new DataColumn( title: "Signal Strength Minimum Level",       columnPosition: ColPos.IridiumSigStrMinimumLevel,  measurementUnits: string.Empty );
      static public readonly DataColumn IridiumSigStrTotal                  = new DataColumn( title: "Signal Strength Total",               columnPosition: ColPos.IridiumSigStrTotal,                  measurementUnits: string.Empty );
      static public readonly DataColumn IridiumSigStrSuccessfulTotal        = new DataColumn( title: "Signal Strength Successful Total",    columnPosition: ColPos.IridiumSigStrSuccessfulTotal,  measurementUnits: string.Empty );
      static public readonly DataColumn IridiumSigStrUnsuccessfulTotal      = new DataColumn( title: "Signal Strength Unsuccessful Total",  columnPosition: ColPos.IridiumSigStrUnsuccessfulTotal,  measurementUnits: string.Empty );
      static public readonly DataColumn IridiumSigStrSuccessfulCounts       = new DataColumn( title: "Signal Strength Successful Counts",   columnPosition: ColPos.IridiumSigStrSuccessfulCounts,  measurementUnits: string.Empty );
      static public readonly DataColumn IridiumSigStrUnsuccessfulCounts     = new DataColumn( title: "Signal Strength Unsuccessful Counts", columnPosition: ColPos.IridiumSigStrUnsuccessfulCounts,  measurementUnits: string.Empty );
      /// <summary>
      /// Byte counters occupy positions 39 to 42, all with 0 digits and empty units.
      /// </summary>
      static public readonly DataColumn IridiumBytesTxSuccessful            = new DataColumn( title: "Bytes Tx Successful",                 columnPosition: ColPos.IridiumBytesTxSuccessful,            measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBytesTxUnsuccessful          = new DataColumn( title: "Bytes Tx Unsuccessful",               columnPosition: ColPos.IridiumBytesTxUnsuccessful,          measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBytesRxSuccessful            = new DataColumn( title: "Bytes Rx Successful",                 columnPosition: ColPos.IridiumBytesRxSuccessful,            measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumBytesRxUnsuccessful          = new DataColumn( title: "Bytes Rx Unsuccessful",               columnPosition: ColPos.IridiumBytesRxUnsuccessful,          measurementUnits: string.Empty                       );
      /// <summary>
      /// Module times at 43 to 45 keep 3 digits, the power cycle count at 46 keeps 0 and the two
      /// averages at 47 and 48 keep 1; none of them records a unit string.
      /// </summary>
      static public readonly DataColumn IridiumModuleSigStrTime             = new DataColumn( title: "Module Signal Strength Time",         columnPosition: ColPos.IridiumModuleSigStrTime,              measurementUnits: string.Empty, floatingPointDigits: 3 );
      static public readonly DataColumn IridiumModuleSessionTime            = new DataColumn( title: "Module Session Time",                 columnPosition: ColPos.IridiumModuleSessionTime,             measurementUnits: string.Empty, floatingPointDigits: 3 );
      static public readonly DataColumn IridiumModuleOnTime                 = new DataColumn( title: "Module On Time",                      columnPosition: ColPos.IridiumModuleOnTime,                  measurementUnits: string.Empty, floatingPointDigits: 3 );
      static public readonly DataColumn IridiumModulePowerCycles            = new DataColumn( title: "Module Power Cycles",                 columnPosition: ColPos.IridiumModulePowerCycles,             measurementUnits: string.Empty                       );
      static public readonly DataColumn IridiumModuleAverageSigStrTime      = new DataColumn( title: "Average Time for Signal Strength",    columnPosition: ColPos.IridiumModuleAverageSigStrTime,      measurementUnits: string.Empty, floatingPointDigits: 1 );
      static public readonly DataColumn IridiumModuleAverageSessionTime     = new DataColumn( title: "Average Time for Session",            columnPosition: ColPos.IridiumModuleAverageSessionTime,     measurementUnits: string.Empty, floatingPointDigits: 1 );
      /// <summary>
      /// Buffered bytes and buffer queue counters take positions 49 to 52.
      /// </summary>
      static public readonly DataColumn IridiumBytesBufferedForTx           = new DataColumn( title: "Bytes Buffered For Tx",                columnPosition: ColPos.IridiumBytesBufferedForTx,             measurementUnits: string.Empty );
      static public readonly DataColumn IridiumBuffersQueued                = new DataColumn( title: "Buffers Queued",              columnPosition: ColPos.IridiumBuffersQueued,                      measurementUnits: string.Empty );
      static public readonly DataColumn IridiumBuffersTxRetried             = new DataColumn( title: "Buffers Tx Retried",              columnPosition: ColPos.IridiumBuffersTxRetried,                   measurementUnits: string.Empty );
      static public readonly DataColumn IridiumBuffersUndeliverable         = new DataColumn( title: "Buffers Undeliverable",           columnPosition: ColPos.IridiumBuffersUndeliverable,               measurementUnits: string.Empty );
      /// <summary>
      /// Voltage columns at 53 to 55 keep 3 digits but pass string.Empty as units, unlike
      /// BatteryVoltageT1 to T3 further down, which pass Volts with 0 digits.
      /// </summary>
      static public readonly DataColumn IridiumMinimumVoltageLastSession    = new DataColumn( title: "Minimum Voltage Last Session",   columnPosition: ColPos.IridiumMinimumVoltageLastSession,          measurementUnits: string.Empty, floatingPointDigits: 3 );
      static public readonly DataColumn IridiumAverageVoltageLastSession    = new DataColumn( title: "Average Voltage Last Session",   columnPosition: ColPos.IridiumAverageVoltageLastSession,          measurementUnits: string.Empty, floatingPointDigits: 3 );
      static public readonly DataColumn IridiumMaximumVoltageLastSession    = new DataColumn( title: "Maximum Voltage Last Session",   columnPosition: ColPos.IridiumMaximumVoltageLastSession,          measurementUnits: string.Empty, floatingPointDigits: 3 );

      // GpsLocation
      static public readonly DataColumn GpsFixTime                = new DataColumn( title: "GPS Fix Time",                    columnPosition: ColPos.GpsFixTime,                    measurementUnits: string.Empty                   );
      /// <summary>
      /// GPS columns take positions 56 (GpsFixTime, declared just above) to 75 (GpsSigStr),
      /// declared in the same order as their enum members and as GpsColumns lists them.
      /// </summary>
      static public readonly DataColumn GpsFixAttempt             = new DataColumn( title: "GPS Fix Attempt",                 columnPosition: ColPos.GpsFixAttempt,                 measurementUnits: string.Empty                   );
      /// <summary>
      /// Positions 58 and 59; the GPS coordinates keep 6 fractional digits, the same as the Iridium
      /// coordinates.
      /// </summary>
      static public readonly DataColumn GpsLatitude               = new DataColumn( title: "GPS Latitude",                    columnPosition: ColPos.GpsLatitude,                    measurementUnits: "degrees", floatingPointDigits: 6 );
      static public readonly DataColumn GpsLongitude              = new DataColumn( title: "GPS Longitude",                   columnPosition: ColPos.GpsLongitude,                   measurementUnits: "degrees", floatingPointDigits: 6 );
      /// <summary>
      /// Position 60 is unitless, while northing and easting at 61 and 62 carry meters with 0
      /// digits.
      /// </summary>
      static public readonly DataColumn GpsUtmZone                = new DataColumn( title: "GPS UTM Zone",                    columnPosition: ColPos.GpsUtmZone,                    measurementUnits: string.Empty                   );
      static public readonly DataColumn GpsUtmNorthing            = new DataColumn( title: "GPS UTM Northing",                columnPosition: ColPos.GpsUtmNorthing,                measurementUnits: "meters"                        );
      static public readonly DataColumn GpsUtmEasting             = new DataColumn( title: "GPS UTM Easting",                 columnPosition: ColPos.GpsUtmEasting,                 measurementUnits: "meters"                        );
      static public readonly DataColumn GpsAltitude               = new DataColumn( title: "GPS Altitude",                    columnPosition: ColPos.GpsAltitude,                    measurementUnits: "meters"                        );
      /// <summary>
      /// Besides the coordinates, speed (64), heading (65) and horizontal error (66) are the GPS
      /// columns with fractional digits: 2, 1 and 2.
      /// </summary>
      static public readonly DataColumn GpsSpeed                  = new DataColumn( title: "GPS Speed",                       columnPosition: ColPos.GpsSpeed,                       measurementUnits: "meters/second", floatingPointDigits: 2 );
      static public readonly DataColumn GpsHeading                = new DataColumn( title: "GPS Heading",                     columnPosition: ColPos.GpsHeading,                     measurementUnits: "degrees"     , floatingPointDigits: 1 );
      static public readonly DataColumn GpsHorizontalErrorEstimate = new DataColumn( title: "GPS Horizontal Error",            columnPosition: ColPos.GpsHorizontalErrorEstimate,    measurementUnits: "meters", floatingPointDigits:  2 );
      /// <summary>
      /// Both dilution columns, 67 and 68, keep 1 digit and have no unit string.
      /// </summary>
      static public readonly DataColumn GpsPosDilution            = new DataColumn( title: "GPS Positional Dilution",         columnPosition: ColPos.GpsPosDilution,                 measurementUnits: string.Empty, floatingPointDigits:  1 );
      static public readonly DataColumn GpsHorizontalDilution     = new DataColumn( title: "GPS Horizontal Dilution",         columnPosition: ColPos.GpsHorizontalDilution,          measurementUnits: string.Empty, floatingPointDigits:  1 );
      /// <summary>
      /// The field is named GpsSatBitmap but its position is ColPos.GpsSatMap, member 69; the enum
      /// member, not the field name, decides the slot and the sort order.
      /// </summary>
      static public readonly DataColumn GpsSatBitmap              = new DataColumn( title: "GPS Satellite Bitmap",            columnPosition: ColPos.GpsSatMap,                     measurementUnits: string.Empty                   );
      static public readonly DataColumn GpsSatCount               = new DataColumn( title: "GPS Satellite Count",             columnPosition: ColPos.GpsSatCount,                    measurementUnits: string.Empty                   );
      static public readonly DataColumn GpsNavTime                = new DataColumn( title: "GPS Navigation Time",             columnPosition: ColPos.GpsNavTime,                     measurementUnits: string.Empty                   );
      /// <summary>
      /// Geofence count and list take positions 72 and 73.
      /// </summary>
      static public readonly DataColumn GpsGeofenceCount          = new DataColumn( title: "GPS Geofence Count",              columnPosition: ColPos.GpsGeofenceCount,                     measurementUnits: string.Empty                   );
      static public readonly DataColumn GpsGeofenceList           = new DataColumn( title: "GPS Geofence List",               columnPosition: ColPos.GpsGeofenceList,                     measurementUnits: string.Empty                   );
      static public readonly DataColumn GpsFixReason              = new DataColumn( title: "GPS Fix Reason",                  columnPosition: ColPos.GpsFixReason,                    measurementUnits: string.Empty                   );
      /// <summary>
      /// Position 75, the last GPS position; the underwater statistics start right after at 76.
      /// </summary>
      static public readonly DataColumn GpsSigStr                 = new DataColumn( title: "GPS Signal Strength",             columnPosition: ColPos.GpsSigStr,                      measurementUnits: string.Empty                   );

      // StatUnderwater
      static public readonly DataColumn UnderwaterPercent  = new DataColumn( title: "Underwater Percentage",                   columnPosition: ColPos.UnderwaterPercent,                  measurementUnits: "%",     floatingPointDigits: 3 );
      /// <summary>
      /// The statistics group spans 76 to 155: six summary columns at 76 to 81 (UnderwaterPercent,
      /// declared just above, is 76), ten duration limit counts at 82 to 91, 32 layer percentages
      /// at 92 to 123 and 32 layer dive counts at 124 to 155.
      /// </summary>
      static public readonly DataColumn DiveCount          = new DataColumn( title: "Dive Count",                               columnPosition: ColPos.DiveCount,                          measurementUnits: "dives" );
      static public readonly DataColumn AvgDiveDuration    = new DataColumn( title: "Average Dive Duration",                   columnPosition: ColPos.AvgDiveDuration,                    measurementUnits: "seconds" );
      static public readonly DataColumn StDevDiveDuration  = new DataColumn( title: "Dive Duration Standard Deviation",          columnPosition: ColPos.StDevDiveDuration,                  measurementUnits: "seconds" );
      static public readonly DataColumn MaxDiveDuration    = new DataColumn( title: "Maximum Dive Duration",                   columnPosition: ColPos.MaxDiveDuration,                    measurementUnits: "seconds" );
      static public readonly DataColumn MaxDiveDepth       = new DataColumn( title: "Maximum Dive Depth",                      columnPosition: ColPos.MaxDiveDepth,                       measurementUnits: "meters"  );
      /// <summary>
      /// DurationDiveCountN sits at 81 + N: DurationDiveCount1 at 82 and DurationDiveCount10 at 91.
      /// </summary>
      static public readonly DataColumn DurationDiveCount1 = new DataColumn( title: "Duration Limit 1 Dive Count",             columnPosition: ColPos.DurationDiveCount1,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount2 = new DataColumn( title: "Duration Limit 2 Dive Count",             columnPosition: ColPos.DurationDiveCount2,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount3 = new DataColumn( title: "Duration Limit 3 Dive Count",             columnPosition: ColPos.DurationDiveCount3,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount4 = new DataColumn( title: "Duration Limit 4 Dive Count",             columnPosition: ColPos.DurationDiveCount4,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount5 = new DataColumn( title: "Duration Limit 5 Dive Count",             columnPosition: ColPos.DurationDiveCount5,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount6 = new DataColumn( title: "Duration Limit 6 Dive Count",             columnPosition: ColPos.DurationDiveCount6,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount7 = new DataColumn( title: "Duration Limit 7 Dive Count",             columnPosition: ColPos.DurationDiveCount7,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount8 = new DataColumn( title: "Duration Limit 8 Dive Count",             columnPosition: ColPos.DurationDiveCount8,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount9 = new DataColumn( title: "Duration Limit 9 Dive Count",             columnPosition: ColPos.DurationDiveCount9,                 measurementUnits: "dives"   );
      static public readonly DataColumn DurationDiveCount10 = new DataColumn( title: "Duration Limit 10 Dive Count",           columnPosition: ColPos.DurationDiveCount10,                measurementUnits: "dives"   );
      /// <summary>
      /// LayerPercentageN sits at 91 + N: LayerPercentage1 at 92, LayerPercentage32 at 123. Each
      /// keeps 3 digits with a % unit, like UnderwaterPercent.
      /// </summary>
      static public readonly DataColumn LayerPercentage1 = new DataColumn( title: "Layer 1 Percentage",                        columnPosition: ColPos.LayerPercentage1,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage2 = new DataColumn( title: "Layer 2 Percentage",                        columnPosition: ColPos.LayerPercentage2,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage3 = new DataColumn( title: "Layer 3 Percentage",                        columnPosition: ColPos.LayerPercentage3,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage4 = new DataColumn( title: "Layer 4 Percentage",                        columnPosition: ColPos.LayerPercentage4,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage5 = new DataColumn( title: "Layer 5 Percentage",                        columnPosition: ColPos.LayerPercentage5,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage6 = new DataColumn( title: "Layer 6 Percentage",                        columnPosition: ColPos.LayerPercentage6,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage7 = new DataColumn( title: "Layer 7 Percentage",                        columnPosition: ColPos.LayerPercentage7,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage8 = new DataColumn( title: "Layer 8 Percentage",                        columnPosition: ColPos.LayerPercentage8,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage9 = new DataColumn( title: "Layer 9 Percentage",                        columnPosition: ColPos.LayerPercentage9,                   measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage10 = new DataColumn( title: "Layer 10 Percentage",                      columnPosition: ColPos.LayerPercentage10,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage11 = new DataColumn( title: "Layer 11 Percentage",                      columnPosition: ColPos.LayerPercentage11,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage12 = new DataColumn( title: "Layer 12 Percentage",                      columnPosition: ColPos.LayerPercentage12,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage13 = new DataColumn( title: "Layer 13 Percentage",                      columnPosition: ColPos.LayerPercentage13,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage14 = new DataColumn( title: "Layer 14 Percentage",                      columnPosition: ColPos.LayerPercentage14,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage15 = new DataColumn( title: "Layer 15 Percentage",                      columnPosition: ColPos.LayerPercentage15,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage16 = new DataColumn( title: "Layer 16 Percentage",                      columnPosition: ColPos.LayerPercentage16,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage17 = new DataColumn( title: "Layer 17 Percentage",                      columnPosition: ColPos.LayerPercentage17,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage18 = new DataColumn( title: "Layer 18 Percentage",                      columnPosition: ColPos.LayerPercentage18,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage19 = new DataColumn( title: "Layer 19 Percentage",                      columnPosition: ColPos.LayerPercentage19,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage20 = new DataColumn( title: "Layer 20 Percentage",                      columnPosition: ColPos.LayerPercentage20,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage21 = new DataColumn( title: "Layer 21 Percentage",                      columnPosition: ColPos.LayerPercentage21,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage22 = new DataColumn( title: "Layer 22 Percentage",                      columnPosition: ColPos.LayerPercentage22,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage23 = new DataColumn( title: "Layer 23 Percentage",                      columnPosition: ColPos.LayerPercentage23,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage24 = new DataColumn( title: "Layer 24 Percentage",                      columnPosition: ColPos.LayerPercentage24,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage25 = new DataColumn( title: "Layer 25 Percentage",                      columnPosition: ColPos.LayerPercentage25,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage26 = new DataColumn( title: "Layer 26 Percentage",                      columnPosition: ColPos.LayerPercentage26,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage27 = new DataColumn( title: "Layer 27 Percentage",                      columnPosition: ColPos.LayerPercentage27,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage28 = new DataColumn( title: "Layer 28 Percentage",                      columnPosition: ColPos.LayerPercentage28,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage29 = new DataColumn( title: "Layer 29 Percentage",                      columnPosition: ColPos.LayerPercentage29,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage30 = new DataColumn( title: "Layer 30 Percentage",                      columnPosition: ColPos.LayerPercentage30,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage31 = new DataColumn( title: "Layer 31 Percentage",                      columnPosition: ColPos.LayerPercentage31,                  measurementUnits: "%",     floatingPointDigits: 3 );
      static public readonly DataColumn LayerPercentage32 = new DataColumn( title: "Layer 32 Percentage",                      columnPosition: ColPos.LayerPercentage32,                  measurementUnits: "%",     floatingPointDigits: 3 );
      /// <summary>
      /// LayerDiveCountN sits at 123 + N: LayerDiveCount1 at 124 and LayerDiveCount32 at 155, the
      /// last statistics position.
      /// </summary>
      static public readonly DataColumn LayerDiveCount1 = new DataColumn( title: "Layer 1 Dive Count",                         columnPosition: ColPos.LayerDiveCount1,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount2 = new DataColumn( title: "Layer 2 Dive Count",                         columnPosition: ColPos.LayerDiveCount2,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount3 = new DataColumn( title: "Layer 3 Dive Count",                         columnPosition: ColPos.LayerDiveCount3,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount4 = new DataColumn( title: "Layer 4 Dive Count",                         columnPosition: ColPos.LayerDiveCount4,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount5 = new DataColumn( title: "Layer 5 Dive Count",                         columnPosition: ColPos.LayerDiveCount5,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount6 = new DataColumn( title: "Layer 6 Dive Count",                         columnPosition: ColPos.LayerDiveCount6,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount7 = new DataColumn( title: "Layer 7 Dive Count",                         columnPosition: ColPos.LayerDiveCount7,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount8 = new DataColumn( title: "Layer 8 Dive Count",                         columnPosition: ColPos.LayerDiveCount8,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount9 = new DataColumn( title: "Layer 9 Dive Count",                         columnPosition: ColPos.LayerDiveCount9,                    measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount10 = new DataColumn( title: "Layer 10 Dive Count",                       columnPosition: ColPos.LayerDiveCount10,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount11 = new DataColumn( title: "Layer 11 Dive Count",                       columnPosition: ColPos.LayerDiveCount11,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount12 = new DataColumn( title: "Layer 12 Dive Count",                       columnPosition: ColPos.LayerDiveCount12,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount13 = new DataColumn( title: "Layer 13 Dive Count",                       columnPosition: ColPos.LayerDiveCount13,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount14 = new DataColumn( title: "Layer 14 Dive Count",                       columnPosition: ColPos.LayerDiveCount14,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount15 = new DataColumn( title: "Layer 15 Dive Count",                       columnPosition: ColPos.LayerDiveCount15,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount16 = new DataColumn( title: "Layer 16 Dive Count",                       columnPosition: ColPos.LayerDiveCount16,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount17 = new DataColumn( title: "Layer 17 Dive Count",                       columnPosition: ColPos.LayerDiveCount17,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount18 = new DataColumn( title: "Layer 18 Dive Count",                       columnPosition: ColPos.LayerDiveCount18,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount19 = new DataColumn( title: "Layer 19 Dive Count",                       columnPosition: ColPos.LayerDiveCount19,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount20 = new DataColumn( title: "Layer 20 Dive Count",                       columnPosition: ColPos.LayerDiveCount20,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount21 = new DataColumn( title: "Layer 21 Dive Count",                       columnPosition: ColPos.LayerDiveCount21,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount22 = new DataColumn( title: "Layer 22 Dive Count",                       columnPosition: ColPos.LayerDiveCount22,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount23 = new DataColumn( title: "Layer 23 Dive Count",                       columnPosition: ColPos.LayerDiveCount23,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount24 = new DataColumn( title: "Layer 24 Dive Count",                       columnPosition: ColPos.LayerDiveCount24,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount25 = new DataColumn( title: "Layer 25 Dive Count",                       columnPosition: ColPos.LayerDiveCount25,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount26 = new DataColumn( title: "Layer 26 Dive Count",                       columnPosition: ColPos.LayerDiveCount26,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount27 = new DataColumn( title: "Layer 27 Dive Count",                       columnPosition: ColPos.LayerDiveCount27,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount28 = new DataColumn( title: "Layer 28 Dive Count",                       columnPosition: ColPos.LayerDiveCount28,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount29 = new DataColumn( title: "Layer 29 Dive Count",                       columnPosition: ColPos.LayerDiveCount29,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount30 = new DataColumn( title: "Layer 30 Dive Count",                       columnPosition: ColPos.LayerDiveCount30,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount31 = new DataColumn( title: "Layer 31 Dive Count",                       columnPosition: ColPos.LayerDiveCount31,                   measurementUnits: "dives"   );
      static public readonly DataColumn LayerDiveCount32 = new DataColumn( title: "Layer 32 Dive Count",                       columnPosition: ColPos.LayerDiveCount32, measurementUnits: "dives"   );

      // DiveUnderwater
      static public readonly DataColumn DiveNumber         = new DataColumn( title: "Dive Number",                columnPosition: ColPos.DiveNumber,         measurementUnits: string.Empty );
      /// <summary>
      /// Dive record columns take 156 to 194: number (156, declared just above), start time,
      /// duration, depth and lunge count at 156 to 160, the profile interval at 161,
      /// DiveProfilePoints at 162 and the 32 single profile points at 163 to 194.
      /// </summary>
      static public readonly DataColumn DiveStartTime      = new DataColumn( title: "Dive Start Time",            columnPosition: ColPos.DiveStartTime,      measurementUnits: string.Empty );
      static public readonly DataColumn DiveDuration       = new DataColumn( title: "Dive Duration",              columnPosition: ColPos.DiveDuration,       measurementUnits: "seconds" );
      static public readonly DataColumn DiveDepth          = new DataColumn( title: "Dive Depth",                 columnPosition: ColPos.DiveDepth,          measurementUnits: "meters"  );
      /// <summary>
      /// Position 160; the only column here whose unit string is counts.
      /// </summary>
      static public readonly DataColumn DiveLungeCounter   = new DataColumn( title: "Dive Lunge Count",                 columnPosition: ColPos.DiveLungeCounter,   measurementUnits: "counts"  );
      /// <summary>
      /// Position 161, listed in DiveUnderwaterColumns directly before the profile points.
      /// </summary>
      static public readonly DataColumn DiveProfilePointInterval = new DataColumn( title: "Dive Profile Point Interval", columnPosition: ColPos.DiveProfilePointInterval, measurementUnits: "seconds" );
      /// <summary>
      /// DiveProfilePoints has its own slot, 162, but is left out of DiveUnderwaterColumns, which
      /// goes from DiveProfilePointInterval straight to DiveProfilePoint1.
      /// </summary>
      static public readonly DataColumn DiveProfilePoints = new DataColumn( title: "Dive Profile",                columnPosition: ColPos.DiveProfilePoints, measurementUnits: "meters" );
      /// <summary>
      /// DiveProfilePointN sits at 162 + N: DiveProfilePoint1 at 163 and DiveProfilePoint32 at 194.
      /// All carry meters with 0 digits.
      /// </summary>
      static public readonly DataColumn DiveProfilePoint1 = new DataColumn( title: "Dive Profile Point 1",                   columnPosition: ColPos.DiveProfilePoint1, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint2  = new DataColumn( title: "Dive Profile Point 2",                  columnPosition: ColPos.DiveProfilePoint2, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint3  = new DataColumn( title: "Dive Profile Point 3",                  columnPosition: ColPos.DiveProfilePoint3, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint4  = new DataColumn( title: "Dive Profile Point 4",                  columnPosition: ColPos.DiveProfilePoint4, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint5  = new DataColumn( title: "Dive Profile Point 5",                  columnPosition: ColPos.DiveProfilePoint5, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint6  = new DataColumn( title: "Dive Profile Point 6",                  columnPosition: ColPos.DiveProfilePoint6, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint7  = new DataColumn( title: "Dive Profile Point 7",                  columnPosition: ColPos.DiveProfilePoint7, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint8  = new DataColumn( title: "Dive Profile Point 8",                  columnPosition: ColPos.DiveProfilePoint8, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint9  = new DataColumn( title: "Dive Profile Point 9",                  columnPosition: ColPos.DiveProfilePoint9, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint10 = new DataColumn( title: "Dive Profile Point 10",                 columnPosition: ColPos.DiveProfilePoint10, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint11 = new DataColumn( title: "Dive Profile Point 11",                 columnPosition: ColPos.DiveProfilePoint11, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint12 = new DataColumn( title: "Dive Profile Point 12",                 columnPosition: ColPos.DiveProfilePoint12, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint13 = new DataColumn( title: "Dive Profile Point 13",                 columnPosition: ColPos.DiveProfilePoint13, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint14 = new DataColumn( title: "Dive Profile Point 14",                 columnPosition: ColPos.DiveProfilePoint14, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint15 = new DataColumn( title: "Dive Profile Point 15",                 columnPosition: ColPos.DiveProfilePoint15, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint16 = new DataColumn( title: "Dive Profile Point 16",                 columnPosition: ColPos.DiveProfilePoint16, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint17 = new DataColumn( title: "Dive Profile Point 17",                 columnPosition: ColPos.DiveProfilePoint17, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint18 = new DataColumn( title: "Dive Profile Point 18",                 columnPosition: ColPos.DiveProfilePoint18, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint19 = new DataColumn( title: "Dive Profile Point 19",                 columnPosition: ColPos.DiveProfilePoint19, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint20 = new DataColumn( title: "Dive Profile Point 20",                 columnPosition: ColPos.DiveProfilePoint20, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint21 = new DataColumn( title: "Dive Profile Point 21",                 columnPosition: ColPos.DiveProfilePoint21, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint22 = new DataColumn( title: "Dive Profile Point 22",                 columnPosition: ColPos.DiveProfilePoint22, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint23 = new DataColumn( title: "Dive Profile Point 23",                 columnPosition: ColPos.DiveProfilePoint23, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint24 = new DataColumn( title: "Dive Profile Point 24",                 columnPosition: ColPos.DiveProfilePoint24, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint25 = new DataColumn( title: "Dive Profile Point 25",                 columnPosition: ColPos.DiveProfilePoint25, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint26 = new DataColumn( title: "Dive Profile Point 26",                 columnPosition: ColPos.DiveProfilePoint26, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint27 = new DataColumn( title: "Dive Profile Point 27",                 columnPosition: ColPos.DiveProfilePoint27, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint28 = new DataColumn( title: "Dive Profile Point 28",                 columnPosition: ColPos.DiveProfilePoint28, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint29 = new DataColumn( title: "Dive Profile Point 29",                 columnPosition: ColPos.DiveProfilePoint29, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint30 = new DataColumn( title: "Dive Profile Point 30",                 columnPosition: ColPos.DiveProfilePoint30, measurementUnits: "meters" );
      static public readonly DataColumn DiveProfilePoint31 = new DataColumn( title: "Dive Profile Point 31",                 columnPosition: ColPos.DiveProfilePoint31, measurementUnits: "meters" );
      /// <summary>
      /// Position 194 ends the dive section; ActivityCount follows at 195 and Temperature at 197.
      /// </summary>
      static public readonly DataColumn DiveProfilePoint32 = new DataColumn( title: "Dive Profile Point 32",                 columnPosition: ColPos.DiveProfilePoint32, measurementUnits: "meters" );

      // Activity
      static public readonly DataColumn ActivityCount = new DataColumn( title: "Activity Count",                    columnPosition: ColPos.ActivityCount,                     measurementUnits: string.Empty );

      // Temperature
      static public readonly DataColumn Temperature       = new DataColumn( title: "Temperature",                        columnPosition: ColPos.Temperature,                        measurementUnits: "degrees C"  );

      // RadioDiagnostic
      static public readonly DataColumn ExternalInputCount              = new DataColumn( title: "External Input Count",               columnPosition: ColPos.ExternalInputCount,                  measurementUnits: string.Empty   );
      /// <summary>
      /// ExternalInputCount, declared just above in this block, is enum member 196, between
      /// ActivityCount (195) and Temperature (197), while TransmissionCount is 198. Declaration
      /// order and enum order differ here too, and only the enum order shows in AllInOrder and in
      /// sorting.
      /// </summary>
      static public readonly DataColumn TransmissionCount               = new DataColumn( title: "Transmission Count",                 columnPosition: ColPos.TransmissionCount,                   measurementUnits: string.Empty   );
      /// <summary>
      /// Battery voltages at 199 to 201 carry Volts but 0 digits.
      /// </summary>
      static public readonly DataColumn BatteryVoltageT1                = new DataColumn( title: "Battery Voltage T1",                 columnPosition: ColPos.BatteryVoltageT1,                    measurementUnits: "Volts"   );
      static public readonly DataColumn BatteryVoltageT2                = new DataColumn( title: "Battery Voltage T2",                 columnPosition: ColPos.BatteryVoltageT2,                    measurementUnits: "Volts"   );
      static public readonly DataColumn BatteryVoltageT3                = new DataColumn( title: "Battery Voltage T3",                 columnPosition: ColPos.BatteryVoltageT3,                    measurementUnits: "Volts"   );
      /// <summary>
      /// Position 202; its title matches the wording of UhfTxEfficiencyIndicator below, but the two
      /// columns sit in different slots.
      /// </summary>
      static public readonly DataColumn TransmissionEfficiencyIndicator = new DataColumn( title: "Transmission Efficiency Indicator",   columnPosition: ColPos.TransmissionEfficiencyIndicator,    measurementUnits: string.Empty );
      /// <summary>
      /// Lunge detection mean and standard deviation take positions 203 and 204.
      /// </summary>
      static public readonly DataColumn LungeDetectionMean              = new DataColumn( title: "Lunge Detection Mean",                columnPosition: ColPos.LungeDetectionMean,                 measurementUnits: string.Empty                      );
      static public readonly DataColumn LungeDetectionStdev             = new DataColumn( title: "Lunge Detection Stdev",               columnPosition: ColPos.LungeDetectionStdev,                measurementUnits: string.Empty                      );

      // RemoteAnalog
      static public readonly DataColumn RemoteAnalog1 = new DataColumn( title: "Remote Sensor 1", columnPosition: ColPos.RemoteAnalog1, measurementUnits: string.Empty );
      /// <summary>
      /// Remote sensor columns occupy 205 to 212; RemoteAnalogN sits at 204 + N, so RemoteAnalog2
      /// is 206 and RemoteAnalog8 is 212.
      /// </summary>
      static public readonly DataColumn RemoteAnalog2 = new DataColumn( title: "Remote Sensor 2", columnPosition: ColPos.RemoteAnalog2, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog3 = new DataColumn( title: "Remote Sensor 3", columnPosition: ColPos.RemoteAnalog3, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog4 = new DataColumn( title: "Remote Sensor 4", columnPosition: ColPos.RemoteAnalog4, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog5 = new DataColumn( title: "Remote Sensor 5", columnPosition: ColPos.RemoteAnalog5, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog6 = new DataColumn( title: "Remote Sensor 6", columnPosition: ColPos.RemoteAnalog6, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog7 = new DataColumn( title: "Remote Sensor 7", columnPosition: ColPos.RemoteAnalog7, measurementUnits: string.Empty );
      static public readonly DataColumn RemoteAnalog8 = new DataColumn( title: "Remote Sensor 8", columnPosition: ColPos.RemoteAnalog8, measurementUnits: string.Empty );

      // Proximity
      static public readonly DataColumn ProximityPeriod = new DataColumn( title: "Proximity Period", columnPosition: ColPos.ProximityPeriod, measurementUnits: string.Empty );
      /// <summary>
      /// Proximity summary columns take 213 to 216: period 213, bitmap 214, count 215, list 216.
      /// </summary>
      static public readonly DataColumn ProximityBitmap = new DataColumn( title: "Proximity Bitmap", columnPosition: ColPos.ProximityBitmap, measurementUnits: string.Empty );
      /// <summary>
      /// The field is named ProximityUnitCount but its position is the enum member ProximityCount,
      /// 215.
      /// </summary>
      static public readonly DataColumn ProximityUnitCount = new DataColumn( title: "Proximity Count", columnPosition: ColPos.ProximityCount, measurementUnits: string.Empty );
      static public readonly DataColumn ProximityList = new DataColumn( title: "Proximity List", columnPosition: ColPos.ProximityList, measurementUnits: string.Empty );
      /// <summary>
      /// ProximityIdN sits at 216 + N: ProximityId1 at 217 and ProximityId40 at 256. Each carries
      /// Yes/No as its unit string.
      /// </summary>
      static public readonly DataColumn ProximityId1 = new DataColumn( title: "Proximity Unit 1", columnPosition: ColPos.ProximityId1, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId2 = new DataColumn( title: "Proximity Unit 2", columnPosition: ColPos.ProximityId2, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId3 = new DataColumn( title: "Proximity Unit 3", columnPosition: ColPos.ProximityId3, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId4 = new DataColumn( title: "Proximity Unit 4", columnPosition: ColPos.ProximityId4, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId5 = new DataColumn( title: "Proximity Unit 5", columnPosition: ColPos.ProximityId5, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId6 = new DataColumn( title: "Proximity Unit 6", columnPosition: ColPos.ProximityId6, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId7 = new DataColumn( title: "Proximity Unit 7", columnPosition: ColPos.ProximityId7, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId8 = new DataColumn( title: "Proximity Unit 8", columnPosition: ColPos.ProximityId8, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId9 = new DataColumn( title: "Proximity Unit 9", columnPosition: ColPos.ProximityId9, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId10 = new DataColumn( title: "Proximity Unit 10", columnPosition: ColPos.ProximityId10, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId11 = new DataColumn( title: "Proximity Unit 11", columnPosition: ColPos.ProximityId11, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId12 = new DataColumn( title: "Proximity Unit 12", columnPosition: ColPos.ProximityId12, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId13 = new DataColumn( title: "Proximity Unit 13", columnPosition: ColPos.ProximityId13, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId14 = new DataColumn( title: "Proximity Unit 14", columnPosition: ColPos.ProximityId14, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId15 = new DataColumn( title: "Proximity Unit 15", columnPosition: ColPos.ProximityId15, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId16 = new DataColumn( title: "Proximity Unit 16", columnPosition: ColPos.ProximityId16, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId17 = new DataColumn( title: "Proximity Unit 17", columnPosition: ColPos.ProximityId17, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId18 = new DataColumn( title: "Proximity Unit 18", columnPosition: ColPos.ProximityId18, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId19 = new DataColumn( title: "Proximity Unit 19", columnPosition: ColPos.ProximityId19, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId20 = new DataColumn( title: "Proximity Unit 20", columnPosition: ColPos.ProximityId20, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId21 = new DataColumn( title: "Proximity Unit 21", columnPosition: ColPos.ProximityId21, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId22 = new DataColumn( title: "Proximity Unit 22", columnPosition: ColPos.ProximityId22, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId23 = new DataColumn( title: "Proximity Unit 23", columnPosition: ColPos.ProximityId23, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId24 = new DataColumn( title: "Proximity Unit 24", columnPosition: ColPos.ProximityId24, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId25 = new DataColumn( title: "Proximity Unit 25", columnPosition: ColPos.ProximityId25, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId26 = new DataColumn( title: "Proximity Unit 26", columnPosition: ColPos.ProximityId26, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId27 = new DataColumn( title: "Proximity Unit 27", columnPosition: ColPos.ProximityId27, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId28 = new DataColumn( title: "Proximity Unit 28", columnPosition: ColPos.ProximityId28, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId29 = new DataColumn( title: "Proximity Unit 29", columnPosition: ColPos.ProximityId29, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId30 = new DataColumn( title: "Proximity Unit 30", columnPosition: ColPos.ProximityId30, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId31 = new DataColumn( title: "Proximity Unit 31", columnPosition: ColPos.ProximityId31, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId32 = new DataColumn( title: "Proximity Unit 32", columnPosition: ColPos.ProximityId32, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId33 = new DataColumn( title: "Proximity Unit 33", columnPosition: ColPos.ProximityId33, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId34 = new DataColumn( title: "Proximity Unit 34", columnPosition: ColPos.ProximityId34, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId35 = new DataColumn( title: "Proximity Unit 35", columnPosition: ColPos.ProximityId35, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId36 = new DataColumn( title: "Proximity Unit 36", columnPosition: ColPos.ProximityId36, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId37 = new DataColumn( title: "Proximity Unit 37", columnPosition: ColPos.ProximityId37, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId38 = new DataColumn( title: "Proximity Unit 38", columnPosition: ColPos.ProximityId38, measurementUnits: "Yes/No" );
      static public readonly DataColumn ProximityId39 = new DataColumn( title: "Proximity Unit 39", columnPosition: ColPos.ProximityId39, measurementUnits: "Yes/No" );
      /// <summary>
      /// Position 256 ends the proximity section; SatelliteUplink starts the message section at
      /// 257.
      /// </summary>
      static public readonly DataColumn ProximityId40 = new DataColumn( title: "Proximity Unit 40", columnPosition: ColPos.ProximityId40, measurementUnits: "Yes/No" );

      // Message
      static public readonly DataColumn SatelliteUplink = new DataColumn( title: "Satellite Uplink",  columnPosition: ColPos.SatelliteUplink,  measurementUnits: "Hit"     );
      /// <summary>
      /// Message columns span enum positions 257 to 276, from SatelliteUplink through
      /// ActuatorLinkType, which takes in the Digital Input and Sensor Actuator blocks declared
      /// below as well.
      /// </summary>
      static public readonly DataColumn ReceiveTime         = new DataColumn( title: "Receive Time",           columnPosition: ColPos.ReceiveTime,         measurementUnits: string.Empty                );
      static public readonly DataColumn SatelliteName         = new DataColumn( title: "Satellite Name",           columnPosition: ColPos.SatelliteName,         measurementUnits: string.Empty                );
      /// <summary>
      /// Position 260; the title reads Repetition Count, not the field name.
      /// </summary>
      static public readonly DataColumn HitCount            = new DataColumn( title: "Repetition Count",            columnPosition: ColPos.HitCount,            measurementUnits: string.Empty                );
      static public readonly DataColumn UplinkSignalStrength = new DataColumn( title: "Uplink Signal Strength", columnPosition: ColPos.UplinkSignalStrength, measurementUnits: string.Empty                );
      /// <summary>
      /// Position 262; the only column with a dBm unit.
      /// </summary>
      static public readonly DataColumn ArgosSignalStrength = new DataColumn( title: "Argos Signal Strength", columnPosition: ColPos.ArgosSignalStrength, measurementUnits: "dBm"                );
      /// <summary>
      /// LowVoltage (263), Mortality (264) and SaltwaterFailsafe (265) appear in MessageColumns;
      /// HaulOut (266) does not, though its position lies between them and the digital inputs.
      /// </summary>
      static public readonly DataColumn LowVoltage          = new DataColumn( title: "Low Voltage",            columnPosition: ColPos.LowVoltage,          measurementUnits: "Yes/No"                );
      static public readonly DataColumn Mortality           = new DataColumn( title: "Mortality",              columnPosition: ColPos.Mortality,           measurementUnits: "Yes/No"                );
      static public readonly DataColumn SaltwaterFailsafe   = new DataColumn( title: "Saltwater Failsafe",      columnPosition: ColPos.SaltwaterFailsafe,   measurementUnits: "Yes/No");
      static public readonly DataColumn HaulOut               = new DataColumn( title: "Haul out",                  columnPosition: ColPos.HaulOut,               measurementUnits: "Yes/No"                );

      // Digital Input
      static public readonly DataColumn DigitalInput1    = new DataColumn( title: "Digital Input 1",    columnPosition: ColPos.DigitalInput1,    measurementUnits: string.Empty );
      /// <summary>
      /// DigitalInput1 to 4 sit at 267 to 270, followed by MotionDetected at 271; all five are
      /// listed in MessageColumns.
      /// </summary>
      static public readonly DataColumn DigitalInput2    = new DataColumn( title: "Digital Input 2",    columnPosition: ColPos.DigitalInput2,    measurementUnits: string.Empty );
      static public readonly DataColumn DigitalInput3    = new DataColumn( title: "Digital Input 3",    columnPosition: ColPos.DigitalInput3,    measurementUnits: string.Empty );
      static public readonly DataColumn DigitalInput4    = new DataColumn( title: "Digital Input 4",    columnPosition: ColPos.DigitalInput4,    measurementUnits: string.Empty );
      static public readonly DataColumn MotionDetected   = new DataColumn( title: "Motion Detected",    columnPosition: ColPos.MotionDetected,   measurementUnits: "Yes/No" );
      /// <summary>
      /// SensorDataOldFlag (272) and SensorData (273) belong to no grouping array in this class.
      /// </summary>
      static public readonly DataColumn SensorDataOldFlag = new DataColumn( title: "Sensor Data Old",   columnPosition: ColPos.SensorDataOldFlag, measurementUnits: "Yes/No" );
      static public readonly DataColumn SensorData       = new DataColumn( title: "Sensor Data",        columnPosition: ColPos.SensorData,       measurementUnits: string.Empty );

      // Sensor Actuator
      static public readonly DataColumn ActuatorCommand = new DataColumn( title: "Command", columnPosition: ColPos.ActuatorCommand, measurementUnits: string.Empty );
      /// <summary>
      /// Actuator columns take 274 to 276 and belong to no grouping array; their titles are short,
      /// such as Command for ActuatorCommand.
      /// </summary>
      static public readonly DataColumn ActuatorStateChanged = new DataColumn( title: "State Changed", columnPosition: ColPos.ActuatorStateChanged, measurementUnits: "Yes/No");
      static public readonly DataColumn ActuatorLinkType     = new DataColumn( title: "Link Type",     columnPosition: ColPos.ActuatorLinkType,     measurementUnits: string.Empty );

      // MessageSystemUser
      static public readonly DataColumn WaypointEvent = new DataColumn( title: "Waypoint Event", columnPosition: ColPos.WaypointEvent, measurementUnits: string.Empty );

      // Monitoring
      static public readonly DataColumn UhfTxType = new DataColumn( title: "Uhf Tx Type", columnPosition: ColPos.ArgosTxType, measurementUnits: string.Empty );
      /// <summary>
      /// The Uhf fields map to the enum members ArgosTxType, ArgosTxPowerLevel and
      /// ArgosTxEfficiencyIndicator at 278 to 280; WaypointEvent just before them is 277.
      /// </summary>
      static public readonly DataColumn UhfTxPowerLevel = new DataColumn( title: "Tx Power Level", columnPosition: ColPos.ArgosTxPowerLevel, measurementUnits: string.Empty );
      static public readonly DataColumn UhfTxEfficiencyIndicator = new DataColumn( title: "Tx Efficiency Indicator", columnPosition: ColPos.ArgosTxEfficiencyIndicator, measurementUnits: string.Empty );

      // MessageSystem
      static public readonly DataColumn IridiumCommand = new DataColumn( "Iridium Command", ColPos.IridiumCommand, string.Empty );
      /// <summary>
      /// This block covers positions 281 (IridiumCommand) to 288 (IridiumDiagnosticDiveData); the
      /// lines with positional arguments call the same three-argument constructor as the named
      /// ones.
      /// </summary>
      static public readonly DataColumn TrapTriggeredFlag = new DataColumn( title: "Trap Triggered Flag", columnPosition: ColPos.TrapTriggeredFlag, measurementUnits: string.Empty );
      /// <summary>
      /// TrapTriggerTime (283) is the only column of this block that MessageColumns includes;
      /// TrapTriggeredFlag (282) is not listed there.
      /// </summary>
      static public readonly DataColumn TrapTriggerTime   = new DataColumn( title: "Trap Trigger Time",   columnPosition: ColPos.TrapTriggerTime,   measurementUnits: string.Empty );
      static public readonly DataColumn ReleaseTime       = new DataColumn( title: "Release Time",        columnPosition: ColPos.ReleaseTime,         measurementUnits: string.Empty );
      static public readonly DataColumn ScheduleSet  = new DataColumn( title: "Schedule Set",        columnPosition: ColPos.ScheduleSet,         measurementUnits: string.Empty );
      /// <summary>
      /// Positions 286 and 287 for the two datalog columns, passed positionally in title, position,
      /// units order.
      /// </summary>
      static public readonly DataColumn DatalogOffset = new DataColumn( "Datalog Offset", ColPos.DatalogOffset, string.Empty );
      static public readonly DataColumn DatalogExtraFactoryInfo = new DataColumn( "Datalog Extra Factory Info", ColPos.DatalogExtraFactoryInfo, string.Empty );
      static public readonly DataColumn IridiumDiagnosticDiveData = new DataColumn( "Diagnostic Dive Data", ColPos.IridiumDiagnosticDiveData, string.Empty );

      // Datalog
      static public readonly DataColumn SystemEventNumber     = new DataColumn( title: "System Event Number",     columnPosition: ColPos.SystemEventNumber,     measurementUnits: string.Empty );
      /// <summary>
      /// Datalog columns take 289 to 292; SystemEventName's title reads System Event Type and
      /// SystemUserEventName's title is just Event.
      /// </summary>
      static public readonly DataColumn SystemEventName       = new DataColumn( title: "System Event Type",       columnPosition: ColPos.SystemEventName,       measurementUnits: string.Empty );
      static public readonly DataColumn SystemUserEventName       = new DataColumn( title: "Event",       columnPosition: ColPos.SystemUserEventName,       measurementUnits: string.Empty );
      static public readonly DataColumn SystemEventDetails    = new DataColumn( title: "System Event Details",    columnPosition: ColPos.SystemEventDetails,    measurementUnits: string.Empty );

      // StatSystem Start Time
      static public readonly DataColumn StartUnixTime = new DataColumn( title: "Start Unix Time", columnPosition: ColPos.StartUnixTime, measurementUnits: string.Empty );
      /// <summary>
      /// Start time columns run from 293 (StartUnixTime) to 299 (StartSecond), all unitless with 0
      /// digits.
      /// </summary>
      static public readonly DataColumn StartYear     = new DataColumn( title: "Start Year",      columnPosition: ColPos.StartYear,     measurementUnits: string.Empty );
      static public readonly DataColumn StartMonth    = new DataColumn( title: "Start Month",     columnPosition: ColPos.StartMonth,    measurementUnits: string.Empty );
      static public readonly DataColumn StartDay      = new DataColumn( title: "Start Day",       columnPosition: ColPos.StartDay,      measurementUnits: string.Empty );
      static public readonly DataColumn StartHour     = new DataColumn( title: "Start Hour",      columnPosition: ColPos.StartHour,     measurementUnits: string.Empty );
      static public readonly DataColumn StartMinute   = new DataColumn( title: "Start Minute",    columnPosition: ColPos.StartMinute,   measurementUnits: string.Empty );
      static public readonly DataColumn StartSecond   = new DataColumn( title: "Start Second",    columnPosition: ColPos.StartSecond,   measurementUnits: string.Empty );

      // StatSystem Stop Time
      static public readonly DataColumn StopUnixTime   = new DataColumn( title: "Stop Unix Time", columnPosition: ColPos.StopUnixTime, measurementUnits: string.Empty );
      /// <summary>
      /// Stop time columns occupy 300 to 306, the start block shifted by seven, so for each part
      /// StopX.Index equals StartX.Index + 7, for example StopYear at 301 and StartYear at 294.
      /// </summary>
      static public readonly DataColumn StopYear = new DataColumn( title: "Stop Year", columnPosition: ColPos.StopYear, measurementUnits: string.Empty );
      static public readonly DataColumn StopMonth    = new DataColumn( title: "Stop Month",     columnPosition: ColPos.StopMonth,    measurementUnits: string.Empty );
      static public readonly DataColumn StopDay      = new DataColumn( title: "Stop Day",       columnPosition: ColPos.StopDay,      measurementUnits: string.Empty );
      static public readonly DataColumn StopHour     = new DataColumn( title: "Stop Hour",      columnPosition: ColPos.StopHour,     measurementUnits: string.Empty );
      static public readonly DataColumn StopMinute   = new DataColumn( title: "Stop Minute",    columnPosition: ColPos.StopMinute,   measurementUnits: string.Empty );
      static public readonly DataColumn StopSecond   = new DataColumn( title: "Stop Second",    columnPosition: ColPos.StopSecond,   measurementUnits: string.Empty );

      #region file-only variables

      /// <summary>
      /// Position 307, next to last.
      /// </summary>
      static public readonly DataColumn PredeploymentFlag   = new DataColumn( title: "Predeployment Data",   columnPosition: ColPos.PredeploymentFlag,   measurementUnits: "Yes/No" );
      /// <summary>
      /// Position 308, the member MaxIndex is derived from, so this column fills the final slot of
      /// allInOrder.
      /// </summary>
      static public readonly DataColumn Error               = new DataColumn( title: "Error",   columnPosition: ColPos.Error,   measurementUnits: string.Empty );

      #endregion file-only variables

      #region read-only list of collections of dataColumns that have a specific uplink condition of being filled only when a specific transmission has taken place
      /// <summary>
      /// Grouping arrays have to stay below the columns they list: each initializer reads the
      /// static fields when it runs, and a field declared later would still be null then, leaving a
      /// null element in the array. This one holds all 20 GPS columns, positions 56 to 75, in
      /// position order.
      /// </summary>
      static public readonly DataColumn[] GpsColumns = new DataColumn[]
      {
         GpsFixTime,
         GpsFixAttempt,
         GpsLatitude,
         GpsLongitude,
         GpsUtmZone,
         GpsUtmNorthing,
         GpsUtmEasting,
         GpsAltitude,
         GpsSpeed,
         GpsHeading,
         GpsHorizontalErrorEstimate,
         GpsPosDilution,
         GpsHorizontalDilution,
         GpsSatBitmap,
         GpsSatCount,
         GpsNavTime,
         GpsGeofenceCount,
         GpsGeofenceList,
         GpsFixReason,
         GpsSigStr,
      };

      /// <summary>
      /// Holds only ActivityCount (195); ExternalInputCount at 196 belongs to no grouping array.
      /// </summary>
      static public readonly DataColumn[] ActivityColumns = new DataColumn[]
      {
         ActivityCount,
      };

      /// <summary>
      /// Holds only Temperature (197).
      /// </summary>
      static public readonly DataColumn[] TemperatureColumns = new DataColumn[]
      {
         Temperature,
      };

      /// <summary>
      /// All 80 statistics columns, 76 to 155, in position order: the six summaries, ten duration
      /// counts, 32 layer percentages, then 32 layer dive counts.
      /// </summary>
      static public readonly DataColumn[] StatUnderwaterColumns = new DataColumn[]
      {
         UnderwaterPercent,
         DiveCount,
         AvgDiveDuration,
         StDevDiveDuration,
         MaxDiveDuration,
         MaxDiveDepth,
         DurationDiveCount1,
         DurationDiveCount2,
         DurationDiveCount3,
         DurationDiveCount4,
         DurationDiveCount5,
         DurationDiveCount6,
         DurationDiveCount7,
         DurationDiveCount8,
         DurationDiveCount9,
         DurationDiveCount10,
         LayerPercentage1,
         LayerPercentage2,
         LayerPercentage3,
         LayerPercentage4,
         LayerPercentage5,
         LayerPercentage6,
         LayerPercentage7,
         LayerPercentage8,
         LayerPercentage9,
         LayerPercentage10,
         LayerPercentage11,
         LayerPercentage12,
         LayerPercentage13,
         LayerPercentage14,
         LayerPercentage15,
         LayerPercentage16,
         LayerPercentage17,
         LayerPercentage18,
         LayerPercentage19,
         LayerPercentage20,
         LayerPercentage21,
         LayerPercentage22,
         LayerPercentage23,
         LayerPercentage24,
         LayerPercentage25,
         LayerPercentage26,
         LayerPercentage27,
         LayerPercentage28,
         LayerPercentage29,
         LayerPercentage30,
         LayerPercentage31,
         LayerPercentage32,
         LayerDiveCount1,
         LayerDiveCount2,
         LayerDiveCount3,
         LayerDiveCount4,
         LayerDiveCount5,
         LayerDiveCount6,
         LayerDiveCount7,
         LayerDiveCount8,
         LayerDiveCount9,
         LayerDiveCount10,
         LayerDiveCount11,
         LayerDiveCount12,
         LayerDiveCount13,
         LayerDiveCount14,
         LayerDiveCount15,
         LayerDiveCount16,
         LayerDiveCount17,
         LayerDiveCount18,
         LayerDiveCount19,
         LayerDiveCount20,
         LayerDiveCount21,
         LayerDiveCount22,
         LayerDiveCount23,
         LayerDiveCount24,
         LayerDiveCount25,
         LayerDiveCount26,
         LayerDiveCount27,
         LayerDiveCount28,
         LayerDiveCount29,
         LayerDiveCount30,
         LayerDiveCount31,
         LayerDiveCount32
      };

      /// <summary>
      /// Holds 38 columns: positions 156 to 161 and 163 to 194. DiveProfilePoints (162) is not
      /// listed, so this array is one shorter than the 39 dive positions in the enum.
      /// </summary>
      static public readonly DataColumn[] DiveUnderwaterColumns = new DataColumn[]
      {
         DiveNumber,
         DiveStartTime,
         DiveDuration,
         DiveDepth,
         DiveLungeCounter,
         DiveProfilePointInterval,
         DiveProfilePoint1,
         DiveProfilePoint2,
         DiveProfilePoint3,
         DiveProfilePoint4,
         DiveProfilePoint5,
         DiveProfilePoint6,
         DiveProfilePoint7,
         DiveProfilePoint8,
         DiveProfilePoint9,
         DiveProfilePoint10,
         DiveProfilePoint11,
         DiveProfilePoint12,
         DiveProfilePoint13,
         DiveProfilePoint14,
         DiveProfilePoint15,
         DiveProfilePoint16,
         DiveProfilePoint17,
         DiveProfilePoint18,
         DiveProfilePoint19,
         DiveProfilePoint20,
         DiveProfilePoint21,
         DiveProfilePoint22,
         DiveProfilePoint23,
         DiveProfilePoint24,
         DiveProfilePoint25,
         DiveProfilePoint26,
         DiveProfilePoint27,
         DiveProfilePoint28,
         DiveProfilePoint29,
         DiveProfilePoint30,
         DiveProfilePoint31,
         DiveProfilePoint32
      };

      /// <summary>
      /// The eight remote sensor columns, positions 205 to 212 in order.
      /// </summary>
      static public readonly DataColumn[] RemoteAnalogColumns = new DataColumn[]
      {
         RemoteAnalog1,
         RemoteAnalog2,
         RemoteAnalog3,
         RemoteAnalog4,
         RemoteAnalog5,
         RemoteAnalog6,
         RemoteAnalog7,
         RemoteAnalog8,
      };

      /// <summary>
      /// All 44 proximity columns, 213 to 256: the four summary columns first, then ProximityId1 to
      /// ProximityId40.
      /// </summary>
      static public readonly DataColumn[] ProximityColumns = new DataColumn[]
      {
         ProximityPeriod, ProximityBitmap, ProximityUnitCount, ProximityList,
         ProximityId1, ProximityId2, ProximityId3, ProximityId4, ProximityId5, ProximityId6, ProximityId7, ProximityId8, ProximityId9, ProximityId10,
         ProximityId11, ProximityId12, ProximityId13, ProximityId14, ProximityId15, ProximityId16, ProximityId17, ProximityId18, ProximityId19, ProximityId20,
         ProximityId21, ProximityId22, ProximityId23, ProximityId24, ProximityId25, ProximityId26, ProximityId27, ProximityId28, ProximityId29, ProximityId30,
         ProximityId31, ProximityId32, ProximityId33, ProximityId34, ProximityId35, ProximityId36, ProximityId37, ProximityId38, ProximityId39, ProximityId40
      };

      /// <summary>
      /// Fourteen columns drawn from several enum sections, listed in ascending position: 4, 11,
      /// 12, 13, 257, 263, 264, 265, 267 to 271 and 283. Many positions in between, such as the
      /// Argos error columns at 5 to 10 and HaulOut at 266, are left out.
      /// </summary>
      static public readonly DataColumn[] MessageColumns = new DataColumn[]
      {
         ArgosLocationClass,
         ArgosLatitude,
         ArgosLongitude,
         ArgosAltitude,
         SatelliteUplink,
         LowVoltage,
         Mortality,
         SaltwaterFailsafe,
         DigitalInput1,
         DigitalInput2,
         DigitalInput3,
         DigitalInput4,
         MotionDetected,
         TrapTriggerTime
      };
      #endregion read-only list of collections of dataColumns that have a specific uplink condition of being filled only when a specific transmission has taken place

      /// <summary>
      /// Member order here is the single source of every Index value and of the sort order: members
      /// are numbered from 0 with no explicit values, so inserting, removing or moving a member
      /// renumbers all later columns and shifts their AllInOrder slots. Being private, the enum is
      /// visible only inside DataColumn; other code sees positions only as ints through Index,
      /// MinIndex and MaxIndex.
      /// </summary>
      private enum ColPos
      {
         // _Id.Beacon
         Ctn, ArgosId, GlobalstarEsn, IridiumImei,

         // _Id.ArgosLocation
         ArgosLocationClass, ArgosNopc, ArgosErrorRadius, ArgosErrorSemiMajor, ArgosErrorSemiMinor, ArgosErrorOrientation, ArgosGdop,
         // _Additional.ArgosLocation
         ArgosLatitude, ArgosLongitude, ArgosAltitude,

         // _Id.IridiumLocation
         IridiumLocationCep, 
         //_Additional.IridiumLocation
         IridiumLatitude, IridiumLongitude,

         // _Id.IridiumDiagnostic
         IridiumTxSessionsAttempted, IridiumTxSessionsPercentSuccessful, IridiumSessionsSuccessful, 
         /// <summary>
         /// Members 17 to 19 precede this run; here IridiumSessionsUnsuccessful is 20 and
         /// IridiumRetryAccountBalance 24.
         /// </summary>
         IridiumSessionsUnsuccessful, IridiumBuffersTxSuccessful, IridiumBuffersTxUnsuccessful, IridiumRetryFactor, IridiumRetryAccountBalance,
         /// <summary>
         /// Members 25 (IridiumBuffersRxSuccessful) to 29 (IridiumSigStrAvgUnsuccessful).
         /// </summary>
         IridiumBuffersRxSuccessful, IridiumBuffersRxUnsuccessful, IridiumSigStrAvg, IridiumSigStrAvgSuccessful, IridiumSigStrAvgUnsuccessful,
         /// <summary>
         /// Members 30 to 32.
         /// </summary>
         IridiumSigStrStdev, IridiumSigStrStdevSuccessful, IridiumSigStrStdevUnsuccessful, 
         /// <summary>
         /// Members 33 (IridiumSigStrMinimumLevel) to 38 (IridiumSigStrUnsuccessfulCounts).
         /// </summary>
         IridiumSigStrMinimumLevel, IridiumSigStrTotal, IridiumSigStrSuccessfulTotal, IridiumSigStrUnsuccessfulTotal, IridiumSigStrSuccessfulCounts, IridiumSigStrUnsuccessfulCounts,
         /// <summary>
         /// Members 39 to 42.
         /// </summary>
         IridiumBytesTxSuccessful, IridiumBytesTxUnsuccessful, IridiumBytesRxSuccessful, IridiumBytesRxUnsuccessful,
         /// <summary>
         /// Members 43 (IridiumModuleSigStrTime) to 48 (IridiumModuleAverageSessionTime).
         /// </summary>
         IridiumModuleSigStrTime, IridiumModuleSessionTime, IridiumModuleOnTime, IridiumModulePowerCycles, IridiumModuleAverageSigStrTime, IridiumModuleAverageSessionTime,
         /// <summary>
         /// Members 49 and 50.
         /// </summary>
         IridiumBytesBufferedForTx, IridiumBuffersQueued, 
         /// <summary>
         /// Members 51 and 52.
         /// </summary>
         IridiumBuffersTxRetried, IridiumBuffersUndeliverable, 
         /// <summary>
         /// Members 53 to 55, the end of the Iridium diagnostic run.
         /// </summary>
         IridiumMinimumVoltageLastSession, IridiumAverageVoltageLastSession, IridiumMaximumVoltageLastSession,
         
         // _Gps.GpsLocation
         GpsFixTime, GpsFixAttempt, GpsLatitude, GpsLongitude, GpsUtmZone, GpsUtmNorthing, GpsUtmEasting, GpsAltitude, GpsSpeed, GpsHeading, GpsHorizontalErrorEstimate,
         /// <summary>
         /// Continues the GPS run started at 56: GpsPosDilution is 67 and GpsSigStr 75; GpsSatMap
         /// at 69 is the member behind the GpsSatBitmap field.
         /// </summary>
         GpsPosDilution, GpsHorizontalDilution, GpsSatMap, GpsSatCount, GpsNavTime, GpsGeofenceCount, GpsGeofenceList, GpsFixReason, GpsSigStr,

         // _Gps.StatUnderwater
         UnderwaterPercent, DiveCount, AvgDiveDuration, StDevDiveDuration, MaxDiveDuration, MaxDiveDepth, 
         /// <summary>
         /// DurationDiveCount1 to 10 are 82 to 91, following the six summary members at 76 to 81.
         /// </summary>
         DurationDiveCount1, DurationDiveCount2, DurationDiveCount3, DurationDiveCount4, DurationDiveCount5, 
         DurationDiveCount6, DurationDiveCount7, DurationDiveCount8, DurationDiveCount9, DurationDiveCount10,
         /// <summary>
         /// LayerPercentage1 is 92; the 32 percentage members end at 123.
         /// </summary>
         LayerPercentage1, LayerPercentage2, LayerPercentage3, LayerPercentage4, LayerPercentage5, LayerPercentage6, LayerPercentage7, LayerPercentage8, LayerPercentage9,
         LayerPercentage10, LayerPercentage11, LayerPercentage12, LayerPercentage13, LayerPercentage14, LayerPercentage15, LayerPercentage16,
         LayerPercentage17, LayerPercentage18, LayerPercentage19, LayerPercentage20, LayerPercentage21, LayerPercentage22, LayerPercentage23, LayerPercentage24,
         LayerPercentage25, LayerPercentage26, LayerPercentage27, LayerPercentage28, LayerPercentage29, LayerPercentage30, LayerPercentage31, LayerPercentage32,
         /// <summary>
         /// LayerDiveCount1 is 124; the 32 layer dive count members end at 155.
         /// </summary>
         LayerDiveCount1, LayerDiveCount2, LayerDiveCount3, LayerDiveCount4, LayerDiveCount5, LayerDiveCount6, LayerDiveCount7, LayerDiveCount8, LayerDiveCount9,
         LayerDiveCount10, LayerDiveCount11, LayerDiveCount12, LayerDiveCount13, LayerDiveCount14, LayerDiveCount15, LayerDiveCount16,
         LayerDiveCount17, LayerDiveCount18, LayerDiveCount19, LayerDiveCount20, LayerDiveCount21, LayerDiveCount22, LayerDiveCount23, LayerDiveCount24, 
         LayerDiveCount25, LayerDiveCount26, LayerDiveCount27, LayerDiveCount28, LayerDiveCount29, LayerDiveCount30, LayerDiveCount31, LayerDiveCount32,

         // _UwDly.DiveUnderwater
         DiveNumber, DiveStartTime, DiveDuration, DiveDepth, DiveLungeCounter, 
         /// <summary>
         /// DiveProfilePointInterval is 161 and DiveProfilePoints 162, so DiveProfilePoint1 starts
         /// at 163.
         /// </summary>
         DiveProfilePointInterval, DiveProfilePoints, DiveProfilePoint1, DiveProfilePoint2, DiveProfilePoint3, DiveProfilePoint4,DiveProfilePoint5, 
         DiveProfilePoint6, DiveProfilePoint7, DiveProfilePoint8, DiveProfilePoint9,
         DiveProfilePoint10, DiveProfilePoint11, DiveProfilePoint12, DiveProfilePoint13, DiveProfilePoint14, DiveProfilePoint15, DiveProfilePoint16,
         DiveProfilePoint17, DiveProfilePoint18, DiveProfilePoint19, DiveProfilePoint20, DiveProfilePoint21, DiveProfilePoint22, DiveProfilePoint23, DiveProfilePoint24,
         /// <summary>
         /// DiveProfilePoint32 closes the dive section at 194.
         /// </summary>
         DiveProfilePoint25, DiveProfilePoint26, DiveProfilePoint27, DiveProfilePoint28, DiveProfilePoint29, DiveProfilePoint30, DiveProfilePoint31, DiveProfilePoint32,

         // _Activity.Activity
         ActivityCount,

         // _ExtIn.ExternalInput
         ExternalInputCount,

         // _Temp.Temperature
         Temperature,

         // _Diag.RadioDiagnostic
         TransmissionCount, BatteryVoltageT1, BatteryVoltageT2, BatteryVoltageT3, TransmissionEfficiencyIndicator, 
         /// <summary>
         /// The lunge detection members are 203 and 204; TransmissionCount, first in this section,
         /// is 198.
         /// </summary>
         LungeDetectionMean, LungeDetectionStdev,

         //_ExtAn.  Analog and extended analog
         RemoteAnalog1, RemoteAnalog2, RemoteAnalog3, RemoteAnalog4, RemoteAnalog5, RemoteAnalog6, RemoteAnalog7, RemoteAnalog8,

         // _Prox.Proximity
         ProximityPeriod, ProximityBitmap, ProximityCount, ProximityList,
         /// <summary>
         /// ProximityId1 is 217; each run of ten adds ten, ending with ProximityId40 at 256.
         /// </summary>
         ProximityId1, ProximityId2, ProximityId3, ProximityId4, ProximityId5, ProximityId6, ProximityId7, ProximityId8, ProximityId9, ProximityId10,
         ProximityId11, ProximityId12, ProximityId13, ProximityId14, ProximityId15, ProximityId16, ProximityId17, ProximityId18, ProximityId19, ProximityId20,
         ProximityId21, ProximityId22, ProximityId23, ProximityId24, ProximityId25, ProximityId26, ProximityId27, ProximityId28, ProximityId29, ProximityId30,
         ProximityId31, ProximityId32, ProximityId33, ProximityId34, ProximityId35, ProximityId36, ProximityId37, ProximityId38, ProximityId39, ProximityId40,

         // _Msg.Message
         SatelliteUplink, ReceiveTime, SatelliteName, HitCount, UplinkSignalStrength, ArgosSignalStrength, LowVoltage, Mortality,
            /// <summary>
            /// SaltwaterFailsafe is 265 and HaulOut 266, with DigitalInput1 to 3 at 267 to 269.
            /// </summary>
            SaltwaterFailsafe, HaulOut, DigitalInput1, DigitalInput2, DigitalInput3,
         /// <summary>
         /// DigitalInput4 is 270; ActuatorLinkType ends the message section at 276.
         /// </summary>
         DigitalInput4, MotionDetected, SensorDataOldFlag, SensorData, ActuatorCommand, ActuatorStateChanged, ActuatorLinkType,

         // _SysUsr.MessageSystemUser
         WaypointEvent,

         // _Mon.Monitoring
         ArgosTxType, ArgosTxPowerLevel, ArgosTxEfficiencyIndicator,

         // _Sys.System
         IridiumCommand, TrapTriggeredFlag, TrapTriggerTime, ReleaseTime, ScheduleSet, DatalogOffset, DatalogExtraFactoryInfo, IridiumDiagnosticDiveData,

         // _Log.Datalog
         SystemEventNumber, SystemEventName, SystemUserEventName, SystemEventDetails,

         // _LogStats.StatSystem
         StartUnixTime, StartYear, StartMonth, StartDay, StartHour, StartMinute, StartSecond,
         /// <summary>
         /// Stop members 300 to 306 follow the start members 293 to 299 in the same part order.
         /// </summary>
         StopUnixTime, StopYear, StopMonth, StopDay, StopHour, StopMinute, StopSecond,
         
         #region file-only ColPos enums
         /// <summary>
         /// Member 307.
         /// </summary>
         PredeploymentFlag,

         /// <summary>
         /// Has to remain the final member: MaxIndex, and from it the length of allInOrder, are
         /// derived from this member, so a member placed after it would have no slot in the table.
         /// </summary>
         Error,
         #endregion file-only ColPos enums
      }

   }
}
