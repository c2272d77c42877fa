/*
 * Exports the monitor's collected readings to a CSV file the user picks, as part of the main
 * window class. It checks the device connection, pauses monitoring and asks for a path. It then
 * writes a timestamp and the board serial. For one module type only, it adds a table of power spot
 * bits read live from each module over I2C. It ends with one row per stored sample, with eight
 * module blocks of temperatures, voltage, current and a computed product. The writer lives in the
 * fields fGrid and sGrid, and every path past the connection check ends in ResumeMonitor, whether
 * the user cancels, the export finishes or an exception is caught.
 */
using System;

using System.Timers;

using System.Linq;

using System.Text;


using System.Windows;



using System.Runtime.CompilerServices;



using System.Windows.Controls;




using System.Windows.Threading;


using ZedGraph;


using System.IO.Ports;

using System.IO;


using System.Windows.Forms;




namespace QSFP_DD

{
    /// <summary>

    /// Interaction logic for MainWindow.xaml

    /// </summary>

    public partial class MainWindow : Window

    {

        /// <summary>
        /// The spot table is a fresh I2C snapshot taken now, while the sample rows come only from
        /// lists already held in memory. The file therefore mixes a current reading with past
        /// history, and the method needs an open connection and sample lists of matching length for
        /// every module.
        /// </summary>
        private void CreateLogFile()
        {
            // Checked before PauseMonitor, so this early return has nothing to undo. With no
            // device connected, no dialog opens and no file is created.
            if (!connection.IsConnected())
            {
                // Fully qualified because both System.Windows and System.Windows.Forms are
                // imported and each defines a MessageBox, which would make the bare name ambiguous
                // to the compiler.
                System.Windows.MessageBox.Show("Please connect to the device.",
                    "Error connecting", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Everything from the pause onward sits inside one try. A failure in the dialog, the
            // file creation, an I2C read or the row loop therefore still reaches the catch, which
            // reports it and restarts monitoring.
            try
            {
                // Pairs with the three ResumeMonitor calls on cancel, on success and in the catch.
                // Any new early return added below needs its own matching resume, or monitoring
                // stays stopped after the export.
                PauseMonitor();
                // In the spot branch this array is replaced by the result of CheckInsertedModules;
                // a zero at entry i marks module slot i as empty. Outside that branch the initial
                // eight zero bytes are never read.
                byte[] isModulePresent = new byte[8];
                // Jagged array with one 32-entry row per module slot. Rows stay null unless the
                // spot branch runs, and only the first eight entries of each row feed the spot
                // table.
                int[][] spotChecks = new int[8][];
                // Read before the dialog opens and written as is after the serial label, so any
                // comma it contains starts a new cell in that row.
                String bSN = tb_boardID.Text.ToString();

                // Get the path to a file 
                SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                // With the WinForms dialog's default settings, this extension is added when the
                // user types a name without one.
                saveFileDialog1.DefaultExt = ".csv";
                // WinForms filter syntax is a description and a pattern separated by a bar, so the
                // dialog lists only .csv files.
                saveFileDialog1.Filter = "Comma Separated Values (.csv)|*.csv";
                // The WinForms DialogResult is spelled out because inside a Window subclass the
                // bare name binds to the inherited Window.DialogResult property, not to the enum.
                if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    // Cancelling is not treated as an error: monitoring restarts and no file
                    // exists, because the stream is opened only after this check.
                    ResumeMonitor();
                    return;
                }

                // Create file 
                fGrid = new FileStream(saveFileDialog1.FileName.Replace(".csv", "") + ".csv", FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                // The path opened above has every ".csv" removed and one appended, so "run.csv"
                // and "run" both open "run.csv". FileMode.Create overwrites an existing file, and
                // FileShare.ReadWrite lets other programs open it while it is written. The writer
                // uses ASCII, so any non-ASCII character, for example in the board serial, is
                // written as a question mark.
                sGrid = new StreamWriter(fGrid, Encoding.ASCII);

                // First line of the file: the current local time in the culture's default date and
                // time format.
                sGrid.WriteLine(System.DateTime.Now.ToString());
                // WriteLine already ends the line, so the extra "\n" leaves an empty line between
                // the serial row and the spot table heading.
                sGrid.WriteLine("Board SN:," + bSN + "\n");
                // This heading is written for every module type, even when the spot rows below are
                // skipped.
                sGrid.WriteLine("Initial power values:");
                // Column headings for the spot table. Cell k after the label in each spot row
                // belongs to Module k, in slot order 0 to 7.
                sGrid.WriteLine(",Module 1, Module 2, Module 3, Module 4, Module 5, Module 6, Module 7, Module 8");

                // The power spot table is only written for the ML4062_TL2 type. For other module types
                // the file goes straight from the module header to the sample table.
                if (this.modType == moduleType.ML4062_TL2)
                {
                    // Presence is read live here. Entries 0 to 7 are indexed below, so the
                    // returned array must hold at least eight entries or the catch is reached.
                    isModulePresent = CheckInsertedModules();
                    for (int i = 0; i < 8; i++)
                    {
                        // An empty slot is never read over I2C; it gets a placeholder row instead.
                        if (isModulePresent[i] == 0)
                        {
                            // A fresh 32-entry array of -1 gives an empty slot the same shape as a
                            // read one, so the GetBit calls below index every slot the same way
                            // and receive -1 for this one.
                            spotChecks[i] = Enumerable.Repeat(-1, 32).ToArray();
                        }
                        else
                        {
                            // For an occupied slot, a new array is allocated and the first 32
                            // elements of that module's I2C read are copied in. Array.Copy throws
                            // if the read returns fewer than 32 elements, and the catch then
                            // reports the error.
                            spotChecks[i] = new int[32];
                            Array.Copy(connection.I2CRead((byte)i, 82), spotChecks[i], 32);
                        }
                    }
                    // Each spot row takes the same bit of the same byte from every module, in slot
                    // order; this row is bit 0 of byte 0 for modules 1 to 8. Bytes 0 to 7 feed 3,
                    // 4, 5, 3, 1, 3, 2 and 2 rows, 23 in total.
                    sGrid.WriteLine("Power Spot Q25(1.21 W)," + connection.GetBit(spotChecks[0][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[1][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[2][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[3][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[4][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[5][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[6][0], ConnectionManager.BITS.BIT0) + 
                                                          "," + connection.GetBit(spotChecks[7][0], ConnectionManager.BITS.BIT0));

                    // Second row from byte 0, bit 1. The label string is the only link between a
                    // bit and its name, so any edit must keep each label with its byte index and
                    // bit.
                    sGrid.WriteLine("Power Spot Q17(2.01 W)," + connection.GetBit(spotChecks[0][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][0], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][0], ConnectionManager.BITS.BIT1));

                    // Last row from byte 0, using bit 2; higher bits of byte 0 are not written.
                    sGrid.WriteLine("Power Spot Q27(1.21 W)," + connection.GetBit(spotChecks[0][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[1][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[2][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[3][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[4][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[5][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[6][0], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[7][0], ConnectionManager.BITS.BIT2));

                    // From here the rows move to byte 1, using bits 0 through 3 over four rows.
                    sGrid.WriteLine("Power Spot Q21(1.21 W)," + connection.GetBit(spotChecks[0][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][1], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][1], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q20(1.61 W)," + connection.GetBit(spotChecks[0][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][1], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][1], ConnectionManager.BITS.BIT1));

                    sGrid.WriteLine("Power Spot Q22(1.21 W)," + connection.GetBit(spotChecks[0][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[1][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[2][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[3][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[4][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[5][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[6][1], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[7][1], ConnectionManager.BITS.BIT2));

                    sGrid.WriteLine("Power Spot Q24(2.01 W)," + connection.GetBit(spotChecks[0][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[1][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[2][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[3][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[4][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[5][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[6][1], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[7][1], ConnectionManager.BITS.BIT3));

                    // Byte 2 is the widest group, with bits 0 through 4 spread over five rows.
                    sGrid.WriteLine("Power Spot Q12(1.61 W)," + connection.GetBit(spotChecks[0][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][2], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][2], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q8(1.61 W)," + connection.GetBit(spotChecks[0][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][2], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][2], ConnectionManager.BITS.BIT1));

                    sGrid.WriteLine("Power Spot Q9(2.01 W)," + connection.GetBit(spotChecks[0][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[1][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[2][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[3][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[4][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[5][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[6][2], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[7][2], ConnectionManager.BITS.BIT2));

                    sGrid.WriteLine("Power Spot Q7(2.01 W)," + connection.GetBit(spotChecks[0][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[1][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[2][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[3][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[4][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[5][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[6][2], ConnectionManager.BITS.BIT3) +
                                                          "," + connection.GetBit(spotChecks[7][2], ConnectionManager.BITS.BIT3));

                    sGrid.WriteLine("Power Spot Q6(1.21 W)," + connection.GetBit(spotChecks[0][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[1][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[2][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[3][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[4][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[5][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[6][2], ConnectionManager.BITS.BIT4) +
                                                          "," + connection.GetBit(spotChecks[7][2], ConnectionManager.BITS.BIT4));

                    // Byte 3 feeds three rows, bits 0 through 2.
                    sGrid.WriteLine("Power Spot Q15(1.21 W)," + connection.GetBit(spotChecks[0][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][3], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][3], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q11(2.01 W)," + connection.GetBit(spotChecks[0][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][3], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][3], ConnectionManager.BITS.BIT1));

                    sGrid.WriteLine("Power Spot Q16(1.21 W)," + connection.GetBit(spotChecks[0][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[1][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[2][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[3][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[4][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[5][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[6][3], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[7][3], ConnectionManager.BITS.BIT2));

                    // Byte 4 feeds this single row, bit 0 only.
                    sGrid.WriteLine("Power Spot Q23(1.61 W)," + connection.GetBit(spotChecks[0][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][4], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][4], ConnectionManager.BITS.BIT0));

                    // Byte 5 feeds three rows, bits 0 through 2.
                    sGrid.WriteLine("Power Spot Q13(1.21 W)," + connection.GetBit(spotChecks[0][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][5], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][5], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q14(1.21 W)," + connection.GetBit(spotChecks[0][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][5], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][5], ConnectionManager.BITS.BIT1));

                    sGrid.WriteLine("Power Spot Q10(1.61 W)," + connection.GetBit(spotChecks[0][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[1][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[2][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[3][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[4][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[5][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[6][5], ConnectionManager.BITS.BIT2) +
                                                          "," + connection.GetBit(spotChecks[7][5], ConnectionManager.BITS.BIT2));

                    // Byte 6 feeds two rows, bits 0 and 1.
                    sGrid.WriteLine("Power Spot Q26(1.21 W)," + connection.GetBit(spotChecks[0][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][6], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][6], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q28(1.21 W)," + connection.GetBit(spotChecks[0][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][6], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][6], ConnectionManager.BITS.BIT1));

                    // Byte 7 is the last group, with bits 0 and 1 over two rows. Entries 8 to 31
                    // of each copied row are never written to the file.
                    sGrid.WriteLine("Power Spot Q18(1.21 W)," + connection.GetBit(spotChecks[0][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[1][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[2][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[3][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[4][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[5][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[6][7], ConnectionManager.BITS.BIT0) +
                                                          "," + connection.GetBit(spotChecks[7][7], ConnectionManager.BITS.BIT0));

                    sGrid.WriteLine("Power Spot Q19(1.21 W)," + connection.GetBit(spotChecks[0][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[1][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[2][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[3][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[4][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[5][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[6][7], ConnectionManager.BITS.BIT1) +
                                                          "," + connection.GetBit(spotChecks[7][7], ConnectionManager.BITS.BIT1));
                }
                // Column 0 holds the time, and each module takes seven data columns plus one empty
                // separator. Module 1 is therefore labelled at column 4, over its columns 1 to 7,
                // and each later label sits eight columns further on, for example Module 2 at
                // column 12 over columns 9 to 15.
                sGrid.WriteLine(",,,,Module 1,,,,,,,,Module 2,,,,,,,,Module 3,,,,,,,,Module 4,,,,,,,,Module 5,,,,,,,,Module 6,,,,,,,,Module 7,,,,,,,,Module 8");
                // Names the columns of each block in the same order as the values in each data
                // row. Blocks follow the fixed sensor order SlaveBDC, MasterBDC, SlaveWallIn,
                // MasterWallIn, SlaveWallOut, MasterWallOut, SlaveMid, MasterMid, which become
                // Module 1 to 8.
                sGrid.WriteLine("Time Stamp, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD,, Temp1,Temp2,Temp3,Temp4, Mod Volt Sens, Cont Curr Sens,MPD");

                // The row count comes only from Module 1's first temperature list. Every other
                // list read below, including timeValues[8] and each module's voltage and current
                // lists, must hold at least that many samples, or indexing throws partway and the
                // file ends at the previous row.
                for (int i = 0; i < tempValuesLog1[(int)Sensors.SlaveBDC].Count; i++)
                {
                    // The time column adds the sample's offset in seconds to dtALL and keeps only
                    // the time of day. For example, dtALL at 10:00:00 with an offset of 90 shows
                    // 10:01:30 in a culture with that pattern. The MPD column multiplies one value
                    // per module, mod_currData[k], by each voltage sample: 0.5 times 3.30 gives
                    // "1.65". That product indexes by the literal 0 to 7, so it matches its block
                    // only when the Sensors casts give 0 to 7 in block order. "F" uses the
                    // culture's default decimal digits and separator.
                    sGrid.WriteLine(dtALL.AddSeconds(timeValues[8][i]).ToLongTimeString() + "," 
                        + tempValuesLog1[(int)Sensors.SlaveBDC][i] + "," 
                        + tempValuesLog2[(int)Sensors.SlaveBDC][i] + ","
                        + tempValuesLog3[(int)Sensors.SlaveBDC][i] + ","
                        + tempValuesLog4[(int)Sensors.SlaveBDC][i] + ","
                        + modVoltSens[(int)Sensors.SlaveBDC][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.SlaveBDC][i].ToString("F") + ","
                        + (mod_currData[0] * modVoltSens[0][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.MasterBDC][i] + ","
                        + tempValuesLog2[(int)Sensors.MasterBDC][i] + ","
                        + tempValuesLog3[(int)Sensors.MasterBDC][i] + ","
                        + tempValuesLog4[(int)Sensors.MasterBDC][i] + ","
                        + modVoltSens[(int)Sensors.MasterBDC][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.MasterBDC][i].ToString("F") + ","
                        + (mod_currData[1] * modVoltSens[1][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.SlaveWallIn][i] + ","
                        + tempValuesLog2[(int)Sensors.SlaveWallIn][i] + ","
                        + tempValuesLog3[(int)Sensors.SlaveWallIn][i] + ","
                        + tempValuesLog4[(int)Sensors.SlaveWallIn][i] + ","
                        + modVoltSens[(int)Sensors.SlaveWallIn][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.SlaveWallIn][i].ToString("F") + ","
                        + (mod_currData[2] * modVoltSens[2][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.MasterWallIn][i] + ","
                        + tempValuesLog2[(int)Sensors.MasterWallIn][i] + ","
                        + tempValuesLog3[(int)Sensors.MasterWallIn][i] + ","
                        + tempValuesLog4[(int)Sensors.MasterWallIn][i] + ","
                        + modVoltSens[(int)Sensors.MasterWallIn][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.MasterWallIn][i].ToString("F") + ","
                        + (mod_currData[3] * modVoltSens[3][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.SlaveWallOut][i] + ","
                        + tempValuesLog2[(int)Sensors.SlaveWallOut][i] + ","
                        + tempValuesLog3[(int)Sensors.SlaveWallOut][i] + ","
                        + tempValuesLog4[(int)Sensors.SlaveWallOut][i] + ","
                        + modVoltSens[(int)Sensors.SlaveWallOut][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.SlaveWallOut][i].ToString("F") + ","
                        + (mod_currData[4] * modVoltSens[4][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.MasterWallOut][i] + ","
                        + tempValuesLog2[(int)Sensors.MasterWallOut][i] + ","
                        + tempValuesLog3[(int)Sensors.MasterWallOut][i] + ","
                        + tempValuesLog4[(int)Sensors.MasterWallOut][i] + ","
                        + modVoltSens[(int)Sensors.MasterWallOut][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.MasterWallOut][i].ToString("F") + ","
                        + (mod_currData[5] * modVoltSens[5][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.SlaveMid][i] + ","
                        + tempValuesLog2[(int)Sensors.SlaveMid][i] + ","
                        + tempValuesLog3[(int)Sensors.SlaveMid][i] + ","
                        + tempValuesLog4[(int)Sensors.SlaveMid][i] + ","
                        + modVoltSens[(int)Sensors.SlaveMid][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.SlaveMid][i].ToString("F") + ","
                        + (mod_currData[6] * modVoltSens[6][i]).ToString("F")
                        + ",,"
                        + tempValuesLog1[(int)Sensors.MasterMid][i] + ","
                        + tempValuesLog2[(int)Sensors.MasterMid][i] + ","
                        + tempValuesLog3[(int)Sensors.MasterMid][i] + ","
                        + tempValuesLog4[(int)Sensors.MasterMid][i] + ","
                        + modVoltSens[(int)Sensors.MasterMid][i].ToString("F") + ","
                        + contCurrSens[(int)Sensors.MasterMid][i].ToString("F") + ","
                        + (mod_currData[7] * modVoltSens[7][i]).ToString("F"));
                }

                // Pushes any buffered rows to the file before it is closed.
                sGrid.Flush();
                // Closing the StreamWriter also closes the FileStream it wraps, so fGrid needs no
                // separate close here.
                sGrid.Close();
                // This is the success counterpart of the resume in the catch. It runs only after
                // the file is fully written and closed.
                ResumeMonitor();
            }
            catch (Exception ex)
            {
                // Any failure, whether I/O, I2C or indexing, is reported by its message, the rows
                // written so far are flushed and the file is closed, and monitoring is restarted.
                if (sGrid != null)
                    sGrid.Close();
                // sGrid is a field, so if the failure came before a new writer was made it may
                // still hold one from an earlier export. Closing an already closed StreamWriter
                // raises nothing. Only the exception message is shown, with no title or stack
                // details.
                System.Windows.MessageBox.Show(ex.Message);
                // Resumes even when the exception came from PauseMonitor itself, since that call
                // is also inside the try.
                ResumeMonitor();
            }
        }
    }
}
