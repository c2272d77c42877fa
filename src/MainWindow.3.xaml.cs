/*
 * Window handlers that move a 640-row register table (msaTable) between the selected module, a CSV
 * file and a grid, connect and disconnect the board, refresh the board list, open per-module log
 * windows, read or write single bytes and fill the table's field-name column. Most hardware access
 * is wrapped in PauseMonitor and ResumeMonitor, so the background monitor does not talk to the
 * module at the same time. Table rows map onto module memory in 128-byte pages: rows 0-127 are the
 * lower page at addresses 0-127. Each later block of 128 rows is reached by writing a page number
 * to register 127 and then using addresses 128-255. The board-list handlers and the selection
 * handler share deviceCount and isDetectHWdone, and the selection handler sets
 * connection.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZedGraph;
using QSFP_DD.Wrapper;

namespace QSFP_DD
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes the 640-entry register table held in msaTable to the selected module, one byte at
        /// a time. Column 1 of each row is the value as a hex string; every row is checked first,
        /// so a row that is not one hex byte stops the write before anything is written.
        /// </summary>
        private void b_WriteMSAtoHW_Click(object sender, RoutedEventArgs e)
        {
            if (!connection.IsConnected())
            {
                MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            byte value;
            // All 640 rows are checked before any write and before the monitor is paused, so a bad
            // row leaves both the module and the monitor untouched. Any hex text whose value fits
            // 00-FF passes, with optional surrounding white space; "100" overflows a byte and is
            // refused.
            for (int i = 0; i < 640; i++)
            {
                if (!byte.TryParse(msaTable.Rows[i][1].ToString(), System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    MessageBox.Show(msaTable.Rows[i][0] + ": Please Enter the Memory Content in the Correct Format", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            PauseMonitor();

            try
            {
                for (int i = 0; i < 640; i++)
                {
                    // After the first block, every 128 rows register 127 selects the next page:
                    // i=128 selects page 0, 256 page 1, 384 page 2 and 512 page 3. The lower page
                    // (i 0-127) needs no selection, which is why i=0 is excluded.
                    if (i % 128 == 0 && i != 0)
                    {
                        I2CWrite(127, (byte)(i / 128 - 1));
                    }
                    // Lower-page rows use their index as the address; later rows use i % 128 +
                    // 128, e.g. i=300 writes page 1 at address 172. The value is parsed again
                    // because the check loop kept nothing, and after a full pass the page register
                    // is left at 3.
                    I2CWrite((byte)(i < 128 ? i : i % 128 + 128), byte.Parse(msaTable.Rows[i][1].ToString(), System.Globalization.NumberStyles.HexNumber));

                }
            }
            catch (Exception ex)
            {
                // A write the module did not take stops the loop; the monitor still resumes.
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Reached both after a full pass and after a refused write, because the catch block
            // does not return.
            ResumeMonitor();
        }

        private void b_LoadMSA_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Comma Separated Values (.csv)|*.csv";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // csvReader is a field; it is closed on the invalid-file path and on the success path.
            csvReader = new StreamReader(ofd.FileName);
            string[] line;
            int n = 0;
            System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
            PauseMonitor();
            // The first three lines of the file are skipped as headers without being checked.
            csvReader.ReadLine();
            csvReader.ReadLine();
            csvReader.ReadLine();
            int j = 0;
            // The file must hold at least 640 data rows after the headers. A missing row counts
            // as an empty one.
            for (int i = 0; i < 0 + 640; i++)
            {
                line = (csvReader.ReadLine() ?? "").Split(',');
                // The second field is expected to carry a two-character prefix before the hex
                // digits, which Remove(0, 2) strips. For example, "0x1F" becomes "1F". A row
                // without it stores "", which the check below refuses as an invalid file.
                msaTable.Rows[j][1] = line.Length > 1 && line[1].Length >= 2 ? line[1].Remove(0, 2) : "";
                // Parsing as int lets values above FF through, e.g. "0x1FF" stores "1FF" and 511;
                // only the hardware write later limits a row to one byte. When this returns, rows
                // before the bad one have already been overwritten in msaTable, but the grid is
                // not rebound.
                if (!int.TryParse(msaTable.Rows[j][1].ToString(), System.Globalization.NumberStyles.HexNumber, provider, out n))
                {
                    MessageBox.Show("Invalid File format.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    csvReader.Close();
                    ResumeMonitor();
                    return;
                }
                // Column 2 holds the decimal value and column 3 the character with that code, e.g.
                // "41" gives 65 and 'A'.
                msaTable.Rows[j][2] = int.Parse(msaTable.Rows[j][1].ToString(), System.Globalization.NumberStyles.HexNumber);
                msaTable.Rows[j][3] = Convert.ToChar(int.Parse(msaTable.Rows[j][1].ToString(), System.Globalization.NumberStyles.HexNumber));

                j++;
            }

            // DataTable.Copy gives the grid its own set of rows, so the grid shows the loaded
            // values while edits made through it stay in that copy.
            this.msaGrid.DataSource = msaTable.Copy();
            csvReader.Close();
            ResumeMonitor();
        }

        public void DetectHW()
        {
            while (true)
            {
            }

        }


        private void cb_usb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // isDetectHWdone is false while the list is rebuilt. This keeps the Clear call, which
            // drops the selection to -1, from setting Instance to (ushort)-1 = 65535. Once the
            // list is refilled, setting SelectedIndex to 0 comes back here with the flag true.
            if(isDetectHWdone)
            {
                // Only the instance changes here; the button text and the indicator then follow
                // whether that board is already connected.
                connection.Instance = (ushort)cb_usb.SelectedIndex;
                if (!connection.IsConnected())
                {
                    this.b_connect.Content = "Initialize";
                    this.elps_connection.Fill = red;
                }
                else
                {
                    this.b_connect.Content = "Disconnect";
                    this.elps_connection.Fill = Brushes.LimeGreen;
                }
            }
        }

        /// <summary>
        /// Connects the board chosen in cb_usb when none is connected, otherwise disconnects it.
        /// Monitoring runs only while connected.
        /// </summary>
        private void b_connect_Click(object sender, RoutedEventArgs e)
        {
            if (!connection.IsConnected())
            {
                if (!connection.Connect())
                {
                    MessageBox.Show("Could not connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Resets the count of lost USB connections and mirrors the state into isConnected
                // before monitoring resumes.
                usbConTimesLost = 0;
                isConnected = true;
                this.b_connect.Content = "Disconnect";
                this.elps_connection.Fill = Brushes.LimeGreen;
                ResumeMonitor();
            }
            else
            {
                // The monitor is paused before Disconnect so it does not poll a board that is
                // going away, and this path does not resume it.
                PauseMonitor();
                connection.Disconnect();
                isConnected = false;
                this.b_connect.Content = "Initialize";
                this.elps_connection.Fill = red;
            }
        }

        private void cb_usb_DropDownOpened(object sender, EventArgs e)
        {
            // Room for 32 IDs; the returned count says how many are filled. The list is rebuilt
            // only when the window is initialized and the count differs from deviceCount, so a
            // different set of boards with the same count keeps the old list.
            UInt16[] deviceIDs = new UInt16[32];
            int count = CMIS_APIWrapper.EnumerateDevices(DEVICETYPE.ML4062_CNT, deviceIDs);

            if (initialized)
            {
                if (deviceCount != (ushort)count)
                {
                    PauseMonitor();
                    isDetectHWdone = false;
                    deviceCount = (ushort)count;
                    this.cb_usb.Items.Clear();
                    for (int i = 0; i < deviceCount; i++)
                    {

                        this.cb_usb.Items.Add(deviceIDs[i]);
                    }
                    isDetectHWdone = true;
                    // Setting index 0 after the flag is set makes cb_usb_SelectionChanged point
                    // connection.Instance at the first board.
                    this.cb_usb.SelectedIndex = 0;
                    ResumeMonitor();
                }
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.cb_moduleType.SelectedIndex = 0;
            UInt16[] deviceIDs = new UInt16[32];
            // Runs the same count check and list rebuild as cb_usb_DropDownOpened, so the list is
            // filled at load only if initialized is already set.
            int count = CMIS_APIWrapper.EnumerateDevices(DEVICETYPE.ML4062_CNT, deviceIDs);
            if (initialized)
            {
                if (deviceCount != (ushort)count)
                {
                    PauseMonitor();
                    isDetectHWdone = false;
                    deviceCount = (ushort)count;
                    this.cb_usb.Items.Clear();
                    for (int i = 0; i < deviceCount; i++)
                    {

                        this.cb_usb.Items.Add(deviceIDs[i]);
                    }
                    isDetectHWdone = true;
                    this.cb_usb.SelectedIndex = 0;
                    ResumeMonitor();
                }
            }            
        }

        private void b_showLog1_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            // Module N uses index N-1 of each shared log array and its own logStartTime field.
            // Show returns without waiting for the window to close, so the pause covers only
            // creating it and monitoring resumes while the log window is open.
            var logform = new TemperatureLogWin("Module 1", tempValuesLog1[0], tempValuesLog2[0], tempValuesLog3[0], tempValuesLog4[0], modVoltSens[0], pwrAverage[0], timeValues[0], logStartTime1) { Title = "Temperature log of Module 1" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog2_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            // Same pattern as b_showLog1_Click, with index 1 and logStartTime2.
            TemperatureLogWin logform = new TemperatureLogWin("Module 2", tempValuesLog1[1], tempValuesLog2[1], tempValuesLog3[1], tempValuesLog4[1], modVoltSens[1], pwrAverage[1], timeValues[1], logStartTime2) { Title = "Temperature log of Module 2" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog3_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 3", tempValuesLog1[2], tempValuesLog2[2], tempValuesLog3[2], tempValuesLog4[2], modVoltSens[2], pwrAverage[2], timeValues[2], logStartTime3) { Title = "Temperature log of Module 3" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog4_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 4", tempValuesLog1[3], tempValuesLog2[3], tempValuesLog3[3], tempValuesLog4[3], modVoltSens[3], pwrAverage[3], timeValues[3], logStartTime4) { Title = "Temperature log of Module 4" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog5_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 5", tempValuesLog1[4], tempValuesLog2[4], tempValuesLog3[4], tempValuesLog4[4], modVoltSens[4], pwrAverage[4], timeValues[4], logStartTime5) { Title = "Temperature log of Module 5" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog6_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 6", tempValuesLog1[5], tempValuesLog2[5], tempValuesLog3[5], tempValuesLog4[5], modVoltSens[5], pwrAverage[5], timeValues[5], logStartTime6) { Title = "Temperature log of Module 6" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog7_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 7", tempValuesLog1[6], tempValuesLog2[6], tempValuesLog3[6], tempValuesLog4[6], modVoltSens[6], pwrAverage[6], timeValues[6], logStartTime7) { Title = "Temperature log of Module 7" };
            logform.Show();
            ResumeMonitor();
        }

        private void b_showLog8_Click(object sender, RoutedEventArgs e)
        {
            PauseMonitor();
            TemperatureLogWin logform = new TemperatureLogWin("Module 8", tempValuesLog1[7], tempValuesLog2[7], tempValuesLog3[7], tempValuesLog4[7], modVoltSens[7], pwrAverage[7], timeValues[7], logStartTime8) { Title = "Temperature log of Module 8" };
            logform.Show();
            ResumeMonitor();
        }

        private void cb_modSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire while the window is still being built; until IsLoaded is
            // true, the index is not passed on to connection.QsfpSel.
            if(this.IsLoaded)
                connection.QsfpSel = (byte)cb_modSel.SelectedIndex;

        }

        #region Exit

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // requestSleep is set first, so it already holds when the shutdown begins.
            this.requestSleep = true;
            System.Windows.Application.Current.Shutdown();
        }
        #endregion

        #region VIEW MENU
        private void manual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The manual is looked up next to the entry assembly, not in the working
                // directory.
                string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                path += @"\QSFP-DD Gen2 Controller_manual Rev1.1.pdf";
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // The path is quoted so its spaces reach the reader as one argument. If
                // acroRd32.exe cannot be started, Start throws and the catch shows the message.
                p.StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = "acroRd32.exe",
                    Arguments = "\"" + path + "\""
                };
                p.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error opening pdf", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region HELP MENU
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            var aboutBox = new AboutBox1();
            aboutBox.Show();
        }
        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void b_ReadSingleByte_Click(object sender, RoutedEventArgs e)
        {
            // Reads from the address in the decimal box and shows the result, beginning with the
            // binary box.
            ASYNC_ReadSingleByte(tb_ByteAddressDecimal, tb_SingleByteMEmoryContentbinary);
        }

        private void b_WriteSingleByte_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same address box as the read, with the hex box as the value source.
            ASYNC_WriteSingleByte(tb_ByteAddressDecimal, tb_SingleByteHexadecimal);
        }

        /// <summary>
        /// Reads the byte at the decimal address (0-255) of the first box from the selected module
        /// and shows it in binary in the second box, in hex and as a character.
        /// </summary>
        private void ASYNC_ReadSingleByte(TextBox addressBox, TextBox binaryBox)
        {
            byte address;
            // Decimal parse: "256" or "-1" falls outside the byte range, and the method stops
            // before the monitor is paused.
            if (!byte.TryParse(addressBox.Text, out address))
            {
                MessageBox.Show("Please enter an address between 0 and 255.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            // Only the first byte of the returned buffer is used.
            byte value = connection.I2CRead(address)[0];
            ResumeMonitor();
            // Example: 65 shows 01000001, 41 and A. The hex and character boxes are fixed fields,
            // not parameters, so they change whichever box pair was passed in.
            binaryBox.Text = Convert.ToString(value, 2).PadLeft(8, '0');
            tb_SingleByteHexadecimal.Text = value.ToString("X2");
            tb_SingleByteASCII.textBox.Text = ((char)value).ToString();
        }

        /// <summary>
        /// Writes the hex value of the second box at the decimal address of the first box of the
        /// selected module.
        /// </summary>
        private void ASYNC_WriteSingleByte(TextBox addressBox, TextBox hexBox)
        {
            byte address, value;
            // The address is decimal but the value is hex and case-insensitive: "1f" and "1F" both
            // give 31. Both checks run before the monitor is paused.
            if (!byte.TryParse(addressBox.Text, out address) || !byte.TryParse(hexBox.Text, System.Globalization.NumberStyles.HexNumber, null, out value))
            {
                MessageBox.Show("Please enter an address between 0 and 255 and a hex value between 00 and FF.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PauseMonitor();
            connection.I2CWrite(address, value);
            ResumeMonitor();
        }

        /// <summary>
        /// Writes one byte of the selected module. A write the module does not take throws, so the
        /// handler that called it reports it.
        /// </summary>
        private void I2CWrite(int register, int value)
        {
            // Both arguments are cast to byte, which keeps the low 8 bits, so callers must keep
            // the register and the value within 0-255; 300 would become 44.
            if (!connection.I2CWrite((byte)register, (byte)value))
                throw new IOException("The module did not take the write of register " + register + ".");
        }

        /// <summary>
        /// The byte value of the grid's hex text, e.g. "1F" gives 31.
        /// </summary>
        private int StringIntoValue(string hexText)
        {
            // Text above FF, such as "100", throws OverflowException, and non-hex text throws
            // FormatException; the byte result is widened to int.
            return byte.Parse(hexText, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Field names of the SFF-8636 lower page (rows 0-127) and page 00 (rows 128-255).
        /// </summary>
        private static readonly (int first, int last, string name)[] sff8636Fields =
        {
            (0, 0, "Identifier"), (1, 2, "Status"), (3, 5, "Channel status interrupt flags"),
            (6, 8, "Module monitor interrupt flags"), (9, 21, "Channel monitor interrupt flags"),
            (22, 23, "Temperature"), (26, 27, "Supply voltage"), (30, 33, "Vendor specific"),
            (34, 41, "Rx input power"), (42, 49, "Tx bias"), (50, 57, "Tx output power"),
            (86, 86, "Tx disable"), (87, 87, "Rx rate select"), (88, 88, "Tx rate select"),
            (89, 92, "Rx application select"), (93, 93, "Power control"), (94, 97, "Tx application select"),
            (98, 98, "CDR control"), (99, 99, "Control"), (100, 106, "Masks"), (108, 109, "Propagation delay"),
            (110, 110, "Advanced low power mode"), (113, 113, "Device properties"),
            (119, 122, "Password change entry area"), (123, 126, "Password entry area"), (127, 127, "Page select"),
            (128, 128, "Identifier"), (129, 129, "Extended identifier"), (130, 130, "Connector type"),
            (131, 138, "Specification compliance"), (139, 139, "Encoding"), (140, 140, "Nominal bit rate"),
            (141, 141, "Extended rate select compliance"), (142, 142, "Length (SMF)"), (143, 143, "Length (OM3)"),
            (144, 144, "Length (OM2)"), (145, 145, "Length (OM1)"), (146, 146, "Length (copper or OM4)"),
            (147, 147, "Device technology"), (148, 163, "Vendor name"), (164, 164, "Extended module"),
            (165, 167, "Vendor OUI"), (168, 183, "Vendor part number"), (184, 185, "Vendor revision"),
            (186, 187, "Wavelength or copper attenuation"), (188, 189, "Wavelength tolerance"),
            (190, 190, "Maximum case temperature"), (191, 191, "CC_BASE"), (192, 192, "Link codes"),
            (193, 195, "Options"), (196, 211, "Vendor serial number"), (212, 219, "Date code"),
            (220, 220, "Diagnostic monitoring type"), (221, 221, "Enhanced options"),
            (222, 222, "Extended nominal bit rate"), (223, 223, "CC_EXT"), (224, 255, "Vendor specific")
        };

        /// <summary>
        /// Field names of the CMIS lower page (rows 0-127) and page 00 (rows 128-255).
        /// </summary>
        private static readonly (int first, int last, string name)[] cmisFields =
        {
            (0, 0, "Identifier"), (1, 1, "CMIS revision"), (2, 2, "Memory model"), (3, 3, "Module state"),
            (4, 7, "Flags summary"), (8, 13, "Module flags"), (14, 15, "Module temperature"),
            (16, 17, "Supply voltage"), (18, 19, "Aux 1 monitor"), (20, 21, "Aux 2 monitor"),
            (22, 23, "Aux 3 monitor"), (24, 25, "Custom monitor"), (26, 30, "Module global controls"),
            (31, 36, "Module level masks"), (37, 38, "CDB status"), (39, 40, "Active firmware version"),
            (41, 41, "Module fault information"), (85, 85, "Media type"), (86, 117, "Application descriptors"),
            (118, 121, "Password change entry area"), (122, 125, "Password entry area"), (126, 126, "Bank select"),
            (127, 127, "Page select"),
            (128, 128, "Identifier"), (129, 144, "Vendor name"), (145, 147, "Vendor OUI"),
            (148, 163, "Vendor part number"), (164, 165, "Vendor revision"), (166, 181, "Vendor serial number"),
            (182, 189, "Date code"), (190, 199, "CLEI code"), (200, 200, "Module power class"),
            (201, 201, "Maximum power"), (202, 202, "Cable assembly link length"), (203, 203, "Connector type"),
            (204, 209, "Copper cable attenuation"), (210, 210, "Media lane information"),
            (211, 211, "Cable assembly information"), (212, 212, "Media interface technology"),
            (222, 222, "Page checksum"), (223, 255, "Custom")
        };

        /// <summary>
        /// Column 4 of msaTable: the SFF-8636 field names.
        /// </summary>
        private void FillMSADescription()
        {
            // Both description methods go through FillDescription, which clears the column first.
            FillDescription(sff8636Fields);
        }

        /// <summary>
        /// Column 4 of msaTable: the CMIS field names.
        /// </summary>
        private void FillMSADiscription_CMIS()
        {
            FillDescription(cmisFields);
        }

        /// <summary>
        /// Each field is an inclusive row range: (148, 163) writes one name to 16 rows. Only rows
        /// 0-255 are named. Rows 256-639, and gaps between ranges such as CMIS rows 42-84, stay
        /// empty.
        /// </summary>
        private void FillDescription((int first, int last, string name)[] fields)
        {
            // Clearing every row first keeps names from the previously used table from remaining
            // in rows the new table does not cover.
            for (int i = 0; i < msaTable.Rows.Count; i++)
            {
                msaTable.Rows[i][4] = "";
            }
            foreach (var field in fields)
            {
                // Both tables end at row 255, which is within the 640 rows that the write and load
                // handlers index.
                for (int i = field.first; i <= field.last; i++)
                {
                    msaTable.Rows[i][4] = field.name;
                }
            }
        }
    }
}
