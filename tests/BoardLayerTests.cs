/*
 * Exercises ConnectionManager and the board enumeration against a driver configured through
 * environment variables, which the constructor resets before every test. The tests cover
 * connecting by board index, ping, disconnect and reconnect, page-selected writes per module slot,
 * supply voltage after SetPower, an empty slot, and the bit helpers.
 */
using System.Runtime.InteropServices;
using QSFP_DD.Wrapper;
using Xunit;

namespace QSFP_DD.Tests
{
    /// <summary>
    /// ConnectionManager and the board list against the driver stand-in in stubs/. The stand-in
    /// keeps its boards for the whole run, so the tests share one class and run in turn.
    /// </summary>
    public class BoardLayerTests
    {
        // The stand-in reads its settings from the process environment, which .NET does not
        // change on this platform; setenv does.
        [DllImport("libc", CharSet = CharSet.Ansi)]
        private static extern int setenv(string name, string value, int overwrite);

        public BoardLayerTests()
        {
            // Three boards make instances 0, 1 and 2 valid, so instance 3 in
            // BoardOutsideTheListDoesNotConnect lies past the list.
            setenv("ML4062_BOARDS", "3", 1);
            // An empty value marks no slot empty, which undoes the slot 5 setting made by
            // EmptySlotReadsFF.
            setenv("ML4062_EMPTY_SLOTS", "", 1);
        }

        /// <summary>
        /// Fails the test at once if Connect reports failure, so every caller starts with an open
        /// port.
        /// </summary>
        private static ConnectionManager Connected(ushort instance = 0)
        {
            ConnectionManager connection = new ConnectionManager { Instance = instance };
            Assert.True(connection.Connect());
            return connection;
        }

        [Fact]
        public void BoardsAreListed()
        {
            ushort[] ids = new ushort[32];
            Assert.Equal(3, CMIS_APIWrapper.EnumerateDevices(DEVICETYPE.ML4062_CNT, ids));
            // EnumerateDevices writes only the first count entries, as 0, 1 and 2, so the fourth
            // entry keeps the array's default of zero.
            Assert.Equal(new ushort[] { 0, 1, 2, 0 }, ids[0..4]);
        }

        [Fact]
        public void ConnectPingDisconnect()
        {
            ConnectionManager connection = Connected(1);
            Assert.True(connection.IsConnected());
            Wrapper.FWInfo info = new Wrapper.FWInfo();
            Assert.True(connection.Ping(ref info));
            Assert.Equal(6, info.FWDeviceID);
            Assert.Equal(19, info.DateAndTime.Length);

            // After Disconnect, each call that goes through the driver is expected to return false
            // rather than throw.
            connection.Disconnect();
            Assert.False(connection.IsConnected());
            Assert.False(connection.Ping(ref info));
            Assert.False(connection.I2CWrite(0, 1));
            Assert.False(connection.SetPower(1));
        }

        [Fact]
        public void SecondDisconnectLeavesTheBoardReconnectable()
        {
            ConnectionManager connection = Connected(2);
            connection.Disconnect();
            // The second Disconnect finds the board not connected and skips CloseUSBPort, so the
            // board stays closed and can be opened again.
            connection.Disconnect();
            Assert.False(connection.IsConnected());
            Assert.True(connection.Connect());
            connection.Disconnect();
        }

        [Fact]
        public void BoardOutsideTheListDoesNotConnect()
        {
            ConnectionManager connection = new ConnectionManager { Instance = 3 };
            Assert.False(connection.Connect());
            Assert.False(connection.IsConnected());
        }

        [Fact]
        public void RegisterWrittenOnSelectedModuleAfterPageSelect()
        {
            ConnectionManager connection = Connected();
            connection.QsfpSel = 2;
            // Writing byte 127 selects page 0 on slot 2 before 0x11 goes to register 150; slot 3
            // is switched to page 3 and its byte 150 is kept for the final check.
            Assert.True(connection.I2CWrite(127, 0));
            Assert.True(connection.I2CWrite(150, 0x11));
            connection.I2CWrite(3, 127, 3);
            byte otherModule = connection.I2CRead(3, 150)[0];

            Assert.True(connection.I2CWrite(127, 3));
            Assert.True(connection.I2CWrite(150, 0x5A));
            // Register 181 is 150 + 31, the last of the 32 bytes that one I2CRead starting at 150
            // returns.
            Assert.True(connection.I2CWrite(181, 0xA5));
            byte[] read = connection.I2CRead(150);
            Assert.True(read.Length >= 32);
            Assert.Equal(0x5A, read[0]);
            Assert.Equal(0xA5, read[31]);
            Assert.Equal(3, connection.I2CRead(127)[0]);

            // Returning slot 2 to page 0 must bring back 0x11, and slot 3's byte must be unchanged
            // by slot 2's page 3 writes.
            connection.I2CWrite(127, 0);
            Assert.Equal(0x11, connection.I2CRead(2, 150)[0]);
            Assert.Equal(otherModule, connection.I2CRead(3, 150)[0]);
        }

        [Fact]
        public void SupplyVoltageFollowsSetPower()
        {
            ConnectionManager connection = Connected();
            Assert.True(connection.SetPower(1));
            // ReadXBuffer joins bytes 0x10 and 0x11 high byte first; for example, 33000 / 10000
            // gives 3.3 V, which must match Get_VCC to three decimals.
            Assert.Equal(3.3, connection.ReadXBuffer(4, 0x10) / 10000.0, 3);
            Assert.Equal(3.3, connection.Get_VCC(4), 3);
            Assert.True(connection.SetPower(2));
            Assert.Equal(3.5, connection.ReadXBuffer(4, 0x10) / 10000.0, 3);
            Assert.Equal(3.5, connection.Get_VCC(4), 3);
        }

        [Fact]
        public void EmptySlotReadsFF()
        {
            ConnectionManager connection = Connected();
            // Slot 5 is marked empty after connecting, so I2CRead's failure path fills all 32
            // bytes with 0xFF and the write fails, while slot 6 still answers.
            setenv("ML4062_EMPTY_SLOTS", "5", 1);
            Assert.All(connection.I2CRead(5, 0), value => Assert.Equal(0xFF, value));
            Assert.False(connection.I2CWrite(5, 20, 1));
            Assert.NotEqual(0xFF, connection.I2CRead(6, 0x10)[0]);
        }

        [Fact]
        public void BitHelpers()
        {
            // The 40 W control sets and clears spots with the enum values themselves.
            byte spots = 0;
            // BIT0 | BIT3 is 0x01 | 0x08 = 0x09, and clearing BIT0 through its complement leaves
            // 0x08.
            spots |= (byte)ConnectionManager.BITS.BIT0;
            spots |= (byte)ConnectionManager.BITS.BIT3;
            Assert.Equal(0x09, spots);
            Assert.Equal(0x08, (byte)(spots & ~(byte)ConnectionManager.BITS.BIT0));

            ConnectionManager connection = new ConnectionManager();
            Assert.True(connection.IsBitSet(0x10, ConnectionManager.BITS.BIT4));
            Assert.False(connection.IsBitSet(0xEF, ConnectionManager.BITS.BIT4));
            Assert.Equal(1, connection.GetBit(0x80, ConnectionManager.BITS.BIT7));
            Assert.Equal(0, connection.GetBit(0x7F, ConnectionManager.BITS.BIT7));
            Assert.Equal(1, connection.GetBit(0xFF, ConnectionManager.BITS.BIT0));
        }
    }
}
