namespace QSFP_DD
{
    /// <summary>
    /// Sits between the window and the board driver: one board (Instance) and, for the calls
    /// without a module argument, one module slot (QsfpSel). Module memory is the module's
    /// two-wire memory; writing byte 127 selects the upper page.
    /// </summary>
    public class ConnectionManager
    {
        /// <summary>
        /// Bit masks: callers set and clear bits with the value itself.
        /// </summary>
        public enum BITS
        {
            BIT0 = 0x01, BIT1 = 0x02, BIT2 = 0x04, BIT3 = 0x08, BIT4 = 0x10, BIT5 = 0x20, BIT6 = 0x40, BIT7 = 0x80
        }

        /// <summary>
        /// Two-wire address of a module's memory.
        /// </summary>
        private const byte ModuleAddress = 0xA0;

        private WrapperQSFPDD wrapper = new WrapperQSFPDD();

        /// <summary>
        /// Board index, the position of the board in the list the driver enumerates.
        /// </summary>
        public ushort Instance;

        /// <summary>
        /// Module slot 0-7 used by the calls that take no module argument.
        /// </summary>
        public byte QsfpSel;

        public bool Connect()
        {
            // Sizes the driver's connection flags before the port is opened.
            wrapper.GetDeviceCount();
            return wrapper.OpenUSBPort(Instance) == MPResult.MPUSB_SUCCES;
        }

        public void Disconnect()
        {
            // Closing a closed port fails, and the wrapper then marks the board connected.
            if (IsConnected())
                wrapper.CloseUSBPort(Instance);
        }

        public bool IsConnected()
        {
            return wrapper.IsConnected(Instance);
        }

        public bool Ping(ref Wrapper.FWInfo info)
        {
            FWInfo reply = new FWInfo();
            if (wrapper.Ping(Instance, ref reply) != MPResult.MPUSB_SUCCES)
                return false;
            info.FWDeviceID = reply.FWDeviceID;
            info.FWRev = reply.FWRev;
            info.DateAndTime = reply.DateAndTime;
            return true;
        }

        public byte[] I2CRead(byte register)
        {
            return I2CRead(QsfpSel, register);
        }

        /// <summary>
        /// Reads 32 bytes of the module's memory starting at register.
        /// </summary>
        public byte[] I2CRead(byte module, byte register)
        {
            byte[] buffer = new byte[32];
            // A module that does not answer reads 0xFF, as the idle bus does.
            if (wrapper.I2C_Read(Instance, module, ModuleAddress, register, ref buffer) != MPResult.MPUSB_SUCCES)
                for (int i = 0; i < buffer.Length; i++)
                    buffer[i] = 0xFF;
            return buffer;
        }

        public bool I2CWrite(byte register, byte value)
        {
            return I2CWrite(QsfpSel, register, value);
        }

        public bool I2CWrite(byte module, byte register, byte value)
        {
            return wrapper.I2C_write(Instance, module, ModuleAddress, register, value) == MPResult.MPUSB_SUCCES;
        }

        /// <summary>
        /// 16-bit value at register and register + 1, high byte first.
        /// </summary>
        public ushort ReadXBuffer(byte module, byte register)
        {
            byte[] buffer = I2CRead(module, register);
            return (ushort)((buffer[0] << 8) | buffer[1]);
        }

        /// <summary>
        /// Supply voltage the board gives the module slot, in volts.
        /// </summary>
        public double Get_VCC(byte module)
        {
            double volts = 0;
            wrapper.Get_VCC(Instance, module, ref volts);
            return volts;
        }

        /// <summary>
        /// Current the board senses on the module slot, in amperes.
        /// </summary>
        public double GetCurrent_sens(byte module)
        {
            double amperes = 0;
            wrapper.GetCurrent_sens(Instance, module, ref amperes);
            return amperes;
        }

        /// <summary>
        /// Module supply: 1 = 3.3 V, 2 = 3.5 V.
        /// </summary>
        public bool SetPower(byte rate)
        {
            return wrapper.SetPower(Instance, rate) == MPResult.MPUSB_SUCCES;
        }

        public bool IsBitSet(byte value, BITS bit)
        {
            return GetBit(value, bit) == 1;
        }

        public int GetBit(int value, BITS bit)
        {
            return (value & (int)bit) != 0 ? 1 : 0;
        }
    }
}
