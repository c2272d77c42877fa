/*
 * Code-behind for the main window. It connects every named control to a handler and turns pad
 * hovers and clicks, key presses, check boxes and combo selections into reads and writes through
 * the static System2USB3 class, keeping shared state in the AppGV fields. Resting the pointer on a
 * light-path pad raises AppGV.isMouseDown. Two seconds later, if the left button is held,
 * r_auto_repeator schedules r_repeater steps that move a DAC or byte offset one step in
 * AppGV.BitShiftDirection; MouseLeave or the button release clears the flag and ends them. Logging
 * handlers store intervals, counters and readings in the nested AppGV.logFiles tables, advance
 * counters in logMath and save a row once its counter reaches its limit. A one-second
 * DispatcherTimer started on load calls UpdateApp, and closing the window saves the configuration
 * and resets the USB device.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using QSFP_DD_USB;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Reflection;
using System.Runtime.InteropServices;

namespace QSFP_DD
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region class variables

        /// <summary>
        /// Static handle to the window, set in the constructor, so other code can reach its
        /// controls. It stays null until a MainWindow has been constructed, and a later instance
        /// would replace it.
        /// </summary>
        static public MainWindow m_MainWindow;  ///< Referece to main window.
        /// <summary>
        /// Fixed en-US culture, so numbers formatted with it use the same separators whatever the
        /// machine's regional settings are.
        /// </summary>
        CultureInfo cInfo = CultureInfo.GetCultureInfo("en-US");

        // Private variables.
        private long m_prevRxErrors;          ///< Previous value of Rx errors.
        private long m_prevRxBytes;           ///< Previous value of Rx bytes.
        private long m_MaxEstimatedBandwidth; ///< Maximum estimated bandwidth.


        /// ////////////////////////////////////////////
        ///  THIS IS FOR MEMORY MAP 
        /// ////////////////////////////////////////////
        // loaded MSA files
        string[] loadFiles;  ///< Array of MSA file names.
        bool BootModeMemMap = false;  ///< live mode is default
        // Loading MSA files 
        // both files MUST be loaded to perform the MSA file correctly
        byte[] data_PageFileName_1 = new byte[640] ;  ///< MSA File name.
        byte[] data_MSA_1 = new byte[640] ;   ///< MSA File byte array.
        byte[] data_PageFileName_2 = new byte[640] ; ///< MSA File name.
        /// <summary>
        /// Filled by b_SaveMSA_Click with the first 640 bytes of System2USB3.pageBufferReturn,
        /// after the selected module's page has been read back.
        /// </summary>
        byte[] data_MSA_2 = new byte[640] ;  ///< MSA File byte array.

        // Data Grid Memory map storage variables 
        byte[] MMbytesBlue = new byte[16];  ///< Byte array for blue values in the memory map data grid.
        byte[] MMbytesBlack = new byte[16]; ///< Byte array for black values in the memory map data grid.

                                            /// ////////////////////////////////////////////
                                            ///  END OF MEMORY MAP 
                                            /// ////////////////////////////////////////////

        #endregion
    
        #region class init and cleanup  
        /// <summary>
        /// Constructor for the GuiWIndow.
        /// Sets up the window and hooks up the control events.
        /// </summary>
        public MainWindow()
        {
            // Set up window and initialize subcomponents.
            m_MainWindow = this;
            // Overrides the tooltip metadata for the Control type as a whole, so tooltips also
            // appear on disabled controls. WPF accepts a metadata override only once per type, so
            // constructing a second MainWindow would throw here.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(true));
            InitializeComponent();
            // Must come after InitializeComponent, because the named control fields stay null
            // until it has run, and subscribing to them earlier would throw a
            // NullReferenceException.
            HookUpControlEvents();
        }

        /// <summary>
        /// Hooks the window and the named controls up to their event handlers.
        /// </summary>
        private void HookUpControlEvents()
        {
            // Called once, from the constructor. Calling it again would add every handler a second
            // time, and each event below would then run its handler twice.
            Closed += Window_Closed;
            Loaded += Window_Loaded;

            // Dongle selection
            ModuleRadio1.Click += rb_Click;
            rb2.Click += rb_Click;

            // Light path pads
            System.Windows.Shapes.Rectangle[] pads =
            {
                Pad6Shape, Pad7Shape, Pad8Shape, Pad9Shape, Pad10Shape, Pad11Shape, Pad12Shape, Pad13Shape,
                Pad14Shape, Pad15Shape, Pad16Shape, Pad17Shape, Pad18Shape, Pad19Shape, topGroup3CellBRect,
                Pad21Shape, Pad22Shape, Pad23Shape, Pad24Shape, Pad25Shape, Pad26Shape, Pad27Shape, Pad28Shape
            };
            // All 23 pad rectangles share the same three handlers, which tell the pads apart only
            // by their Name. A pad without a matching case in R_MouseEnter and
            // R_PreviewMouseLeftButtonUp still raises and clears the hold flag, but it flashes no
            // arrow and sets no DAC value on release.
            foreach (System.Windows.Shapes.Rectangle pad in pads)
            {
                pad.MouseEnter += R_MouseEnter;
                pad.MouseLeave += R_MouseLeave;
                pad.PreviewMouseLeftButtonUp += R_PreviewMouseLeftButtonUp;
            }

            // Byte control text boxes
            txt_t1.KeyDown += txt_t1_KeyDown;
            // Each byte box has its own KeyDown handler because each one writes a different byte
            // and page. The TextChanged handlers below are shared, one for the top row and one for
            // the bottom row.
            txt_t2.KeyDown += txt_t2_KeyDown;
            txt_t3.KeyDown += txt_t3_KeyDown;
            txt_t4.KeyDown += txt_t4_KeyDown;
            txt_b1.KeyDown += txt_b1_KeyDown;
            txt_b2.KeyDown += txt_b2_KeyDown;
            txt_b3.KeyDown += txt_b3_KeyDown;
            txt_b4.KeyDown += txt_b4_KeyDown;

            TextBox[] topBoxes = { txt_t1, txt_t2, txt_t3, txt_t4 };
            foreach (TextBox tb in topBoxes)
                tb.TextChanged += txt_top_TextChanged;

            TextBox[] bottomBoxes = { txt_b1, txt_b2, txt_b3, txt_b4 };
            foreach (TextBox tb in bottomBoxes)
                tb.TextChanged += txt_botttom_TextChanged;

            // Trust level II controls
            btn_refresh.Click += btn_refresh_Click;
            chk_powerOverride.Click += chk_powerOverride_Click;
            // Both supply radio buttons share one handler. It reads rb_3_3.IsChecked to choose the
            // value, so it does not matter which button raised Checked.
            rb_3_3.Checked += rb_modVCC_Checked;
            rb_3_5.Checked += rb_modVCC_Checked;
            chk_autoVCC.Click += chk_autoVCC_Click;
            cb_modSel_ref.SelectionChanged += cb_modSel_ref_SelectionChanged;

            // Thermal control and logging
            ComboBox[] tempCombos = { cb_temp_mod1, cb_temp_mod2, cb_temp_mod3, cb_temp_mod4, cb_temp_mod5, cb_temp_mod6, cb_temp_mod7, cb_temp_mod8 };
            // The eight temperature combos share one handler, and that handler acts only while tab
            // 4 is selected.
            foreach (ComboBox cb in tempCombos)
                cb.SelectionChanged += cb_temp_SelectionChanged;

            b_startLog1.Click += b_startLog1_Click;
            b_startLog2.Click += b_startLog2_Click;
            b_startLog3.Click += b_startLog3_Click;
            b_startLog4.Click += b_startLog4_Click;
            b_startLog5.Click += b_startLog5_Click;
            b_startLog6.Click += b_startLog6_Click;
            b_startLog7.Click += b_startLog7_Click;
            b_startLog8.Click += b_startLog8_Click;

            // The show buttons open rows 0 to 7 of logDataFile, one row per module. b_LogFile_all
            // opens row 8.
            b_showLog1.Click += b_showLog1_Click;
            b_showLog2.Click += b_showLog2_Click;
            b_showLog3.Click += b_showLog3_Click;
            b_showLog4.Click += b_showLog4_Click;
            b_showLog5.Click += b_showLog5_Click;
            b_showLog6.Click += b_showLog6_Click;
            b_showLog7.Click += b_showLog7_Click;
            b_showLog8.Click += b_showLog8_Click;

            b_startLog_all.Click += b_startLog_all_Click;
            b_LogFile_all.Click += b_LogFile_all_Click;
            txt_tempDiff.TextChanged += txt_tempDiff_TextChanged;

            // Memory map
            rb_UpperPage00.Checked += rb_UpperPage00_Checked;
            rb_UpperPage01.Checked += rb_UpperPage01_Checked;
            rb_UpperPage02.Checked += rb_UpperPage02_Checked;
            rb_UpperPage03.Checked += rb_UpperPage03_Checked;
            rb_none.Checked += rb_none_Checked;
            btn_setPageNum.Click += btn_setPageNum_Click;
            b_ReadSingleByte.Click += b_ReadSingleByte_Click;
            b_WriteSingleByte.Click += b_WriteSingleByte_Click;
            b_ReadMultiByte.Click += b_ReadMultiByte_Click;
            b_SaveMultiByte.Click += b_SaveMultiByte_Click;
            b_RefreshLoadSave.Click += b_RefreshLoadSave_Click;
            b_LoadMSA.Click += b_LoadMSA_Click;
            b_SaveMSA.Click += b_SaveMSA_Click;
            b_WriteMSAtoHW.Click += b_WriteMSAtoHW_Click;

            // Menu and connection
            manual.Click += manual_Click;
            cb_modSel.SelectionChanged += cb_modSel_SelectionChanged;
            b_connect.Click += b_connect_Click;
            cb_usb.SelectionChanged += cb_usb_SelectionChanged;
            cb_usb.DropDownOpened += cb_usb_DropDownOpened;
            cb_moduleType.SelectionChanged += cb_moduleType_SelectionChanged;
            // Clicking image3 turns the connection controls back on; see
            // image3_MouseLeftButtonDown.
            image3.MouseLeftButtonDown += image3_MouseLeftButtonDown;
        }

        /// <summary>
        /// Invoked by .net when the window has finished loading (and should be displayed).
        /// Sets the various controls to the current STP settings.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Update the GUI.
            UpdateGuiFromOpticConfiguration();

            // Start a timer to update the GUI once per second.
            DispatcherTimer timer = new DispatcherTimer();
            // The timer is a local variable and no field keeps it. While it runs, the dispatcher
            // holds it, so it keeps ticking, and nothing in this class can stop it.
            timer.Interval = TimeSpan.FromSeconds(1);
            // DispatcherTimer raises Tick on the UI thread, so UpdateApp can touch controls
            // directly, but a slow UpdateApp also delays input handling.
            timer.Tick += new EventHandler(UpdateApp);
            timer.Start();
        }

        /// <summary>
        /// Invoked by .net when tye window has cleared down.
        /// Saves the configuration parameters.
        /// Restores the radio button configuration.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The configuration is written before rb_config is restored, so
            // WriteConfigurationParameters runs with the value rb_config held during the session.
            WriteConfigurationParameters();
            // This restore comes after the write, so it changes only the in-memory value for
            // anything that runs before the process ends.
            AppGV.rb_config = AppGV.rb_config_internal;
            // Cleanup and serial ports on app closing.
            System2USB3.ResetUSBDevice();
        }

        #endregion

        #region control events
        /// <summary>
        /// Invoked by .net when the user has clicked the refresh button.
        /// Updates the GUI.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            // Update the GUI.
            UpdateGuiFromOpticConfiguration();
        }
        #endregion

        #region Trust Level 1 TL2 Control Events 

        /// <summary>
        /// Event function for byte adjust buttons that are kept clicked (mouse button being held down).
        /// Single click doesn't kick off the repeater.  User has to hold down for 2 seconds.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void R_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The flag is raised on mouse enter; the repeater starts only if the left button is
            // also held two seconds later. MouseLeave and the button release clear it.
            AppGV.isMouseDown = true;
            // Only the pad rectangles subscribe to this handler, so the cast holds. The pad's Name
            // then chooses which arrow flashes.
            System.Windows.Shapes.Rectangle r = (System.Windows.Shapes.Rectangle)sender;

            // For Pad6 to Pad13 the arrow index is the position that Array.IndexOf finds for a
            // fixed code in the top light-path array. For Pad14 to Pad19 and topGroup3CellBRect it
            // is the position in the bottom array; for example, Pad8Shape searches the top array
            // for 0. If the code is missing, IndexOf returns -1 and FlashArrowAsync receives -1.
            // The returned task is discarded, so the handler does not wait for the flash.
            switch (r.Name)
            {
                case "Pad6Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 2));
                    break;
                case "Pad7Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 3));
                    break;
                case "Pad8Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 0));
                    break;
                case "Pad9Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 1));
                    break;
                case "Pad10Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 7));
                    break;
                case "Pad12Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 6));
                    break;
                case "Pad13Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 4));
                    break;
                case "Pad11Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 5));
                    break;
                case "Pad15Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 2));
                    break;
                case "Pad17Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 3));
                    break;
                case "Pad14Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 0));
                    break;
                case "Pad16Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 1));
                    break;
                case "Pad18Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 7));
                    break;
                case "topGroup3CellBRect":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 6));
                    break;
                case "Pad21Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 4));
                    break;
                case "Pad19Shape":
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 5));
                    break;
                case "Pad22Shape":
                    // Pads 22 to 28 pass fixed arrow indices 8 to 14, as the button-up handler
                    // does for the same pads.
                    _ = FlashArrowAsync(true, false, 8);
                    break;
                case "Pad23Shape":
                    _ = FlashArrowAsync(true, false, 9);
                    break;
                case "Pad24Shape":
                    _ = FlashArrowAsync(true, false, 10);
                    break;
                case "Pad25Shape":
                    _ = FlashArrowAsync(true, false, 11);
                    break;
                case "Pad26Shape":
                    _ = FlashArrowAsync(true, false, 12);
                    break;
                case "Pad27Shape":
                    _ = FlashArrowAsync(true, false, 13);
                    break;
                case "Pad28Shape":
                    _ = FlashArrowAsync(true, false, 14);
                    break;
                default:
                    break;
            }

            // One Delay is created on every mouse enter. If, after 2000 ms, the flag is still set
            // (no MouseLeave in between) and the left button is held, the auto repeater starts.
            Delay d = new Delay();
            d._delay = 2000; // wait 2 seconds and then repeat button click
            // The closure captures e, so e.LeftButton is read inside the trigger, after the two
            // seconds have passed, and not when the pointer entered the pad.
            d.Trigger += delegate
            {
                if (AppGV.isMouseDown && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                    r_auto_repeator();
            };
            d.Start();
        }

        /// <summary>
        /// Event function for byte adjust buttons that are kept clicked (mouse button being held down).
        /// This funcction sends the number of bytes to the repeater function which is generic.
        /// </summary>
        private void r_auto_repeator()
        {
            // Only tabs 0, 1, 2 and 4 repeat; on any other tab a held pad does nothing more. On
            // tabs 0 and 1 each trigger makes one step and then calls this method again, which
            // checks the flag before scheduling the next step.
            switch (tc_mainControl.SelectedIndex)
            {
                case 0:
                case 1:
                    if (!AppGV.isMouseDown) // exit 
                        return;
                    Delay d = new Delay();
                    // Spreads one second over the values list. With 10 values each step waits 100
                    // ms. With more than 1000 values the integer division gives 0. An empty list
                    // makes the division throw DivideByZeroException.
                    d._delay = 1000 / AppGV.values.Count; // wait 1000 mSeconds / number of points and then repeat button click
                    d.Trigger += delegate {
                        // This is the DAC range: each step starts from the current DAC offset, the
                        // end of the buffer is 2044 and the step is 1. The next step is scheduled
                        // while the pad is held.
                        r_repeater(100,1, AppGV.DACoffset, 2044, 1);
                        r_auto_repeator();
                    };
                    d.Start();
                    break;
                case 2:
                    if (!AppGV.isMouseDown) // exit 
                        return;
                    Delay d2 = new Delay();
                    // On the config tab one step is made 33 ms after the repeater starts, and no
                    // further step is scheduled, so holding a pad here moves the offset by a
                    // single step.
                    d2._delay = 33; 
                    d2.Trigger += delegate {
                        // With offset and end both 2048 and a step of 1, going up gives 2049,
                        // which equals end plus step and so wraps to 0. Going down gives 2047.
                        r_repeater(1, 1, 2048, 2048, 0);
                    };
                    d2.Start();
                    break;
                case 4:
                    if (!AppGV.isMouseDown) // exit 
                        return;
                    Delay d3 = new Delay();
                    // The interval comes from txt_interval_all. Text that is not an integer makes
                    // Convert.ToInt32 throw before any step is scheduled. As on tab 2, only one
                    // step is made.
                    d3._delay = Convert.ToInt32(txt_interval_all.Text);
                    d3.Trigger += delegate {
                        // Duration index 0 makes the step with no pause. Any other index passes
                        // the same interval again as the pause for LoadBank.
                        switch (cb_duration_all.SelectedIndex)
                        {
                            case 0:
                                r_repeater(1, 1, 2048, 2048, 0);
                                break;
                            default:
                                r_repeater(1, 1, 2048, 2048, (int)Convert.ToInt32(txt_interval_all.Text));
                                break;
                        }

                    };
                    d3.Start();
                    break;
                default:
                    break;                                
            }
        }

        /// <summary>
        /// Event function for byte adjust buttons that are kept clicked (mouse button being held down).
        /// This funcction moves in either direction and increments depending on the tc_mainControl.SelectedIndex.
        /// </summary>
        /// <param name="_tlType">global type application level specifier to determine DAC or other increments.</param>
        /// <param name="_tlLevel">rev level - different revs have different byte incrememts.</param>
        /// <param name="_adcOffset">starting point for the adc reading.  Ex 1024 for DAC or 2048 for MM / CM.</param>
        /// <param name="_endofBuffer">starting point for the adc reading.  Ex 2044 for DAC or 2048 for MM / CM</param>
        /// <param name="_pause">pause - time in mS between accesses.  Can be set higher for eactual read rather than animated read. </param>
        private void r_repeater(int _tlType, int _tlLevel, int _adcOffset, int _endofBuffer, int _pause)
        {
            // A step that was scheduled before the pad was released still fires, but this check
            // stops it from touching the offset or the hardware.
            if (!AppGV.isMouseDown) // exit 
                return;

            // Direction 0 steps up and 1 steps down. Any other value leaves both the local offset
            // and AppGV.byteOffset unchanged, and the tab switch below then uses the unchanged
            // start value.
            switch (AppGV.BitShiftDirection)
            {
                case 0:
                    // Going up, the offset grows by one step and wraps to 0 once it reaches end
                    // plus step. With the DAC arguments, 1024 gives 1025 and 2044 gives 0.
                    _adcOffset += _tlLevel;
                    if (_adcOffset == (_endofBuffer + _tlLevel))
                        _adcOffset = 0;

                    AppGV.byteOffset = _adcOffset;
                    break;
                case 1:
                    // Going down, 0 is first raised to end plus step and then reduced, so with the
                    // DAC arguments 0 becomes 2044 and 1025 becomes 1024. The range therefore runs
                    // 0 to the end value in both directions.
                    if (_adcOffset == 0)
                        _adcOffset = (_endofBuffer + _tlLevel);

                    _adcOffset -= _tlLevel;

                    AppGV.byteOffset = _adcOffset;
                    break;
            }

            // The tab decides where the new offset goes. Tabs 0 and 1 store it as the DAC offset,
            // redraw the arrows and set the current. Tabs 2 and 4 pass it to LoadBank as both
            // offset arguments, together with _tlType, _tlLevel and _pause, which are used only
            // there.
            switch (tc_mainControl.SelectedIndex)
            {
                case 0:
                    // DACoffset is assigned before ProcessArrows_Top and DacSetCurrent run.
                    // DacSetCurrent's return value becomes the new prevPressed, which the next
                    // call then receives, so these calls must stay in this order.
                    AppGV.DACoffset = _adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case 1:
                    AppGV.DACoffset = _adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case 2:     // CONFIG
                    // On the config tab, the byteOffset computed above replaces the offset.
                    _adcOffset = AppGV.byteOffset;
                    LoadBank("BankSelect", 1, 0, 1, _tlType, _tlLevel, _adcOffset, _adcOffset, _pause);
                    break;
                case 4:  // ALL
                    AppGV.byteOffset = _adcOffset;
                    LoadBank("BankSelect", 1, 0, 1, _tlType, _tlLevel, _adcOffset, _adcOffset, _pause);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mouse move off function for button controls.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void R_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Clearing this flag (here or on the button release) is what stops both the two-second
            // start and every pending repeater step.
            AppGV.isMouseDown = false;            
        }

        /// <summary>
        /// Mouse button release function for button controls
        /// This function is called when the mouse button is released (after the radio button has been selected)
        /// for the target button.
        /// Increses/ or decreases the DAC output as required by the user.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void R_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each case looks up the pad's DAC value in AppGV.values at the arrow index, stores it
            // in both byteOffset and DACoffset, flashes the arrow, redraws the top or bottom
            // arrows and sets the current. If an arrow code is not in its array, IndexOf gives -1
            // and the values lookup throws.
            int adcOffset;
            System.Windows.Shapes.Rectangle r = (System.Windows.Shapes.Rectangle)sender;
            // The button is no longer held, so a running repeater stops.
            AppGV.isMouseDown = false;

            switch (r.Name)
            {
                case "Pad6Shape":
                    // Example: Pad6Shape reads the values entry at the position where the top
                    // array holds 2. If that entry is 1500, byteOffset and DACoffset both become
                    // 1500 before the current is set.
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 2)];
                    AppGV.byteOffset = adcOffset;

                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 2));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();

                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad7Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 3)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 3));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad8Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 0)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 0));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad9Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 1)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 1));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad10Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 7)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 7));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad12Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 6)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 6));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad13Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 4)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 4));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad11Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Top, 5)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Top, 5));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                // Pad14 to Pad19 and topGroup3CellBRect search the bottom array instead and redraw
                // the bottom arrows with ProcessArrows_Bottom.
                case "Pad15Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 2)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 2));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad17Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 3)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 3));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad14Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 0)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 0));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad16Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 1)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 1));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad18Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 7)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 7));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "topGroup3CellBRect":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 6)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 6));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad21Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 4)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 4));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad19Shape":
                    adcOffset = AppGV.values[Array.IndexOf(AppGV.lightPathPDCords_Bottom, 5)];
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, Array.IndexOf(AppGV.lightPathPDCords_Bottom, 5));
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad22Shape":
                    // Pads 22 to 28 do not read AppGV.values. Each one sets the fixed value 3072
                    // and flashes arrows 8 to 14 in order. Pads 22, 24 and 26 redraw the top
                    // arrows; pads 23, 25, 27 and 28 redraw the bottom arrows.
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 8);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad23Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 9);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad24Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 10);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad25Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 11);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad26Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 12);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Top();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad27Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 13);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                case "Pad28Shape":
                    adcOffset = 3072;
                    AppGV.byteOffset = adcOffset;
                    _ = FlashArrowAsync(true, false, 14);
                    AppGV.DACoffset = adcOffset;
                    ProcessArrows_Bottom();
                    AppGV.prevPressed = System2USB3.DacSetCurrent(AppGV.prevPressed, 100);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region misc functions

        /// <summary>
        /// Resets the top arrows and refreshes the top intensity display.
        /// </summary>
        public async void ResetArrows_Top()
        {
            // Declared async void but contains no await. Everything up to T1Display.Start runs on
            // the caller's thread, and the caller does not wait for the blinking that follows.
            const int maxIntensity = 4096;

            // arrows_Top is indexed up to the length of lightPathPDCords_Top, so it needs at least
            // as many entries or the loop throws.
            for (int j = 0; j < AppGV.lightPathPDCords_Top.Length; j++)
            {
                AppGV.arrows_Top[j].Fill = new SolidColorBrush(Color.FromArgb(255, 78, 78, 78));                
            }

            int intensity = (int)(AppGV.values[11]);
            // The green channel falls as values[11] rises: 0 gives 255, 2048 gives 127 (127.5
            // truncated) and 4096 gives 0. The formula assumes values between 0 and 4096.
            AppGV.ovalReference_Top.Fill = new SolidColorBrush(Color.FromArgb(255, 38, (byte)((1 - (Convert.ToDouble(intensity) / maxIntensity)) * 255), 38));

            AppGV.lbl_intensity_main_controlTop.Content = AppGV.values[9].ToString();
            AppGV.lbl_intensity_main_controlTop2.Content = AppGV.values[0].ToString();

            // Built with new Task and started with Start, so it runs on the current task
            // scheduler, not inline. It blinks every top coordinate except the last four, then
            // three consecutive LBLYRA_Indx_Top entries starting at LBLYRA_Index_N_Top, so that
            // index plus 2 must stay inside the array.
            System.Threading.Tasks.Task T1Display = new System.Threading.Tasks.Task(() =>
            {
                for (int k = 0; k < AppGV.lightPathPDCords_Top.Length - 4; k++)
                {
                    JustBlink(AppGV.lightPathPDCords_Top[k]);
                }

                JustBlink(AppGV.LBLYRA_Indx_Top[AppGV.LBLYRA_Index_N_Top]);
                JustBlink(AppGV.LBLYRA_Indx_Top[AppGV.LBLYRA_Index_N_Top + 1]);
                JustBlink(AppGV.LBLYRA_Indx_Top[AppGV.LBLYRA_Index_N_Top + 2]);
                  
            });
            
            T1Display.Start();
        }
        /// <summary>
        /// Same steps as ResetArrows_Top, but the oval and the labels read AppGV.trx instead of
        /// AppGV.values, and every code passed to JustBlink is raised by 15.
        /// </summary>
        public async void ResetArrows_Bottom()
        {
            const int maxIntensity = 4096;

            for (int j = 0; j < AppGV.lightPathPDCords_Bottom.Length; j++)
            {
                AppGV.arrows_Bottom[j].Fill = new SolidColorBrush(Color.FromArgb(255, 78, 78, 78));
            }

            int intensity = (int)(AppGV.trx[11]);
            AppGV.ovalReference_Bottom.Fill = new SolidColorBrush(Color.FromArgb(255, 38, (byte)((1 - (Convert.ToDouble(intensity) / maxIntensity)) * 255), 38));

            AppGV.lbl_intensity_main_controlBottom.Content = AppGV.trx[9].ToString();
            AppGV.lbl_intensity_main_controlBottom2.Content = AppGV.trx[0].ToString();

            System.Threading.Tasks.Task T1Display = new System.Threading.Tasks.Task(() =>
            {               
                for (int k = 0; k < AppGV.lightPathPDCords_Bottom.Length - 4; k++)
                {
                    JustBlink(AppGV.lightPathPDCords_Bottom[k] + 15);
                }
                JustBlink(AppGV.LBLYRA_Indx_Bottom[AppGV.LBLYRA_Index_N_Bottom] + 15);
                JustBlink(AppGV.LBLYRA_Indx_Bottom[AppGV.LBLYRA_Index_N_Bottom + 1] + 15);
                JustBlink(AppGV.LBLYRA_Indx_Bottom[AppGV.LBLYRA_Index_N_Bottom + 2] + 15);

            });

            T1Display.Start();
        }
        #endregion

        #region Events : TRUST LEVEL II CONTROL EVENTS

        private void chk_powerOverride_Click(object sender, RoutedEventArgs e)
        {
            // put number in for POR - TL2 sets this bit
            double[] EPRData = System2USB3.StartEPRRead();
            // One 2048-byte buffer is reused throughout. Each ReadDataFromEE fills it by ref, and
            // the SendDataToEE that follows passes it on with 1700.
            byte[] writeBuffer = new byte[2048];

            // An EPRData[0] of 0 makes the click do nothing, and Resume_Normal is not called. Any
            // other value runs the write sequence and then Resume_Normal.
            switch (EPRData[0])
            {
                case 0:
                    break;
                default:
            
            Thread.Sleep(1); // prevent lock up on GUI - USB OPI
                    if (chk_powerOverride.IsChecked == true)
                    {
                        // Each branch works in two blocks. The first sends a control write to
                        // 1048416 with bits 32 and 64 (96), reads 2048 bytes from 1048606 into
                        // writeBuffer and sends the buffer on. The second block does the same with
                        // 1048417 and bits 32, 64 and 128 (224).
                        System2USB3.SendDataToEE_NoDelay(2, 0, 0, 1, 1048416, 32 | 64, (int)MemoryMaps.EE, 3);
                        Thread.Sleep(1); // prevent lock up on GUI - USB OPI
                        System2USB3.ReadDataFromEE(0, 1, (int)MemoryMaps.EE, 0, 2048, 1048606, ref writeBuffer);
                        System2USB3.SendDataToEE(2, 0, 0, 1, writeBuffer, 1700, (int)MemoryMaps.EE, 1);

                        System2USB3.SendDataToEE_NoDelay(2, 0, 0, 1, 1048417, 32 | 64 | 128, (int)MemoryMaps.EE, 3);
                        System2USB3.SendDataToEE_NoDelay(2,0,0, 1,1048417, 32 | 64 | 128, (int)MemoryMaps.EE, 3);
                        Thread.Sleep(1); // prevent lock up on GUI - USB OPI
                        System2USB3.ReadDataFromEE(0, 1, (int)MemoryMaps.EE, 0, 2048, 1048606, ref writeBuffer);
                        System2USB3.SendDataToEE(2, 0, 0, 1, writeBuffer, 1700, (int)MemoryMaps.EE, 1);
                    }
                    else
                    { 

                        System2USB3.SendDataToEE_NoDelay(2, 0, 0, 1, 1048416, 32 | 64, (int)MemoryMaps.EE, 3);
                        System2USB3.ReadDataFromEE(0, 1, (int)MemoryMaps.EE, 0, 2048, 1048606, ref writeBuffer);
                        System2USB3.SendDataToEE(2, 0, 0, 1, writeBuffer, 1700, (int)MemoryMaps.EE, 1);

                        System2USB3.SendDataToEE_NoDelay(2, 0, 0, 1, 1048417, 32 | 64 | 128, (int)MemoryMaps.EE, 3);
                        System2USB3.SendDataToEE_NoDelay(2, 0, 0, 1, 1048417, 32 | 64 | 128, (int)MemoryMaps.EE, 3);
                        Thread.Sleep(1); // prevent lock up on GUI - USB OPI
                        System2USB3.ReadDataFromEE(0, 1, (int)MemoryMaps.EE, 0, 2048, 1048606, ref writeBuffer);
                        System2USB3.SendDataToEE(2, 0, 0, 1, writeBuffer, 1700, (int)MemoryMaps.EE, 1);
                    }
                    Resume_Normal();
                    break;
            }
        }

        private void rb_modVCC_Checked(object sender, RoutedEventArgs e)
        {
            const int MPD = 0xF;
            const int byteLocation = 123;
            byte val;

            // IsChecked is a nullable bool, so null takes the default branch. Example: with byte
            // 123 at 0xA0, the 3.3 branch writes 0xAF. With byte 123 at 0xAF, the other branch
            // writes 0xAC.
            switch (rb_3_3.IsChecked)
            {
                case true:
                    val = (byte)(AppGV.pageBuffer_EE[byteLocation] | MPD);  // just change the lower for bits
                    break;
                default:
                    val = (byte)((AppGV.pageBuffer_EE[byteLocation] & (0xF0)) | 0xC);  // just change the lower for bits
                    break;
            }
            // The new byte is built from the cached AppGV.pageBuffer_EE copy, not from a fresh
            // read, so that cache must already hold the module's current byte 123. SetVCC runs
            // after the write.
            System2USB3.SendDataToEE(2, AppGV.LPMode_1, 0, 1, val, byteLocation, 0, 1);
            SetVCC();  // only set VCC of rb_3_3 since we have 12 or 15
        }

        private void chk_autoVCC_Click(object sender, RoutedEventArgs e)
        {
            int val;

            // Checked writes 15, which sets the lower four bits and clears the upper four.
            // Unchecked or null reads the byte back and keeps only its upper four bits, so 0x5F
            // becomes 0x50.
            switch (chk_autoVCC.IsChecked)
            {
                case true:  // Auto mode ON - write ALL to 1
                    val = 15;
                    System2USB3.SendDataToEE(2, AppGV.LPMode_1, 0, 1, (byte)val, 1, 1, 14);                    
                    break;
                default:    // Auto mode OFF / restore settings as isn't check, read back value and set all back to 0
                    val = System2USB3.ReadDataFromEE(0, 1, (int)MemoryMaps.MM, 0, 2048, 254);
                    System2USB3.SendDataToEE(2, AppGV.LPMode_1, 0, 1, (byte)(val & 0xF0), 1, 1, 14);
                    break;
            }            
        }
        #endregion
                
        #region Events: TL2 A
        #region Events: IOPI SELECTION 
        private void cb_modSel_ref_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The module select - set 1 to the module of interest.
        /// </summary>
        private void cb_modSel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // mod select 0-7
            System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)sender;

            // ComboBox values are 1-8, modsel bit values are 0-7
            AppGV.selectedMod = cb.SelectedIndex;

            // When System2USB3.ID is 3, both stored values are rescaled from the gcfgMLX4062 base
            // to the gcfgMLX4081 base. With prevVal 10, a 4062 value of 2 and a 4081 value of 3,
            // the result is 15. This runs on every selection change, and a zero 4062 value gives
            // infinity or NaN rather than an exception.
            if (System2USB3.ID == 3)
            {
                //reassign COM Bias Scale when POR changed for 2A40
                double Iscale = AppGV.prevVal[0] / AppGV.gcfgMLX4062.values[0];
                AppGV.prevVal[0] = (double)Iscale * AppGV.gcfgMLX4081.values[0];

                Iscale = AppGV.prevVal[1] / AppGV.gcfgMLX4062.values[1];
                AppGV.prevVal[1] = (double)Iscale * AppGV.gcfgMLX4081.values[1];
            }
        }
        private void cb_temp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only tab 4 reacts. The log start is discarded, not awaited, so the handler returns
            // without waiting for it.
            switch (tc_mainControl.SelectedIndex)
            {
                case 4:
                    Thread.Sleep(1);
                    _ = StartLogAllAsync();
                    break;
            }
        }
        #endregion

        #region Events: DONGLE TAB COMBO BOXES
        private void rb_Click(object sender, RoutedEventArgs e)
        {
            // Only the two dongle radio buttons subscribe to this handler, so the cast holds, and
            // any other name keeps the current images.
            System.Windows.Controls.RadioButton rb = (System.Windows.Controls.RadioButton)sender;

            switch (rb.Name)
            {
                case "ModuleRadio1":
                    img_top.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle;
                    img_side.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle_2;
                    img_bottom.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle_3;
                    break;
                case "rb2":
                    img_top.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle_Alt;
                    img_side.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle_2_Alt;
                    img_bottom.Source = global::QSFP_DD.Properties.Resources.Optical_Dongle_3_Alt;
                    break;
            }

            // The name is stored first, so WriteConfigurationParameters runs with the new
            // selection at once instead of waiting for the window to close.
            AppGV.rb_config = rb.Name;
            WriteConfigurationParameters();
        }
        #endregion


        #region Events - IO - Combo Box Duration 
        void cb_selectionchanged(ComboBox cb, TextBox[] tb, Label lbl_vs, int index, int index_offset, int offset)
        {
            // Tab 2 writes table 0 at the caller's index and column. Tab 4 writes table 1 and
            // forces index and index_offset to 0, so every call from tab 4 lands in the same slot.
            // Other tabs keep table 0 and the caller's indexes.
            int tabOffset = 0;

            switch (tc_mainControl.SelectedIndex)
            {
                case 2:
                    tabOffset = 0;
                    break;
                case 4:
                    tabOffset = 1;
                    index = 0;
                    index_offset = 0;
                    break;
            }

            // One row i per text box. logData[0] and [1] are overwritten on each pass, so after
            // the loop they hold the last box's interval. Text that is not an integer makes
            // Convert.ToInt32 throw, and a negative number wraps when cast to uint, so -1 becomes
            // 4294967295.
            for (int i = 0; i < tb.Length; i++)
            {
                AppGV.logData[0] = (uint)Convert.ToInt32(tb[i].Text);  // interval
                AppGV.logData[1] = (uint)Convert.ToInt32(cb.SelectedIndex);  // value

                AppGV.logFiles[index, tabOffset][i, index_offset, 0] = (uint)Convert.ToInt32(tb[i].Text);  // interval
                AppGV.logFiles[index, tabOffset][i, index_offset, 1] = (uint)Convert.ToInt32(cb.SelectedIndex);  //intensity

                // Both module entries in column 3 get selectedMod first. Selection 1 then replaces
                // entry 0 with System2USB3.nModules.
                AppGV.logFiles[index, tabOffset][i, 3, 0] = (uint)AppGV.selectedMod;                            //module
                AppGV.logFiles[index, tabOffset][i, 3, 1] = (uint)AppGV.selectedMod;                            //module

                switch (cb.SelectedIndex)
                {
                    case 0:
                        AppGV.logFiles[index, tabOffset][i, 3, 0] = (uint)AppGV.selectedMod;                            //module

                        Thread.Sleep(1);

                        lbl_vs.Content = "";

                        break;
                    // Selection 1 resets the counter to 0 and advances it once through logMath. On
                    // tab 2, or tab 4 with its forced index 0, the counter shows 1 when the limit
                    // in entry 2 is above 0 and stays 0 when the limit is 0. On other tabs it
                    // stays 0.
                    case 1:
                        AppGV.logFiles[index, tabOffset][i, index_offset, 1] = 0;  // set to 0 to kick it off on first read

                        AppGV.logFiles[index, tabOffset][i, 3, 0] = (uint)QSFP_DD_USB.System2USB3.nModules;            //module
                        Thread.Sleep(1);

                        logMath(i, index, index_offset, tabOffset);

                        // Invoke waits for the label update to finish, so the delegate reads the
                        // current i. A counter of 1 with a limit of 60 shows "1 of 60 Sec".
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
                        {
                            lbl_vs.Content = Convert.ToString(AppGV.logFiles[index, tabOffset][i, index_offset, 1]) + " of " + Convert.ToString(AppGV.logFiles[index, tabOffset][i, index_offset, 2]) + " Sec";
                            return null;
                        }), null);
                        break;
                }
            }
        }

        void logMath(int i, int index, int index_offset, int tabOffset)
        {
            // Entry 1 counts from 0 up to the limit in entry 2 and then wraps, so a limit of 3
            // gives 0, 1, 2, 3, 0. On tab 2 only column index_offset of row i advances. On tab 4
            // with index 0, all eight columns 0 to 7 advance. Any other tab or index changes
            // nothing.
            switch (this.tc_mainControl.SelectedIndex)
            {
                case 2:
                    if (Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, index_offset, 1]) < 0)
                        AppGV.logFiles[index, tabOffset][i, index_offset, 1] = 0;

                    if (Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, index_offset, 1]) >= Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, index_offset, 2]))
                        AppGV.logFiles[index, tabOffset][i, index_offset, 1] = 0;
                    else
                        AppGV.logFiles[index, tabOffset][i, index_offset, 1] = Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, index_offset, 1]) + 1;
                    break;
                case 4:
                    if (index == 0)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            if (Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, j, 1]) < 0)
                                AppGV.logFiles[index, tabOffset][i, j, 1] = 0;

                            if (Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, j, 1]) >= Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, j, 2]))
                                AppGV.logFiles[index, tabOffset][i, j, 1] = 0;
                            else
                                AppGV.logFiles[index, tabOffset][i, j, 1] = Convert.ToUInt32(AppGV.logFiles[index, tabOffset][i, j, 1]) + 1;
                        }
                    }
                    break;
            }
        }


        private void cb_typeselection(ComboBox cb, TextBox[] tb, Label[] lbl_vs, int index)
        {
            // Fills table 2 of logFiles[index]. For each box row it stores the interval and the
            // selection. With selection 1 it also takes the readings, copies nine bytes from
            // pageBufferReturn and advances the counter. It then either updates the progress label
            // or, once the limit is reached, ends the log and saves the row.
            int module_or_module_counter = 0;
            int date_time_index_offset = 0;

            Thread.Sleep(1);
            for (int i = 0; i < tb.Length; i++)
            {
                AppGV.logFiles[index,2][i, 0, 0] = (uint)Convert.ToInt32(tb[i].Text);  // interval
                AppGV.logFiles[index,2][i, 0, 1] = (uint)Convert.ToInt32(cb.SelectedIndex);  //intensity

                AppGV.logFiles[index,2][i, 3, 0] = (uint)AppGV.selectedMod;                            //module
                AppGV.logFiles[index,2][i, 3, 1] = (uint)AppGV.selectedMod;                            //module

                switch (cb.SelectedIndex)
                {
                    case 0:
                        AppGV.logFiles[index,2][i, 3, 0] = (uint)AppGV.selectedMod;                            //module
                        Thread.Sleep(1);

                        lbl_vs[0].Content = "";
                        break;
                    case 1:
                        AppGV.logFiles[index,2][i, 0, 1] = 0;  // set to 0 to kick it off on first read

                        AppGV.logFiles[index,2][i, 3, 0] = (uint)QSFP_DD_USB.System2USB3.nModules;            //module
                        // Middle indexes 0, 1 and 2 receive the same three readings, TEMP, TXBIAS1
                        // and TXBIAS2, taken from their mapped byte pairs shifted by 0, 3 and 6.
                        // Each result lands by ref in columns 1 to 3, and LogData's return values
                        // are discarded. Column 1 of index 0 receives the TEMP reading, replacing
                        // the 0 stored just above.
                        Thread.Sleep(1);

                        // DATA
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 0, 1], Mod1Map.TEMP.page, Mod1Map.TEMP.page_num, Mod1Map.TEMP.byteH, Mod1Map.TEMP.byteL);
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 0, 2], Mod1Map.TXBIAS1.page, Mod1Map.TXBIAS1.page_num, Mod1Map.TXBIAS1.byteH, Mod1Map.TXBIAS1.byteL);
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 0, 3], Mod1Map.TXBIAS2.page, Mod1Map.TXBIAS2.page_num, Mod1Map.TXBIAS2.byteH, Mod1Map.TXBIAS2.byteL);

                        _ = LogData(ref AppGV.logFiles[index, 2][i, 1, 1], Mod1Map.TEMP.page, Mod1Map.TEMP.page_num, (byte)(Mod1Map.TEMP.byteH + 3), (byte)(Mod1Map.TEMP.byteL + 3));
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 1, 2], Mod1Map.TXBIAS1.page, Mod1Map.TXBIAS1.page_num, (byte)(Mod1Map.TXBIAS1.byteH + 3), (byte)(Mod1Map.TXBIAS1.byteL + 3));
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 1, 3], Mod1Map.TXBIAS2.page, Mod1Map.TXBIAS2.page_num, (byte)(Mod1Map.TXBIAS2.byteH + 3), (byte)(Mod1Map.TXBIAS2.byteL + 3));

                        _ = LogData(ref AppGV.logFiles[index, 2][i, 2, 1], Mod1Map.TEMP.page, Mod1Map.TEMP.page_num, (byte)(Mod1Map.TEMP.byteH + 6), (byte)(Mod1Map.TEMP.byteL + 6));
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 2, 2], Mod1Map.TXBIAS1.page, Mod1Map.TXBIAS1.page_num, (byte)(Mod1Map.TXBIAS1.byteH + 6), (byte)(Mod1Map.TXBIAS1.byteL + 6));
                        _ = LogData(ref AppGV.logFiles[index, 2][i, 2, 3], Mod1Map.TXBIAS2.page, Mod1Map.TXBIAS2.page_num, (byte)(Mod1Map.TXBIAS2.byteH + 6), (byte)(Mod1Map.TXBIAS2.byteL + 6));

                        // DATE / TIME
                        float temp = System2USB3.GenerateFloat(AppGV.logFiles[index, 2][i, 0, 1], 85, 0xA2);
                        temp = System2USB3.pageBufferReturn[94];
                        // Entries 90 to 98 of pageBufferReturn, as left by the reads above, are
                        // copied into middle index 4, columns 0 to 8.
                        AppGV.logFiles[index, 2][i, 4, 0] = System2USB3.pageBufferReturn[90];
                        AppGV.logFiles[index, 2][i, 4, 1] = System2USB3.pageBufferReturn[91];
                        AppGV.logFiles[index, 2][i, 4, 2] = System2USB3.pageBufferReturn[92];
                        AppGV.logFiles[index, 2][i, 4, 3] = System2USB3.pageBufferReturn[93];
                        AppGV.logFiles[index, 2][i, 4, 4] = System2USB3.pageBufferReturn[94];
                        AppGV.logFiles[index, 2][i, 4, 5] = System2USB3.pageBufferReturn[95];
                        AppGV.logFiles[index, 2][i, 4, 6] = System2USB3.pageBufferReturn[96];
                        AppGV.logFiles[index, 2][i, 4, 7] = System2USB3.pageBufferReturn[97];
                        AppGV.logFiles[index, 2][i, 4, 8] = System2USB3.pageBufferReturn[98];

                        // Called with column 3 and table 2. On tab 2 it advances [i, 3, 1] against
                        // the limit in [i, 3, 2]. On tab 4 with index 0 it advances entry 1 of all
                        // eight middle indexes instead, including the reading slots just filled.
                        logMath(i, index, 3, 2);
                        module_or_module_counter = (int)AppGV.logFiles[index, 2][i, 3, 1];
                        // If entry 8 of the copied block is 25, the result is 25 / 10 + 1 = 3, and
                        // any value from 0 to 9 gives 1. The middle dimension of the table must be
                        // larger than the result, or the comparison below throws.
                        date_time_index_offset = (int)AppGV.logFiles[index, 2][i, 4, 8] / 10 + 1; // time cannot be less tha 1s
                        
                        // When that entry reaches the limit in [i, 3, 2], the module's log is
                        // marked inactive, timeStamp runs and row i is saved. On tab 2 label 0 is
                        // cleared, otherwise label index. The break leaves the switch, not the for
                        // loop, so later rows are still processed.
                        if (Convert.ToUInt32(AppGV.logFiles[index, 2][i, date_time_index_offset, 1]) >= Convert.ToUInt32(AppGV.logFiles[index, 2][i, 3, 2]))
                        {
                            if (this.tc_mainControl.SelectedIndex == 2)
                            {
                                lbl_vs[0].Content = "";
                                AppGV.LogActive[index] = false;                                
                                timeStamp();
                                saveLogDataToFile(AppGV.logDataFile[index, 2], AppGV.logFiles[index, 2], 2, 1, i, 0);
                            }
                            else
                            {
                                lbl_vs[index].Content = "";
                                AppGV.LogActive[index] = false;
                                timeStamp();
                                saveLogDataToFile(AppGV.logDataFile[index, 2], AppGV.logFiles[index, 2], 2, 1, i, 0);
                            }
                            break;
                        }

                        // Invoke waits for the label update to finish. A counter of 4 with a limit
                        // of 60 shows "40 of 60 Sec". On tabs other than 2 and 4 the label is left
                        // unchanged.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
                        {
                            switch (this.tc_mainControl.SelectedIndex)
                            {
                                case 2:
                                    lbl_vs[0].Content = (Convert.ToUInt32(AppGV.logFiles[index, 2][i, date_time_index_offset, 1]) * 10).ToString() + " of " + Convert.ToString(AppGV.logFiles[index, 2][i, 3, 2]) + " Sec";
                                    break;
                                case 4:
                                    lbl_vs[index].Content = (Convert.ToUInt32(AppGV.logFiles[index, 2][i, date_time_index_offset, 1]) * 10).ToString() + " of " + Convert.ToString(AppGV.logFiles[index, 2][i, 3, 2]) + " Sec";
                                    break;
                            }
                            return null;
                        }), null);
                        break;
                }
            }
        }


        #endregion
        #endregion
        #region Events - Combo Box Duration Configuration / Button Logging and View TAB 
        #region m1
        // Show Log MODULE 1
        private void b_showLog1_Click(object sender, RoutedEventArgs e)
        {
            // FileName is set before ShowFileFormField is called. Module 1 uses row 0, column 2 of
            // logDataFile, and the other module buttons use rows 1 to 7 in the same column.
            FileName = AppGV.logDataFile[0, 2];            
            ShowFileFormField("Log - " + "Module 1");
        }
        #endregion
        #region m2

        private void b_showLog2_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[1, 2];            
            ShowFileFormField("Log - " + "Module 2");
        }
        #endregion
        #region m3

        private void b_showLog3_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[2, 2];
            ShowFileFormField("Log - " + "Module 3");
        }
        #endregion
        #region m4

        private void b_showLog4_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[3, 2];
            ShowFileFormField("Log - " + "Module 4");
        }
        #endregion
        #region m5


        private void b_showLog5_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[4, 2];
            ShowFileFormField("Log - " + "Module 5");
        }
        #endregion
        #region m6

        private void b_showLog6_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[5, 2];
            ShowFileFormField("Log - " + "Module 6");
        }
        #endregion
        #region m7

        private void b_showLog7_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[6, 2];
            ShowFileFormField("Log - " + "Module 7");
        }
        #endregion
        #region m8
        // Show Log MODULE 8
        private void b_showLog8_Click(object sender, RoutedEventArgs e)
        {
            FileName = AppGV.logDataFile[7, 2];
            ShowFileFormField("Log - " + "Module 8");
        }
        #endregion
        #region ALL

        private void b_startLog_all_Click(object sender, RoutedEventArgs e)
        {
            // LogActive[8] holds the state of the all-modules log. When it is inactive, the click
            // calls StartLogAsync(8); when it is active, the click calls StartLogAsync(8, true).
            // Neither call is awaited.
            switch (AppGV.LogActive[8])
            {
                case false:
                    _ = StartLogAsync(8);
                    break;
                default:
                    _ = StartLogAsync(8, true);
                    break;
            }
        }        

        private void b_LogFile_all_Click(object sender, RoutedEventArgs e)
        {
            // The all-modules log uses row 8 in column 4, while the per-module show buttons use
            // column 2.
            FileName = AppGV.logDataFile[8, 4];            
            ShowFileFormField("Log - All Modules");
        }
        #endregion
        #endregion        


        /// <summary>
        /// Configuration TAB - Bytes select for LOW POWER mode after hardware reset RT_Hard
        /// </summary>
        #region Events: BYTE CONTROL CODE
        // 0x80 Page 10
        private void txt_t1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // A new System2USB3 is created on each key press only to call byteSetValue. Boxes t1
            // to t4 write bytes 142 to 145 on page 16, and the bottom boxes write the same bytes
            // on page 17.
            System2USB3 sys = new System2USB3();
            // A box that does not hold an integer (empty, or a character typed) leaves the key to
            // the box itself.
            int val;
            if (!int.TryParse(txt_t1.Text, out val))
                return;
            int byteloc = 142;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 16;

            // byteSetValue receives the key, the parsed value and the box by ref, and may change
            // the text. The caret is then moved to the end of whatever text the box now holds.
            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_t1);
            txt_t1.SelectionStart = txt_t1.Text.Length;
        }
        private void txt_t2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_t2.Text, out val))
                return;
            int byteloc = 143;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 16;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_t2);
            txt_t2.SelectionStart = txt_t2.Text.Length;
        }
        private void txt_t3_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_t3.Text, out val))
                return;
            int byteloc = 144;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 16;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_t3);
            txt_t3.SelectionStart = txt_t3.Text.Length;
        }
        private void txt_t4_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_t4.Text, out val))
                return;
            int byteloc = 145;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 16;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_t4);
            txt_t4.SelectionStart = txt_t4.Text.Length;
        }

        /// <summary>
        /// The bottom row uses the same byte numbers as the top row, on page 17 instead of 16.
        /// </summary>
        private void txt_b1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_b1.Text, out val))
                return;
            int byteloc = 142;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 17;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_b1);
            txt_b1.SelectionStart = txt_b1.Text.Length;
        }
        private void txt_b2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_b2.Text, out val))
                return;
            int byteloc = 143;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 17;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_b2);
            txt_b2.SelectionStart = txt_b2.Text.Length;
        }
        private void txt_b3_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_b3.Text, out val))
                return;
            int byteloc = 144;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 17;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_b3);
            txt_b3.SelectionStart = txt_b3.Text.Length;
        }
        private void txt_b4_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System2USB3 sys = new System2USB3();
            int val;
            if (!int.TryParse(txt_b4.Text, out val))
                return;
            int byteloc = 145;
            int _moduleSelect = AppGV.LPMode_1;
            int _pageNum = 17;

            sys.byteSetValue(e, ref val, byteloc, _moduleSelect, _pageNum, ref txt_b4);
            txt_b4.SelectionStart = txt_b4.Text.Length;
        }
        #endregion

        private void image3_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Enables the six connection controls. Nothing in this handler disables them again.
            ModSel.IsEnabled = true;
            cb_modSel.IsEnabled = true;
            b_connect.IsEnabled = true;
            cb_usb.IsEnabled = true;
            cb_moduleType.IsEnabled = true;
            elps_connection.IsEnabled = true;
        }

        #region Memory Map Add-Ons

        #region SingleByteFuncions



        #endregion SingleByteFuncions

        #region MultiByteFuncions



        /// <summary>
        /// Declared async void, so an exception thrown after the await goes to the dispatcher
        /// instead of being returned to a caller.
        /// </summary>
        private async void b_ReadMultiByte_Click(object sender, RoutedEventArgs e)
        {
            const int byteMidSend = 64;
            const int byteMidRcv = 128;
            // The receive length equals byteMidSend plus byteMidRcv, 64 + 128 = 192.
            const int byteRecvWithMid = 192;
            
            Thread.Sleep(1);

            QSFP_DD_USB.System2USB3.Mem_Data Data = new QSFP_DD_USB.System2USB3.Mem_Data();

            // The module and page come from the static selection held in System2USB3, so they must
            // be set before this button is clicked.
            Data.ModuleEnum = QSFP_DD_USB.System2USB3.ModuleSelect;
            Data.PageNr = QSFP_DD_USB.System2USB3.PageNr;
            Data.BAddrSend = byteMidSend;
            Data.BAddrRcv = byteMidRcv;

            Thread.Sleep(1);
            // ASYNC_ReadMultipleByte is not awaited. The fixed 150 ms delay below is the only gap
            // between starting the read and display reading dgv_MemoryMap; nothing here waits for
            // the read itself.
            ASYNC_ReadMultipleByte(Data, byteRecvWithMid);

            // multibytes take a while
            await System.Threading.Tasks.Task.Delay(150);

            display();
        }

        #endregion MultiByteFuncions

        void display()
        {
            // Each call builds a new hexdisplay and fills both its string view and its table view
            // from dgv_MemoryMap.
            hexdisplay hexobj = new hexdisplay();
            hexobj.GetasciiHexstring(dgv_MemoryMap);
            hexobj.GetasciiHextable(dgv_MemoryMap);
            hexobj.Visibility = ASCII;
        }
       
        #endregion Memory Map Add-Ons

        #region Memory Map Paging -- Pg Number/Load your MSA / Save your MSA / Write MSA TO HW -- Events


        /// <summary>
        /// Refresh button of the load / save panel.
        /// </summary>
        private void b_RefreshLoadSave_Click(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Load MSA File from the Module Select Dropdown
        /// </summary>
        private void b_LoadMSA_Click(object sender, RoutedEventArgs e)
        {
            string pathfile;

            // mystring reads from the grid before it is cleared and before the copies below.
            // rx_buff must hold at least 960 bytes for the second copy.
            pathfile = mystring(dataGridView1, 0, 16, 8, 68);
            dataGridView1.DataSource = null;
            // ConstrainedCopy either copies the whole range or changes nothing. Bytes 320 to 639
            // of rx_buff end up in both arrays: at the end of data_PageFileName_1 and at the start
            // of data_MSA_1.
            Array.ConstrainedCopy(rx_buff, 0, data_PageFileName_1, 0, 640);
            Array.ConstrainedCopy(rx_buff, 320, data_MSA_1, 0, 640);

            // AppGV.paths keeps the path that was read from the grid before the grid was cleared.
            AppGV.paths = pathfile;
        }
        private void b_SaveMSA_Click(object sender, RoutedEventArgs e)
        {
            string pathfile, filepath;

            // Uses the same mystring arguments as b_LoadMSA_Click, and the same text becomes both
            // pathfile and filepath.
            pathfile = mystring(dataGridView1, 0, 16, 8, 68);
            filepath = pathfile;


            // weird magic number - but this is for writing
            int _location = 32;
            int _byteLocation = 8;
            int _mem = 1; //UPPER

            // modules
            int _lpMode_1_8 = QSFP_DD_USB.System2USB3.ModuleSelect;

            //QSFP_DD_USB.System2USB3.Page_Num offset is globally set by the module
            SystemTwo();
            dataGridView1.Update(); // so user doesn't have to switch tabs to see the results
            dataGridView1.Update();

            // A new 2048-byte Page_EE_Data replaces the previous array before the module's page is
            // read.
            QSFP_DD_USB.System2USB3.Page_EE_Data = new byte[2048];

            //MODULE SELECTION
            Int32 offset = (Int32)_lpMode_1_8 * 2048;

            // The offset is the module index times 2048. Module 3 starts at 6144, and indexes 0 to
            // 7 cover 0 to 14336. Each read takes 2048 bytes of the current PageNr.
            QSFP_DD_USB.System2USB3.ReadDataFromEE(1, 1, QSFP_DD_USB.System2USB3.PageNr, offset, 2048, 255);

            // Only the first 640 bytes read back are copied into data_MSA_2. The grid is then
            // rebound to LoadBytes with location 32, byte location 8 and memory flag 1.
            Array.ConstrainedCopy(QSFP_DD_USB.System2USB3.pageBufferReturn, 0, data_MSA_2, 0, 640);

            dataGridView1.DataSource = LoadBytes(filepath, _location, _byteLocation, _mem);

            AppGV.paths = pathfile;
        }
        private void b_WriteMSAtoHW_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion Memory Map Paging -- Pg Number / Load your MSA / Save your MSA / Write MSA TO HW -- Events

    }
}
