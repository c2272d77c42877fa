/*
 * Handles the window events for logging runs, module selection and the board picture. A combined
 * run over all eight modules keeps its timer, interval, duration, elapsed count and time series in
 * slot 8 of the shared arrays, while the eight per-module buttons use slots 0 to 7 through
 * StartLogAsync. The isLogging flag decides whether the combined button starts or cancels a run.
 * Starting checks both text boxes, clears the sample buffers, stores interval and duration, and
 * only then calls StartLogging_all. Other handlers swap module pictures, map combo selections to
 * modSelectedTemperature and modType, parse tempDiff, and outline pad rectangles on hover.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using ZedGraph;
using System.Timers;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Input;

namespace QSFP_DD
{
    public partial class MainWindow : Window, IComponentConnector
    {
        private void b_LogFile1_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Starts the combined run when isLogging is false and cancels it otherwise. Both text
        /// boxes are checked before isLogging is read, so a bad value stops the click before any
        /// state changes.
        /// </summary>
        private void b_startLog_all_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The result is thrown away, because this call only checks that the text parses as
                // an int. Empty text or letters throw FormatException, and a value beyond the int
                // range throws OverflowException; either lands in the catch below.
                Convert.ToInt32(txt_interval_all.Text);
            }
            catch (Exception)
            {
                var res = System.Windows.MessageBox.Show("Please enter a valid value.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                // The bad text is cleared and the method returns, so isLogging, the buttons and
                // the buffers stay as they were.
                txt_interval_all.Text = "";
                return;
            }

            try
            {
                // The duration box gets the same parse-only check, so the Convert calls further
                // down cannot throw.
                Convert.ToInt32(txt_duration_all.Text);
            }
            catch (Exception)
            {
                var res = System.Windows.MessageBox.Show("Please enter a valid value.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                txt_duration_all.Text = "";
                return;
            }

            // The elapsed-time label is blanked on every accepted click, whether the run is
            // starting or being cancelled.
            SetLabel(lbl_elapsedTime, "");

            if (!this.isLogging)
            {
                // The flag is set first, so the next click on this button takes the cancel branch
                // below.
                this.isLogging = true;
                // The log file button stays disabled for the whole combined run and is turned back
                // on by the cancel branch.
                b_LogFile_all.IsEnabled = false;

                b_startLog_all.Content = "Cancel logging";
                // All eight per-module start buttons are disabled while the combined run uses the
                // shared buffers; the cancel branch turns them back on.
                b_startLog1.IsEnabled = false;
                b_startLog2.IsEnabled = false;
                b_startLog3.IsEnabled = false;
                b_startLog4.IsEnabled = false;
                b_startLog5.IsEnabled = false;
                b_startLog6.IsEnabled = false;
                b_startLog7.IsEnabled = false;
                b_startLog8.IsEnabled = false;

                // dtALL keeps the start time of the combined run for the code that reads it later.
                this.dtALL = DateTime.Now;

                // Slots 0 to 7 hold one series per module, and every buffer for each module is
                // emptied so the new run starts with no old samples.
                for (int i = 0; i < 8; i++)
                {
                    tempValuesLog1[i].Clear();
                    tempValuesLog2[i].Clear();
                    tempValuesLog3[i].Clear();
                    tempValuesLog4[i].Clear();

                    modVoltSens[i].Clear();
                    pwrAverage[i].Clear();
                    contCurrSens[i].Clear();
                    timeValues[i].Clear();
                }

                // timeValues has a ninth entry, slot 8, for the combined run. The loop above stops
                // at 7, so that entry is cleared here.
                timeValues[8].Clear();

                // The interval box has already passed the parse check, so this conversion
                // succeeds; the value goes unchanged into the combined slot.
                interval[8] = Convert.ToInt32(txt_interval_all.Text);

                // The unit combo turns the typed duration into seconds: index 0 keeps it, 1
                // multiplies by 60 and 2 by 3600. For example, 2 with index 2 gives 7200, and 15
                // with index 1 gives 900.
                switch (cb_duration_all.SelectedIndex)
                {
                    case 0:
                        duration[8] = Convert.ToInt32(txt_duration_all.Text);
                        break;
                    case 1:
                        duration[8] = Convert.ToInt32(txt_duration_all.Text) * 60;
                        break;
                    case 2:
                        duration[8] = Convert.ToInt32(txt_duration_all.Text) * 3600;
                        break;
                    // With no unit selected (SelectedIndex of -1) or any other index, the method
                    // returns before secElapsed is reset and before StartLogging_all is called.
                    default:
                        return;
                }

                // The elapsed counter for slot 8 restarts at zero so the new run is measured from
                // its own start.
                secElapsed[8] = 0;

                // This call comes last, after the buffers are cleared and interval[8] and
                // duration[8] are set.
                StartLogging_all();
            }
            else
            {
                // Turning off the slot 8 timer stops further ticks. Nothing is cleared here, so
                // the samples taken so far stay in the buffers.
                logTimers[8].Enabled = false;

                b_startLog_all.Content = "Start logging";
                b_startLog1.IsEnabled = true;
                b_startLog2.IsEnabled = true;
                b_startLog3.IsEnabled = true;
                b_startLog4.IsEnabled = true;
                b_startLog5.IsEnabled = true;
                b_startLog6.IsEnabled = true;
                b_startLog7.IsEnabled = true;
                b_startLog8.IsEnabled = true;
                // The samples taken so far can be written to a log file.
                b_LogFile_all.IsEnabled = true;

                // The flag is reset last, so the next click starts a new run.
                this.isLogging = false;
            }
        }

        private void b_LogFile_all_Click(object sender, RoutedEventArgs e)
        {
            // Writing the file is left entirely to CreateLogFile. This button is disabled during a
            // combined run and enabled again after a cancel.
            CreateLogFile();
        }

        // Start Log MODULE 1
        private void b_startLog1_Click(object sender, RoutedEventArgs e)
        {
            // A timer that has not been created yet counts as not running, and the null check
            // comes before Enabled so that it is never read on null. When not running,
            // StartLogAsync(0) starts module 1; otherwise the same method gets true as its second
            // argument. The returned task is discarded, so the click returns at once and this
            // handler does not observe errors from the task.
            switch (logTimers[0] != null && logTimers[0].Enabled)
            {
                case false:                    
                    _ = StartLogAsync(0);
                    break;
                default:
                    _ = StartLogAsync(0, true);
                    break;
            }
        }

        private void b_startLog2_Click(object sender, RoutedEventArgs e)
        {
            // Module 2 uses slot 1, with the same start or stop choice as module 1.
            switch (logTimers[1] != null && logTimers[1].Enabled)
            {
                case false:
                    _ = StartLogAsync(1);
                    break;
                default:
                    _ = StartLogAsync(1, true);
                    break;
            }
        }

        private void b_startLog3_Click(object sender, RoutedEventArgs e)
        {
            // Module 3 uses slot 2 of logTimers and the same toggle.
            switch (logTimers[2] != null && logTimers[2].Enabled)
            {
                case false:
                    _ = StartLogAsync(2);
                    break;
                default:
                    _ = StartLogAsync(2, true);
                    break;
            }
        }

        private void b_startLog4_Click(object sender, RoutedEventArgs e)
        {

            // Module 4 uses slot 3; the button index is always one above the slot index.
            switch (logTimers[3] != null && logTimers[3].Enabled)
            {
                case false:
                    _ = StartLogAsync(3);
                    break;
                default:
                    _ = StartLogAsync(3, true);
                    break;
            }
        }

        private void b_startLog5_Click(object sender, RoutedEventArgs e)
        {
            // Module 5 uses slot 4 of logTimers.
            switch (logTimers[4] != null && logTimers[4].Enabled)
            {
                case false:
                    _ = StartLogAsync(4);
                    break;
                default:
                    _ = StartLogAsync(4, true);
                    break;
            }
        }

        private void b_startLog6_Click(object sender, RoutedEventArgs e)
        {
            // Module 6 uses slot 5 of logTimers.
            switch (logTimers[5] != null && logTimers[5].Enabled)
            {
                case false:
                    _ = StartLogAsync(5);
                    break;
                default:
                    _ = StartLogAsync(5, true);
                    break;
            }
        }

        private void b_startLog7_Click(object sender, RoutedEventArgs e)
        {
            // Module 7 uses slot 6 of logTimers.
            switch (logTimers[6] != null && logTimers[6].Enabled)
            {
                case false:
                    _ = StartLogAsync(6);
                    break;
                default:
                    _ = StartLogAsync(6, true);
                    break;
            }
        }

        // Start Log MODULE 8
        private void b_startLog8_Click(object sender, RoutedEventArgs e)
        {
            // Module 8 uses slot 7, the last per-module slot; slot 8 belongs to the combined run.
            switch (logTimers[7] != null && logTimers[7].Enabled)
            {
                case false:
                    _ = StartLogAsync(7);
                    break;
                default:
                    _ = StartLogAsync(7, true);
                    break;
            }
        }


        /// <summary>
        /// Only the button named ModuleRadio1 selects the t1 and short pictures, and any other
        /// sender selects t2 and long. Top and bottom views share one BitmapImage. Any exception is
        /// swallowed, so the pictures already shown stay in place.
        /// </summary>
        void rb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast uses as, so a sender that is not a RadioButton gives null; the
                // exception that follows goes to the catch below.
                if ((sender as System.Windows.Controls.RadioButton).Name == "ModuleRadio1")
                {
                    System.Windows.Media.Imaging.BitmapImage i = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Images/t1.JPG", UriKind.Relative));
                    this.img_bottom.Source = i;
                    this.img_top.Source = i;

                    System.Windows.Media.Imaging.BitmapImage i1 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Images/short.png", UriKind.Relative));
                    this.img_side.Source = i1;
                }
                else
                {
                    System.Windows.Media.Imaging.BitmapImage i = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Images/t2.jpg", UriKind.Relative));
                    this.img_bottom.Source = i;
                    this.img_top.Source = i;

                    System.Windows.Media.Imaging.BitmapImage i1 = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Images/long.png", UriKind.Relative));
                    this.img_side.Source = i1;
                }

            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// modSelectedTemperature is indexed from 1 to 8 by module number, unlike the zero-based
        /// logTimers. The stored value is SelectedIndex plus one, so the first item stores 1, the
        /// third stores 3, and a cleared selection (-1) stores 0. Combo names not listed here
        /// change nothing.
        /// </summary>
        void cb_temp_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            switch ((sender as System.Windows.Controls.ComboBox).Name)
            {
                case "cb_temp_mod1":
                    modSelectedTemperature[1] = cb_temp_mod1.SelectedIndex + 1;
                    break;

                case "cb_temp_mod2":
                    modSelectedTemperature[2] = cb_temp_mod2.SelectedIndex + 1;
                    break;

                case "cb_temp_mod3":
                    modSelectedTemperature[3] = cb_temp_mod3.SelectedIndex + 1;
                    break;

                case "cb_temp_mod4":
                    modSelectedTemperature[4] = cb_temp_mod4.SelectedIndex + 1;
                    break;

                case "cb_temp_mod5":
                    modSelectedTemperature[5] = cb_temp_mod5.SelectedIndex + 1;
                    break;
                case "cb_temp_mod6":
                    modSelectedTemperature[6] = cb_temp_mod6.SelectedIndex + 1;
                    break;
                case "cb_temp_mod7":
                    modSelectedTemperature[7] = cb_temp_mod7.SelectedIndex + 1;
                    break;

                case "cb_temp_mod8":
                    modSelectedTemperature[8] = cb_temp_mod8.SelectedIndex + 1;
                    break;
            }

        }

        /// <summary>
        /// Each of the four indexes shows exactly one configuration tab, selects the tab at the
        /// same index in tc_mainControl and sets modType. It then fills msaTable and rebinds the
        /// grid. An index outside 0 to 3 changes nothing.
        /// </summary>
        void cb_moduleType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            switch (cb_moduleType.SelectedIndex)
            {
                case 0:
                    ti_configurationTL2.Visibility = System.Windows.Visibility.Visible;
                    ti_configurationTL2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a_40.Visibility = System.Windows.Visibility.Collapsed;
                    tc_mainControl.SelectedIndex = 0;
                    modType = moduleType.ML4062_TL2;

                    // Index 0 is the only case that fills the table with FillMSADescription; the
                    // other three use FillMSADiscription_CMIS.
                    FillMSADescription();
                    // Old columns are removed before the new DataSource is set, so columns from
                    // the previous module layout do not stay in the grid.
                    msaGrid.Columns.Clear();
                    msaGrid.DataSource = msaTable.Copy();
                    // The Windows Forms grid is shown in the WPF window through this host, and its
                    // child is set again after each rebind.
                    wfh_DataGridView.Child = msaGrid;

                    // For this type the current-sense labels are greyed and their values blanked.
                    lb_modCurrentSense1.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense2.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense3.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense4.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense5.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense6.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense7.Foreground = System.Windows.Media.Brushes.Gray;
                    lb_modCurrentSense8.Foreground = System.Windows.Media.Brushes.Gray;

                    // The value labels are cleared here only. The other cases turn the captions
                    // black but leave the values as they are until other code writes them.
                    lb_modCurrentSenseVal1.Content = "";
                    lb_modCurrentSenseVal2.Content = "";
                    lb_modCurrentSenseVal3.Content = "";
                    lb_modCurrentSenseVal4.Content = "";
                    lb_modCurrentSenseVal5.Content = "";
                    lb_modCurrentSenseVal6.Content = "";
                    lb_modCurrentSenseVal7.Content = "";
                    lb_modCurrentSenseVal8.Content = "";

                    break;

                case 1:
                    ti_configurationTL2.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationTL2a.Visibility = System.Windows.Visibility.Visible;
                    ti_configurationLB2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a_40.Visibility = System.Windows.Visibility.Collapsed;
                    tc_mainControl.SelectedIndex = 1;
                    modType = moduleType.ML4062_TL2a;

                    // This type and the two below fill the table from the CMIS description method.
                    FillMSADiscription_CMIS();

                    msaGrid.Columns.Clear();
                    msaGrid.DataSource = msaTable.Copy();
                    wfh_DataGridView.Child = msaGrid;

                    // Current-sense captions turn black again for this type.
                    lb_modCurrentSense1.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense2.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense3.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense4.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense5.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense6.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense7.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense8.Foreground = System.Windows.Media.Brushes.Black;


                    break;

                case 2:
                    ti_configurationTL2.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationTL2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a.Visibility = System.Windows.Visibility.Visible;
                    ti_configurationLB2a_40.Visibility = System.Windows.Visibility.Collapsed;
                    tc_mainControl.SelectedIndex = 2;
                    modType = moduleType.ML4062_LB2a;

                    // The LB2a type differs from the case above only in the tab shown, the tab
                    // index and modType.
                    FillMSADiscription_CMIS();

                    msaGrid.Columns.Clear();
                    msaGrid.DataSource = msaTable.Copy();
                    wfh_DataGridView.Child = msaGrid;

                    lb_modCurrentSense1.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense2.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense3.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense4.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense5.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense6.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense7.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense8.Foreground = System.Windows.Media.Brushes.Black;

                    break;

                case 3:
                    ti_configurationTL2.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationTL2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a.Visibility = System.Windows.Visibility.Collapsed;
                    ti_configurationLB2a_40.Visibility = System.Windows.Visibility.Visible;
                    tc_mainControl.SelectedIndex = 3;
                    modType = moduleType.ML4062_LB2a_40;

                    // The LB2a_40 type also uses the CMIS description method and shows the fourth
                    // tab.
                    FillMSADiscription_CMIS();

                    msaGrid.Columns.Clear();
                    msaGrid.DataSource = msaTable.Copy();
                    wfh_DataGridView.Child = msaGrid;

                    lb_modCurrentSense1.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense2.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense3.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense4.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense5.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense6.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense7.Foreground = System.Windows.Media.Brushes.Black;
                    lb_modCurrentSense8.Foreground = System.Windows.Media.Brushes.Black;

                    break;
            }
        }

        void Cntrls_monitorControl(bool pauseMonitor)
        {
            // True pauses monitoring and false resumes it; the work itself is done by PauseMonitor
            // and ResumeMonitor.
            if (pauseMonitor)
            {
                this.PauseMonitor();
            }
            else
            {
                this.ResumeMonitor();
            }
        }

        /// <summary>
        /// An empty box, or text that is not yet a number such as a lone minus sign, returns early
        /// and keeps the previous tempDiff, so the field can be edited without a reset.
        /// </summary>
        void txt_tempDiff_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            double typed;
            // double.TryParse uses the current culture, so the decimal separator that is accepted
            // depends on the system settings.
            if (!double.TryParse(txt_tempDiff.Text, out typed))
            {
                return;
            }
            // The cast drops the fraction toward zero: 2.7 becomes 2 and -2.7 becomes -2.
            tempDiff = (int)typed;
        }


        /// <summary>
        /// Restores the arrow cursor and removes the outline by setting StrokeThickness to 0. Each
        /// pad is matched by name, so a rectangle whose name is not listed only gets the cursor
        /// change.
        /// </summary>
        void R_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            // The names here must match the ones in R_MouseEnter below. A name added to only one
            // of the two switches leaves that pad's outline on or never shows it.
            switch ((sender as System.Windows.Shapes.Rectangle).Name)
            {
                case "Pad26Shape":
                    this.Pad26Shape.StrokeThickness = 0;

                    break;

                case "Pad28Shape":
                    this.Pad28Shape.StrokeThickness = 0;

                    break;

                case "Pad25Shape":
                    this.Pad25Shape.StrokeThickness = 0;

                    break;

                case "Pad17Shape":
                    this.Pad17Shape.StrokeThickness = 0;

                    break;

                case "Pad27Shape":
                    this.Pad27Shape.StrokeThickness = 0;

                    break;

                case "Pad21Shape":
                    this.Pad21Shape.StrokeThickness = 0;

                    break;

                // topGroup3CellBRect is the one entry that does not follow the PadNShape naming,
                // so its XAML name must stay the same for this case to match.
                case "topGroup3CellBRect":
                    this.topGroup3CellBRect.StrokeThickness = 0;

                    break;

                case "Pad22Shape":
                    this.Pad22Shape.StrokeThickness = 0;

                    break;

                case "Pad24Shape":
                    this.Pad24Shape.StrokeThickness = 0;

                    break;

                case "Pad12Shape":
                    this.Pad12Shape.StrokeThickness = 0;

                    break;

                case "Pad8Shape":
                    this.Pad8Shape.StrokeThickness = 0;

                    break;

                case "Pad9Shape":
                    this.Pad9Shape.StrokeThickness = 0;

                    break;

                case "Pad7Shape":
                    this.Pad7Shape.StrokeThickness = 0;

                    break;

                case "Pad6Shape":
                    this.Pad6Shape.StrokeThickness = 0;

                    break;

                case "Pad18Shape":
                    this.Pad18Shape.StrokeThickness = 0;

                    break;

                case "Pad19Shape":
                    this.Pad19Shape.StrokeThickness = 0;

                    break;

                case "Pad15Shape":
                    this.Pad15Shape.StrokeThickness = 0;

                    break;

                case "Pad11Shape":
                    this.Pad11Shape.StrokeThickness = 0;

                    break;

                case "Pad16Shape":
                    this.Pad16Shape.StrokeThickness = 0;

                    break;

                case "Pad23Shape":
                    this.Pad23Shape.StrokeThickness = 0;

                    break;

                case "Pad13Shape":
                    this.Pad13Shape.StrokeThickness = 0;

                    break;

                case "Pad14Shape":
                    this.Pad14Shape.StrokeThickness = 0;

                    break;

                case "Pad10Shape":
                    this.Pad10Shape.StrokeThickness = 0;

                    break;
            }
        }

        /// <summary>
        /// Mirrors R_MouseLeave: the hand cursor plus an outline of 1 mark the rectangle under the
        /// mouse, and leaving it sets the outline back to 0.
        /// </summary>
        void R_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;

            switch ((sender as System.Windows.Shapes.Rectangle).Name)
            {
                case "Pad26Shape":
                    this.Pad26Shape.StrokeThickness = 1;

                    break;

                case "Pad28Shape":
                    this.Pad28Shape.StrokeThickness = 1;

                    break;

                case "Pad25Shape":
                    this.Pad25Shape.StrokeThickness = 1;

                    break;

                case "Pad17Shape":
                    this.Pad17Shape.StrokeThickness = 1;

                    break;

                case "Pad27Shape":
                    this.Pad27Shape.StrokeThickness = 1;

                    break;

                case "Pad21Shape":
                    this.Pad21Shape.StrokeThickness = 1;

                    break;

                // As in R_MouseLeave, this rectangle is matched by its own name rather than a pad
                // number.
                case "topGroup3CellBRect":
                    this.topGroup3CellBRect.StrokeThickness = 1;

                    break;

                case "Pad22Shape":
                    this.Pad22Shape.StrokeThickness = 1;

                    break;

                case "Pad24Shape":
                    this.Pad24Shape.StrokeThickness = 1;

                    break;

                case "Pad12Shape":
                    this.Pad12Shape.StrokeThickness = 1;

                    break;

                case "Pad8Shape":
                    this.Pad8Shape.StrokeThickness = 1;

                    break;

                case "Pad9Shape":
                    this.Pad9Shape.StrokeThickness = 1;

                    break;

                case "Pad7Shape":
                    this.Pad7Shape.StrokeThickness = 1;

                    break;

                case "Pad6Shape":
                    this.Pad6Shape.StrokeThickness = 1;

                    break;

                case "Pad18Shape":
                    this.Pad18Shape.StrokeThickness = 1;

                    break;

                case "Pad19Shape":
                    this.Pad19Shape.StrokeThickness = 1;

                    break;

                case "Pad15Shape":
                    this.Pad15Shape.StrokeThickness = 1;

                    break;

                case "Pad11Shape":
                    this.Pad11Shape.StrokeThickness = 1;

                    break;

                case "Pad16Shape":
                    this.Pad16Shape.StrokeThickness = 1;

                    break;

                case "Pad23Shape":
                    this.Pad23Shape.StrokeThickness = 1;

                    break;

                case "Pad13Shape":
                    this.Pad13Shape.StrokeThickness = 1;

                    break;

                case "Pad14Shape":
                    this.Pad14Shape.StrokeThickness = 1;

                    break;

                case "Pad10Shape":
                    this.Pad10Shape.StrokeThickness = 1;

                    break;
            }
        }


    }
}
