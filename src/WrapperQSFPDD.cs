/*
 * Gives managed callers access to a native USB adapter library: each public method forwards to a
 * private P/Invoke declaration in ML4062.dll and returns its result. Most methods are direct
 * pass-throughs. I2C_Read and I2C_write build register payloads and pause 5 ms afterward, and Ping
 * unpacks a firmware reply into an FWInfo. The class also keeps one connection flag per device
 * instance in isConnected, which GetDeviceCount allocates and OpenUSBPort and CloseUSBPort update.
 * GetDeviceCount must therefore run before a port is opened or closed, or indexing the still-null
 * array throws.
 */
namespace QSFP_DD
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    public class WrapperQSFPDD
    {
        /// <summary>
        /// Static, so one setting is shared by every WrapperQSFPDD object; the PrintAPIMessage
        /// property reads and writes this field.
        /// </summary>
        private static bool printAPIMessage = true;
        /// <summary>
        /// Indexed by device instance number; null until GetDeviceCount first sees a nonzero count.
        /// </summary>
        public bool[] isConnected;
        private string apiMsg;
        /// <summary>
        /// Last device count seen by GetDeviceCount; because it starts at 0, a first count of 0
        /// allocates no array.
        /// </summary>
        private uint devicesChange = 0;

        /// <summary>
        /// Each EntryPoint binds a private extern to the native export of that name; some exports
        /// take the instance as ushort and others as int, and the public wrappers use the same
        /// type.
        /// </summary>
        [DllImport("Dll\\ML4062.dll", EntryPoint="About")]
        private static extern void apiAbout();
        [DllImport("Dll\\ML4062.dll", EntryPoint="CloseUSBPort")]
        private static extern bool apiCloseUSBPort(ushort Instance);
        [DllImport("Dll\\ML4062.dll", EntryPoint="EEPROM_Read")]
        private static extern MPResult apiEEPROM_Read(int Instance, byte block, byte Address, ref byte Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="EEPROM_Write")]
        private static extern MPResult apiEEPROM_Write(int Instance, byte block, byte Address, byte Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="GetCurrent_sens")]
        private static extern MPResult apiGetCurrent_sens(int Instance, ushort Address, ref double Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="GetDeviceCount")]
        private static extern uint apiGetDeviceCount();
        [DllImport("Dll\\ML4062.dll", EntryPoint="GetIntADC")]
        private static extern MPResult apiGetIntADC(int Instance, byte ADCchannel, ref byte receive_buffer);
        [DllImport("Dll\\ML4062.dll", EntryPoint="GetPE")]
        private static extern MPResult apiGetPE(int Instance, byte SlaveAdd, ref byte Val);
        [DllImport("Dll\\ML4062.dll", EntryPoint="GetPort")]
        private static extern MPResult apiGetPort(ushort Instance, byte t_Port, ref byte inBuff);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Get_temperature")]
        private static extern MPResult apiGet_temperature(int Instance, ref double Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Get_VCC")]
        private static extern MPResult apiGet_VCC(int Instance, byte QSFP_Sel, ref double Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Get_VCCRX")]
        private static extern MPResult apiGet_VCCRX(int Instance, ref double Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Get_VCCTX")]
        private static extern MPResult apiGet_VCCTX(int Instance, ref double Data);
        [DllImport("Dll\\ML4062.dll", EntryPoint="I2C_Read")]
        private static extern MPResult apiI2C_Read(ushort Instance, byte QsfpSel, byte SlaveAddress, byte Length, byte[] DtBuff, byte I2CStart, byte I2CStop);
        [DllImport("Dll\\ML4062.dll", EntryPoint="I2C_Write")]
        private static extern MPResult apiI2C_Write(ushort Instance, byte QsfpSel, byte SlaveAddress, byte[] DtBuff, byte Length, byte I2CStart, byte I2CStop);
        [DllImport("Dll\\ML4062.dll", EntryPoint="OpenUSBPort")]
        private static extern MPResult apiOpenUSBPort(ushort Instance);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Ping")]
        private static extern MPResult apiPing(ushort Instance, byte[] inBuff);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Reset_MCU")]
        private static extern MPResult apiReset_MCU(ushort Instance);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Reset_MCU_Boot")]
        private static extern MPResult apiReset_MCU_Boot(ushort Instance);
        [DllImport("Dll\\ML4062.dll", EntryPoint="Set_PWM")]
        private static extern MPResult apiSet_PWM(int Instance, byte channel, byte value);
        [DllImport("Dll\\ML4062.dll", EntryPoint="SetDeviceID")]
        private static extern MPResult apiSetDeviceID(ushort Instance, byte D_ID);
        [DllImport("Dll\\ML4062.dll", EntryPoint="SetFan_ON_OFF")]
        private static extern MPResult apiSetFan_ON_OFF(int Instance, byte Enable);
        [DllImport("Dll\\ML4062.dll", EntryPoint="SetPE")]
        private static extern MPResult apiSetPE(int Instance, byte SlaveAdd, byte Val);
        [DllImport("Dll\\ML4062.dll", EntryPoint="SetPort")]
        private static extern MPResult apiSetPort(ushort Instance, byte t_Port, byte Val);
        [DllImport("Dll\\ML4062.dll", EntryPoint="SetPower")]
        private static extern MPResult apiSetPower(int Instance, byte rate);

        public string About()
        {
            // Any output from the native About is not captured; the wrapper always returns an
            // empty string.
            apiAbout();
            return "";
        }

        public MPResult CloseUSBPort(ushort classInstance)
        {
            // The native close reports a bool, which is turned into MPUSB_SUCCES or MPUSB_FAIL
            // below.
            bool flag = apiCloseUSBPort(classInstance);
            // The flag is written even on failure, so a failed close marks the instance connected.
            // The indexing runs after the native call, so a null array or an out-of-range instance
            // throws after the port was already closed.
            this.isConnected[(int) classInstance] = !flag;
            if (flag)
            {
                return MPResult.MPUSB_SUCCES;
            }
            return MPResult.MPUSB_FAIL;
        }

        public MPResult EEPROM_Read(int Instance, byte block, byte Address, ref byte Data)
        {
            return apiEEPROM_Read(Instance, block, Address, ref Data);
        }

        public MPResult EEPROM_Write(int Instance, byte block, byte Address, byte Data)
        {
            return apiEEPROM_Write(Instance, block, Address, Data);
        }

        public MPResult GetCurrent_sens(int Instance, ushort Address, ref double Data)
        {
            return apiGetCurrent_sens(Instance, Address, ref Data);
        }

        public uint GetDeviceCount()
        {
            uint num = apiGetDeviceCount();
            // The array is rebuilt only when the count changes. For example, going from 2 to 3
            // devices gives a fresh bool[3], so every instance, including ones still open, reads
            // as disconnected until OpenUSBPort succeeds again.
            if (num != this.devicesChange)
            {
                this.isConnected = new bool[num];
                this.devicesChange = num;
            }
            return num;
        }

        public MPResult GetIntADC(int Instance, byte ADCchannel, ref byte receive_buffer)
        {
            return apiGetIntADC(Instance, ADCchannel, ref receive_buffer);
        }

        public MPResult GetPE(int Instance, byte SlaveAdd, ref byte Val)
        {
            return apiGetPE(Instance, SlaveAdd, ref Val);
        }

        public MPResult GetPort(ushort classInstance, byte t_port, ref byte val)
        {
            return apiGetPort(classInstance, t_port, ref val);
        }

        public MPResult Get_temperature(int Instance, ref double Data)
        {
            return apiGet_temperature(Instance, ref Data);
        }

        public MPResult Get_VCC(int Instance, byte QSFP_Sel, ref double Data)
        {
            return apiGet_VCC(Instance, QSFP_Sel, ref Data);
        }

        public MPResult Get_VCCRX(int Instance, ref double Data)
        {
            return apiGet_VCCRX(Instance, ref Data);
        }

        public MPResult Get_VCCTX(int Instance, ref double Data)
        {
            return apiGet_VCCTX(Instance, ref Data);
        }

        public MPResult I2C_Read(ushort classInstance, byte QsfpSel, byte SlaveAddress, byte registerAddress, ref byte[] ReadBuff)
        {
            MPResult result;
            // 32 bytes are allocated, but only the register address in byte 0 is sent because the
            // write length is 1. The read count comes from ReadBuff.Length cast to byte, so a
            // 256-byte array requests 0 bytes and a 300-byte array requests 44. The caller's array
            // is filled in place, not replaced.
            byte[] dtBuff = new byte[0x20];
            dtBuff[0] = registerAddress;
            // I2CStart is 1 and I2CStop is 0 here, unlike in I2C_write, so the address write ends
            // without a stop before the read begins.
            result = apiI2C_Write(classInstance, QsfpSel, SlaveAddress, dtBuff, 1, 1, 0);
            // A failed address write reaches the caller; the read runs only after it succeeded.
            if (result == MPResult.MPUSB_SUCCES)
                result = apiI2C_Read(classInstance, QsfpSel, SlaveAddress, (byte) ReadBuff.Length, ReadBuff, 1, 1);
            // The 5 ms pause runs whether or not the transfer succeeded, so each call takes at
            // least that long.
            Thread.Sleep(5);
            return result;
        }

        public bool IsConnected(ushort ClassInstance)
        {
            try
            {
                // A null array (before GetDeviceCount) or an instance past the count throws, and
                // the catch turns that into false.
                return this.isConnected[(int) ClassInstance];
            }
            catch (Exception)
            {
                return false;
            }
        }

        public MPResult OpenUSBPort(ushort classInstance)
        {
            MPResult result = apiOpenUSBPort(classInstance);
            // Only MPUSB_SUCCES sets the flag. MPUSB_SUCCESS_LESS_DATA or a failure leaves the
            // earlier value, so a stale true is not cleared here.
            if (result == MPResult.MPUSB_SUCCES)
            {
                this.isConnected[(int) classInstance] = true;
            }
            return result;
        }

        public MPResult Ping(ushort classInstance, ref FWInfo PingInfo)
        {
            // Starts as failure, so if the native call throws, the method still returns
            // MPUSB_FAIL.
            MPResult mPUSB_FAIL = MPResult.MPUSB_FAIL;
            try
            {
                // 25-byte reply buffer: byte 0 is the device ID, byte 1 the revision and bytes 2
                // to 20 the text; bytes 21 to 24 are not read.
                byte[] inBuff = new byte[0x19];
                mPUSB_FAIL = apiPing(classInstance, inBuff);
                // The caller's fields are overwritten only on success; on any other result
                // PingInfo keeps its earlier values.
                if (mPUSB_FAIL == MPResult.MPUSB_SUCCES)
                {
                    PingInfo.FWDeviceID = inBuff[0];
                    PingInfo.FWRev = inBuff[1];
                    // 19 characters, one per byte, replace whatever DateAndTime held before.
                    PingInfo.DateAndTime = "";
                    for (int i = 2; i < 0x15; i++)
                    {
                        // Each byte becomes the char with the same code, with no text decoding, so
                        // a zero byte adds a '\0' character instead of ending the string.
                        PingInfo.DateAndTime = PingInfo.DateAndTime + ((char) inBuff[i]);
                    }
                }
            }
            catch
            {
            }
            // The empty catch swallows any exception, so the caller sees only the result code.
            return mPUSB_FAIL;
        }

        public MPResult Reset_MCU(ushort classInstance)
        {
            return apiReset_MCU(classInstance);
        }

        public MPResult Reset_MCU_Boot(ushort classInstance)
        {
            return apiReset_MCU_Boot(classInstance);
        }

        public MPResult SetDeviceID(ushort classInstance, byte D_ID)
        {
            return apiSetDeviceID(classInstance, D_ID);
        }

        public MPResult SetFan_ON_OFF(int Instance, byte Enable)
        {
            return apiSetFan_ON_OFF(Instance, Enable);
        }

        public MPResult SetPE(int Instance, byte SlaveAdd, byte Val)
        {
            return apiSetPE(Instance, SlaveAdd, Val);
        }

        public MPResult SetPort(ushort classInstance, byte t_port, byte val)
        {
            return apiSetPort(classInstance, t_port, val);
        }

        public MPResult SetPower(int Instance, byte rate)
        {
            return apiSetPower(Instance, rate);
        }

        public MPResult Set_PWM(int Instance, byte channel, byte value)
        {
            return apiSet_PWM(Instance, channel, value);
        }

        public MPResult I2C_write(ushort classInstance, byte QsfpSel, byte SlaveAddress, byte Register, byte Val)
        {
            MPResult result;
            // The payload is the register followed by its value, sent as one two-byte write.
            byte[] dtBuff = new byte[2];
            dtBuff[0] = Register;
            dtBuff[1] = Val;
            // Start and stop are both 1, so this write is a complete transaction, unlike the
            // address phase in I2C_Read.
            result = apiI2C_Write(classInstance, QsfpSel, SlaveAddress, dtBuff, (byte) dtBuff.Length, 1, 1);
            // As in I2C_Read, the 5 ms pause follows every write, including failed ones.
            Thread.Sleep(5);
            return result;
        }

        /// <summary>
        /// A plain stored string; nothing in this class assigns it except this setter.
        /// </summary>
        public string APIMsg
        {
            get
            {
                return this.apiMsg;
            }
            set
            {
                this.apiMsg = value;
            }
        }

        public bool PrintAPIMessage
        {
            get
            {
                return printAPIMessage;
            }
            set
            {
                printAPIMessage = value;
            }
        }
    }
}
