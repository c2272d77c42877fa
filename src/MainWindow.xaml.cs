/*
 * Builds the main window: it starts a background monitor thread, hosts three configuration
 * controls that share one ConnectionManager, allocates per-module sample buffers, and fills a
 * 640-row memory table shown in a Windows Forms grid. An edit to a grid's hex column is parsed,
 * mirrored into the decimal and ASCII columns, and then sent through I2CWrite. Rows past the lower
 * 128 first select their page by writing byte 127. PauseMonitor and ResumeMonitor bracket each
 * write, and the error path also calls ResumeMonitor. Label text from other threads goes through
 * SetLabel, which hands the change to the window's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Media;
using QSFP_DD.User_Controls;
using ZedGraph;
using System.Data;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Collections.Generic;

namespace QSFP_DD
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        /// <summary>
        /// initialized becomes true only as the last step of the constructor, after the grid and
        /// the controls exist.
        /// </summary>
        private ConnectionManager connection; private uint deviceCount; private bool initialized; private bool isDetectHWdone;
        public bool threadIsSleep;
        public bool requestSleep;
        private bool isLogging = false;
        public Thread MonitorThread;
        private FileStream fMultiByte; private FileStream fGrid;
        public static StreamWriter sMultiByte;
        public static StreamWriter sGrid;
        public static StreamReader csvReader;
        private bool softwarePause = false;
        private double currData;
        private float voltData;

        public byte MemPage;

        private delegate void SetLabelDelegate(object[] objects);
        private SetLabelDelegate UpdateLabel;

        //Changes circles colors
        private int step = 0;
        /// <summary>
        /// Each color is parsed from an ARGB hex string once, when the field is initialized; the
        /// matching brushes are built from them in the constructor.
        /// </summary>
        private System.Windows.Media.Color grayCircle = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFBDBDBD");
        private SolidColorBrush myBrushcircle;
        private System.Windows.Media.Color grayCarre = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF898989");
        private SolidColorBrush myBrushcarre;
        private System.Windows.Media.Color graylosange = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFA2A2A2");
        private SolidColorBrush myBrushlosange;


        private string tempReadString;
        /// <summary>
        /// Each of these per-module lists gets eight inner lists in the constructor; the arrays
        /// sized 9 and timeValues hold nine entries instead.
        /// </summary>
        private List<List<float>> tempValuesLog1; private List<List<float>> tempValuesLog2; private List<List<float>> tempValuesLog3; private List<List<float>> tempValuesLog4;
        private List<List<double>> modVoltSens; private List<List<double>> contCurrSens; private List<List<double>> pwrAverage; private int[] interval = new int[9]; private int[] duration = new int[9];
        private moduleType modType;
        private int usbConTimesLost;
        private bool isConnected;
        /// <summary>
        /// One Windows Forms timer slot per entry, matching the nine-element interval, duration and
        /// secElapsed arrays.
        /// </summary>
        private System.Windows.Forms.Timer[] logTimers = new System.Windows.Forms.Timer[9];
        private int[] secElapsed = new int[9];
        private int x; private int j; private DateTime logStartTime1; private DateTime logStartTime2; private DateTime logStartTime3; private DateTime logStartTime4; private DateTime logStartTime5; private DateTime logStartTime6; private DateTime logStartTime7; private DateTime logStartTime8; private DateTime dtALL;
        private double[] mpd = new double[8];
        private int tempDiff = 20; private int period = 5; private bool isConfigAllModules; private List<Queue<Double>> pulseQueues;
        private List<List<double>> timeValues;
        private int tempInt;
        private bool isApplyForAllModules;
        private SolidColorBrush red = Brushes.Red;
        private Dictionary<int, int> modSelectedTemperature = new Dictionary<int, int>();

        private ListBoxUserControl lb_MultiByteDisplay = new ListBoxUserControl();
        private TextBoxUserControl tb_SingleByteASCII = new TextBoxUserControl();
        private DataGridViewUserControl dgv_MemoryContent = new DataGridViewUserControl();
        /// <summary>
        /// msaGrid is bound to a copy of msaTable, so the two tables are separate objects and edits
        /// are copied back by hand in msaGrid_CellValueChanged.
        /// </summary>
        private System.Windows.Forms.DataGridView msaGrid = new System.Windows.Forms.DataGridView();
        private DataTable msaTable = new DataTable();
        private object[] parameters = new object[2];
        private float[] mod_currData = new float[8];

        public MainWindow()
        {
            InitializeComponent();

            //Start the thread on load of the form
            MonitorThread = new Thread(() =>
            {
                threadIsSleep = false;
                requestSleep = true;
                Monitor();
            });
            // A background thread, so it does not keep the process alive once the window closes.
            MonitorThread.IsBackground = true;
            MonitorThread.Start();

            myBrushcircle = new System.Windows.Media.SolidColorBrush(grayCircle);
            myBrushcarre = new System.Windows.Media.SolidColorBrush(grayCarre);
            myBrushlosange = new System.Windows.Media.SolidColorBrush(graylosange);
            isConfigAllModules = false;
            logStartTime1 = new DateTime();
            logStartTime2 = new DateTime();
            logStartTime3 = new DateTime();
            logStartTime4 = new DateTime();
            logStartTime5 = new DateTime();
            logStartTime6 = new DateTime();
            logStartTime7 = new DateTime();
            logStartTime8 = new DateTime();
            dtALL = new DateTime();

            connection = new ConnectionManager();
            deviceCount = 0;
            isDetectHWdone = false;

            // UpdateLabel wraps the object[] overload of SetLabel, which is the form that
            // Dispatcher.Invoke receives from the string overload.
            UpdateLabel = new SetLabelDelegate(SetLabel);

            // All three configuration controls get the same connection object and route their
            // monitorControl event to one handler, Cntrls_monitorControl.
            UC_4062TL2aConfig cntrls = new UC_4062TL2aConfig(connection);
            cntrls.monitorControl += Cntrls_monitorControl;
            g_configML4062TL2a.Children.Add(cntrls);

            UC_4062LB2a_112 Checker2 = new UC_4062LB2a_112(connection);
            Checker2.monitorControl += Cntrls_monitorControl;
            g_configML4062LB2a.Children.Add(Checker2);

            UC_4062LB2a_112_40w Checker4 = new UC_4062LB2a_112_40w(connection);
            Checker4.monitorControl += Cntrls_monitorControl;
            g_configML4062LB2a_40.Children.Add(Checker4);

            // The argument is only an initial capacity; eight queues are added below, one per loop
            // pass.
            pulseQueues = new List<Queue<double>>(period);

            pwrAverage = new List<List<double>>(); tempValuesLog1 = new List<List<float>>(); tempValuesLog2 = new List<List<float>>(); tempValuesLog3 = new List<List<float>>();
            tempValuesLog4 = new List<List<float>>(); modVoltSens = new List<List<double>>(); contCurrSens = new List<List<double>>(); timeValues = new List<List<double>>();
            for (int i = 0; i < 8; i++)
            {
                tempValuesLog1.Add(new List<float>()); tempValuesLog2.Add(new List<float>()); tempValuesLog3.Add(new List<float>()); tempValuesLog4.Add(new List<float>());
                modVoltSens.Add(new List<double>()); contCurrSens.Add(new List<double>()); pwrAverage.Add(new List<double>());

                Queue<Double> queue = new Queue<double>();
                // Each queue starts with five zeros, the same count as period.
                queue.Enqueue(0);
                queue.Enqueue(0);
                queue.Enqueue(0);
                queue.Enqueue(0);
                queue.Enqueue(0);
                pulseQueues.Add(queue);

            }
            for (int i = 0; i < 9; i++)
            {
                timeValues.Add(new List<double>());
            }

            msaGrid.CellValueChanged += msaGrid_CellValueChanged;


            wfh_AsciiSingleByte.Child = tb_SingleByteASCII;
            wfh_DataGridView.Child = dgv_MemoryContent;


            // 640 rows cover the lower 128 bytes plus four pages of 128 bytes each, pages 00 to
            // 03.
            msaGrid.RowCount = 640;
            msaGrid.ColumnCount = 5;
            msaTable.Columns.Clear();
            msaTable.Columns.Add("Address");
            msaTable.Columns.Add("Data(Hex)");
            msaTable.Columns.Add("Data(Dec.)");
            msaTable.Columns.Add("Data(Ascii)");
            msaTable.Columns.Add("MSA Description");
            for (int i = 0; i < msaGrid.RowCount; i++)
            {
                msaTable.Rows.Add(0, 0, 0, 0, "");
            }
            // Descriptions are filled after the 640 empty rows exist and before the Address column
            // is labelled.
            FillMSADescription();

            for (int i = 0; i < 128; i++)
            {
                // For example, row 5 reads "LowMem  5(05h)".
                msaTable.Rows[i][0] = "LowMem  " + i.ToString() + "(" + i.ToString("X2") + "h)";
            }
            for (int i = 128; i < 256; i++)
            {
                // Page 00 rows keep their own index as the address, so row 130 reads "Page00
                // 130(82h)".
                msaTable.Rows[i][0] = "Page00  " + i.ToString() + "(" + i.ToString("X2") + "h)";
            }
            for (int i = 256; i < 384; i++)
            {
                // Subtracting 128 maps each page back onto addresses 128..255, so row 256 reads
                // "Page01 128(80h)" and row 383 reads "Page01 255(FFh)".
                msaTable.Rows[i][0] = "Page01 " + (i - 128).ToString() + "(" + (i - 128).ToString("X2") + "h)";
            }
            for (int i = 384; i < 512; i++)
            {
                msaTable.Rows[i][0] = "Page02 " + (i - 256).ToString() + "(" + (i - 256).ToString("X2") + "h)";
            }
            for (int i = 512; i < 640; i++)
            {
                msaTable.Rows[i][0] = "Page03 " + (i - 384).ToString() + "(" + (i - 384).ToString("X2") + "h)";
            }

            msaGrid.Columns.Clear();
            // Copy gives the grid its own table, so later writes into msaTable do not show up in
            // the grid by themselves.
            msaGrid.DataSource = msaTable.Copy();
            // This replaces the child set earlier, so the host ends up showing msaGrid.
            wfh_DataGridView.Child =msaGrid;
            
            wfh_MultiByteDisplay.Child = lb_MultiByteDisplay;

            initialized = true;
        }



        /// <summary>
        /// objects[0] must be a Label and objects[1] a string; the casts throw otherwise.
        /// </summary>
        private void SetLabel(object[] objects)
        {
            ((System.Windows.Controls.Label)objects[0]).Content = (String)objects[1];
        }

        /// <summary>
        /// Called from the monitor thread and the logging timers; the label is set on the window's
        /// dispatcher through UpdateLabel.
        /// </summary>
        private void SetLabel(System.Windows.Controls.Label label, string text)
        {
            // Invoke is synchronous, so the calling thread waits until the label has been updated
            // on the UI thread.
            Dispatcher.Invoke(UpdateLabel, (object)new object[] { label, text });
        }
        private void image3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        public void msaGrid_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // The edited cell is first copied into msaTable, because the grid shows a separate
            // copy of that table.
            msaTable.Rows[e.RowIndex][e.ColumnIndex] = msaGrid[e.ColumnIndex, e.RowIndex].Value.ToString();
            if (e.ColumnIndex == 1)
            {
                try
                {
                    // Column 1 holds hex text. Int32.Parse with HexNumber throws on non-hex input,
                    // and the catch below reports it. Convert.ToChar then gives the ASCII column
                    // from the same value.
                    msaGrid[2, e.RowIndex].Value = Int32.Parse(msaTable.Rows[e.RowIndex][e.ColumnIndex].ToString(), NumberStyles.HexNumber);
                    // Setting columns 2 and 3 here raises this handler again for those columns,
                    // but only column 1 leads to a write.
                    msaGrid[3, e.RowIndex].Value = Convert.ToChar(Int32.Parse(msaTable.Rows[e.RowIndex][e.ColumnIndex].ToString(), NumberStyles.HexNumber));
                    // The monitor is paused so that its traffic does not interleave with the page
                    // select and the data write.
                    PauseMonitor();
                    int addressToBeChanged = 0;
                    addressToBeChanged = e.RowIndex;
                    // Every row after the lower page selects its page first, by writing to byte 127.
                    // Rows 256..383 write page 256 / 128 - 1 = 1 before their own byte.
                    if (addressToBeChanged >= 128)
                    {
                        I2CWrite(127, addressToBeChanged / 128 - 1);
                    }
                    // Worked example: row 300 selects page 300 / 128 - 1 = 1, then writes address
                    // 300 % 128 + 128 = 172, which matches the "Page01 172" label.
                    I2CWrite(addressToBeChanged < 128 ? addressToBeChanged : addressToBeChanged % 128 + 128, StringIntoValue(msaGrid[1, addressToBeChanged].Value.ToString()));
                    ResumeMonitor();
                }
                catch (Exception ex)
                {
                    // ResumeMonitor runs here even when the parse failed before PauseMonitor was
                    // reached.
                    ResumeMonitor();
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// Works on msaTable's column 1 text, trims it to at most two hex digits, updates the
        /// grid's decimal and ASCII columns, and writes the byte to the device.
        /// </summary>
        public void DataGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 1)
                {
                    // The text is read from msaTable, not from the grid cell.
                    string s = msaTable.Rows[e.RowIndex][1].ToString();
                    // Only the first two characters are kept; a shorter entry stays as it is.
                    if (s.Length > 2)
                        s = s.Remove(2, s.Length - 2);
                    // Worked example: "1A7" becomes "1A", which parses to 26.
                    msaTable.Rows[e.RowIndex][1] = s;
                    byte value = 0;
                    // On a failed parse, TryParse leaves value at 0, so "ZZ" is shown as "00" and
                    // 0 is the byte written.
                    if (!byte.TryParse(s, NumberStyles.HexNumber, null, out value))
                    {
                        MessageBox.Show("Please Enter the Memory Content in the Correct Format");
                        s = "00";
                    }
                    msaTable.Rows[e.RowIndex][1] = s;
                    msaGrid[2, e.RowIndex].Value = Int32.Parse(msaTable.Rows[e.RowIndex][1].ToString(), NumberStyles.HexNumber);
                    // The ASCII column is built from the parsed byte, so it stays consistent with
                    // what gets written.
                    msaGrid[3, e.RowIndex].Value = Convert.ToChar(value).ToString();

                    // Nothing is written when no device is connected.
                    if (!connection.IsConnected())
                    {
                        MessageBox.Show("Please connect to the device.", "Error connecting", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    PauseMonitor();

                    int addressToBeChanged = 0;
                    addressToBeChanged = e.RowIndex;
                    if (addressToBeChanged >= 128)
                    {
                        // Same page arithmetic as msaGrid_CellValueChanged: rows 512..639 select
                        // page 3.
                        I2CWrite(127, addressToBeChanged / 128 - 1);
                    }

                    // The checked value is written, with the same page select and row-to-address
                    // mapping as msaGrid_CellValueChanged.
                    I2CWrite(addressToBeChanged < 128 ? addressToBeChanged : addressToBeChanged % 128 + 128, value);
                   
                    ResumeMonitor();
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, the grid or the writes ends up here; the monitor is
                // resumed before the message box appears.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

    }//main class
}//namespace
