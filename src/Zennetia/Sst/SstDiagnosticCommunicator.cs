using System.Text;
using Zennetia.Tpp;

namespace Zennetia.Sst
{
    /// <summary>
    /// The local modem in diagnostic mode, linked to a unit without its password: measures the
    /// unit's battery, the link's signal and its bit errors, and reads back the unit's password.
    /// </summary>
    public class SstDiagnosticCommunicator : SstCommunicator
    {
        private static readonly byte[] TestPattern = { 0x55, 0xAA, 0x0F, 0xF0, 0x33, 0xCC, 0x00, 0xFF, 0x5A, 0xA5, 0x3C, 0xC3, 0x69, 0x96, 0x12, 0x34 };

        public HandleDiagnosticModeError HandleError;
        public BatteryVoltageReporter HandleBatteryVoltage;
        public SignalStrengthReporter HandleDiagnosticSignalStrength;
        public BitErrorReporter HandleBitErrors;

        public SstDiagnosticCommunicator(string destination) : base(destination, string.Empty)
        {
            TppHelper.SstPassthroughSetPowerMode(sessionName, "diagnostic");
        }

        /// <summary>
        /// One round of measurements, each given to its reporter; false (and the error handler)
        /// when the unit does not answer.
        /// </summary>
        public bool Measure()
        {
            int mainAdc, vhfAdc;
            double mainVoltage, vhfVoltage;
            byte[] answer;
            if ((!connected && ConnectToUnit() != SstCommResult.Success) ||
                TppHelper.SstPassthroughMeasureVoltage(sessionName, out mainAdc, out vhfAdc, out mainVoltage, out vhfVoltage) != 0 ||
                Request(PacketType.Ping, TestPattern, PacketType.CommandAcknowledged, TestPattern.Length + 2, out answer) != SstCommResult.Success)
            {
                if (HandleError != null) HandleError(this);
                return false;
            }
            if (HandleBatteryVoltage != null) HandleBatteryVoltage(this, mainVoltage);
            byte rssi = answer[TestPattern.Length + 1];
            if (HandleDiagnosticSignalStrength != null) HandleDiagnosticSignalStrength(this, rssi, rssi / 2.0 - 120);
            uint bitErrors = 0;
            for (int i = 0; i < TestPattern.Length; i++)
            {
                for (int difference = TestPattern[i] ^ answer[i + 1]; difference != 0; difference &= difference - 1) bitErrors++;
            }
            if (HandleBitErrors != null) HandleBitErrors(this, bitErrors);
            return true;
        }

        /// <summary>
        /// The password the unit keeps.
        /// </summary>
        public SstCommResult RecoverPassword(out string password)
        {
            password = null;
            byte[] answer;
            SstCommResult result = connected ? SstCommResult.Success : ConnectToUnit();
            if (result == SstCommResult.Success) result = Request(PacketType.MonitorCommand, Encoding.ASCII.GetBytes("password"), PacketType.MonitorResponse, 1, out answer);
            else answer = null;
            if (result == SstCommResult.Success) password = Encoding.ASCII.GetString(answer, 1, answer.Length - 1);
            return result;
        }
    }
}
