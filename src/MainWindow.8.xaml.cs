/*
 * Drives a module's power and pad panel in the main window by reading and writing I2C registers
 * through the shared connection and showing the result as pad colours, per-group wattages and
 * totals. Each handler that touches the bus first calls PauseMonitor and calls ResumeMonitor
 * after, including on its error path, so bus access is bracketed by the monitor pause.
 * btn_refresh_Click is where state comes back from the module: it rebuilds the clik flags, the
 * eight topPower and bottomPower fields and the text boxes, then recomputes the labels from those
 * fields. Writes from the bottom-group-1 box and the voltage controls go to the module first, and
 * the box is then resynced by a refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZedGraph;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Windows.Interop;

namespace QSFP_DD
{
    public partial class MainWindow : Window
    {
        #region Window events
        /// <summary>
        /// Handles Enter in the bottom-group-1 box: snaps the typed wattage to the nearest allowed
        /// step, writes that step's code to register 0x59, lights pads 18 and 19 to match, then
        /// refreshes everything from the module.
        /// </summary>
        private void txt_b1_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)//if click on Enter
                {
                    // Text that does not parse throws here, and the catch below shows the
                    // exception message instead of writing anything.
                    double valueToConvert = Convert.ToDouble(txt_b1.Text);
                    if (valueToConvert < 0 || valueToConvert > 2.420)
                    {
                        MessageBox.Show("Please enter a value between 0 and 2.42", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // The three allowed wattages map to the codes 0, 1 and 3, which are the bit
                    // patterns none, bit 0, and bits 0 and 1; the switch below lights pads 18 and
                    // 19 from the same patterns, as the refresh does from byte 7.
                    double[] values = new double[3];
                    Dictionary<double, int> valuesCorresp = new Dictionary<double, int>();
                    values[0] = 0;
                    valuesCorresp.Add(0, 0);
                    values[1] = 1.21;
                    valuesCorresp.Add(1.21, 1);
                    values[2] = 2.42;
                    valuesCorresp.Add(2.42, 3);


                    // The search starts with 0 as the best guess and replaces it only on a
                    // strictly smaller distance, so a tie keeps the lower value; for example 1.8
                    // gives 1.8 from 0, then 0.59 from 1.21 (taken), then 0.62 from 2.42 (not
                    // taken), so 1.21 is chosen.
                    double minValue = 0;
                    double result = Math.Abs(minValue - valueToConvert);

                    for (int i = 1; i < values.Length; i++)
                    {
                        if (Math.Abs(values[i] - valueToConvert) < result)
                        {
                            result = Math.Abs(values[i] - valueToConvert);
                            minValue = values[i];
                        }
                    }
                    PauseMonitor();
                    // minValue is always one of the three array entries, which are the same
                    // literals used as dictionary keys, so this lookup finds its key.
                    I2CWrite(0x59, valuesCorresp[minValue]);
                    ResumeMonitor();

                    // bottomPower1 is set first: the text change computes the totals from it.
                    bottomPower1 = minValue;
                    txt_b1.Text = minValue.ToString();
                    // Mirrors the code just written onto the pad flags and fills so the view
                    // matches before the refresh below reads the module back.
                    switch (valuesCorresp[minValue])
                    {
                        case 0:
                            clik18 = false;
                            clik19 = false;
                            Pad18Shape.Fill = myBrushcircle;
                            Pad19Shape.Fill = myBrushcircle;
                            break;
                        case 1:
                            clik18 = true;
                            clik19 = false;
                            Pad18Shape.Fill = red;
                            Pad19Shape.Fill = myBrushcircle;
                            break;
                        case 3:
                            clik18 = true;
                            clik19 = true;
                            Pad18Shape.Fill = red;
                            Pad19Shape.Fill = red;
                            break;
                        default:
                            break;
                    }

                    // Reading the module back overwrites the local pad flags, power fields and all
                    // text boxes with what the hardware reports.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reads eight status bytes from register 0x52. Each bit stands for one pad and sets its
        /// clik flag, turns its shape red and adds that pad's wattage to one group total. Pads
        /// drawn with the circle brush add 1.21, the square brush 2.01 and the diamond brush 1.61,
        /// so each unlit brush matches the wattage the pad adds when lit.
        /// </summary>
        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PauseMonitor();
                byte[] group = new byte[8];
                //Reset all variables for Chanel power
                topPower1 = 0; topPower2 = 0; topPower3 = 0; topPower4 = 0; bottomPower1 = 0; bottomPower2 = 0; bottomPower3 = 0; bottomPower4 = 0;

                // Byte order to group: bytes 0 to 2 feed top groups 2 to 4, bytes 3 to 5 feed
                // bottom groups 2 to 4, byte 6 feeds top group 1 and byte 7 feeds bottom group 1.
                group = connection.I2CRead(0x52);
                if (connection.IsBitSet(group[0], ConnectionManager.BITS.BIT0))
                {
                    clik25 = true;
                    Pad25Shape.Fill = red;
                    topPower2 = topPower2 + 1.21;
                }
                else
                {
                    clik25 = false;
                    Pad25Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[0], ConnectionManager.BITS.BIT1))
                {
                    clik17 = true;
                    Pad17Shape.Fill = red;
                    topPower2 = topPower2 + 2.01;
                }
                else
                {
                    clik17 = false;
                    Pad17Shape.Fill = myBrushcarre;
                }
                if (connection.IsBitSet(group[0], ConnectionManager.BITS.BIT2))
                {
                    clik27 = true;
                    Pad27Shape.Fill = red;
                    topPower2 = topPower2 + 1.21;
                }
                else
                {
                    clik27 = false;
                    Pad27Shape.Fill = myBrushcircle;
                }

                if (connection.IsBitSet(group[1], ConnectionManager.BITS.BIT0))
                {
                    clik21 = true;
                    Pad21Shape.Fill = red;
                    topPower3 = topPower3 + 1.21;
                }
                else
                {
                    clik21 = false;
                    Pad21Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[1], ConnectionManager.BITS.BIT1))
                {
                    clik20 = true;
                    // This pad's shape is named topGroup3CellBRect rather than following the
                    // PadNShape pattern used by the other pads.
                    topGroup3CellBRect.Fill = red;
                    topPower3 = topPower3 + 1.61;
                }
                else
                {
                    clik20 = false;
                    topGroup3CellBRect.Fill = myBrushlosange;
                }
                if (connection.IsBitSet(group[1], ConnectionManager.BITS.BIT2))
                {
                    clik22 = true;
                    Pad22Shape.Fill = red;
                    topPower3 = topPower3 + 1.21;
                }
                else
                {
                    clik22 = false;
                    Pad22Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[1], ConnectionManager.BITS.BIT3))
                {
                    clik24 = true;
                    Pad24Shape.Fill = red;
                    topPower3 = topPower3 + 2.01;
                }
                else
                {
                    clik24 = false;
                    Pad24Shape.Fill = myBrushcarre;
                }

                if (connection.IsBitSet(group[2], ConnectionManager.BITS.BIT0))
                {
                    clik12 = true;
                    Pad12Shape.Fill = red;
                    topPower4 = topPower4 + 1.61;
                }
                else
                {
                    clik12 = false;
                    Pad12Shape.Fill = myBrushlosange;
                }
                if (connection.IsBitSet(group[2], ConnectionManager.BITS.BIT1))
                {
                    clik8 = true;
                    Pad8Shape.Fill = red;
                    topPower4 = topPower4 + 1.61;
                }
                else
                {
                    clik8 = false;
                    Pad8Shape.Fill = myBrushlosange;
                }
                if (connection.IsBitSet(group[2], ConnectionManager.BITS.BIT2))
                {
                    clik9 = true;
                    Pad9Shape.Fill = red;
                    topPower4 = topPower4 + 2.01;
                }
                else
                {
                    clik9 = false;
                    Pad9Shape.Fill = myBrushcarre;
                }
                if (connection.IsBitSet(group[2], ConnectionManager.BITS.BIT3))
                {
                    clik7 = true;
                    Pad7Shape.Fill = red;
                    topPower4 = topPower4 + 2.01;
                }
                else
                {
                    clik7 = false;
                    Pad7Shape.Fill = myBrushcarre;
                }
                if (connection.IsBitSet(group[2], ConnectionManager.BITS.BIT4))
                {
                    clik6 = true;
                    Pad6Shape.Fill = red;
                    topPower4 = topPower4 + 1.21;
                }
                else
                {
                    clik6 = false;
                    Pad6Shape.Fill = myBrushcircle;
                }

                if (connection.IsBitSet(group[3], ConnectionManager.BITS.BIT0))
                {
                    clik15 = true;
                    Pad15Shape.Fill = red;
                    bottomPower2 = bottomPower2 + 1.21;
                }
                else
                {
                    clik15 = false;
                    Pad15Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[3], ConnectionManager.BITS.BIT1))
                {
                    clik11 = true;
                    Pad11Shape.Fill = red;
                    bottomPower2 = bottomPower2 + 2.01;
                }
                else
                {
                    clik11 = false;
                    Pad11Shape.Fill = myBrushcarre;
                }
                if (connection.IsBitSet(group[3], ConnectionManager.BITS.BIT2))
                {
                    clik16 = true;
                    Pad16Shape.Fill = red;
                    bottomPower2 = bottomPower2 + 1.21;
                }
                else
                {
                    clik16 = false;
                    Pad16Shape.Fill = myBrushcircle;
                }

                if (connection.IsBitSet(group[4], ConnectionManager.BITS.BIT0))
                {
                    clik23 = true;
                    Pad23Shape.Fill = red;
                    bottomPower3 = bottomPower3 + 1.61;
                }
                else
                {
                    clik23 = false;
                    Pad23Shape.Fill = myBrushlosange;
                }

                if (connection.IsBitSet(group[5], ConnectionManager.BITS.BIT0))
                {
                    clik13 = true;
                    Pad13Shape.Fill = red;
                    bottomPower4 = bottomPower4 + 1.21;
                }
                else
                {
                    clik13 = false;
                    Pad13Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[5], ConnectionManager.BITS.BIT1))
                {
                    clik14 = true;
                    Pad14Shape.Fill = red;
                    bottomPower4 = bottomPower4 + 1.21;
                }
                else
                {
                    clik14 = false;
                    Pad14Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[5], ConnectionManager.BITS.BIT2))
                {
                    clik10 = true;
                    Pad10Shape.Fill = red;
                    bottomPower4 = bottomPower4 + 1.61;
                }
                else
                {
                    clik10 = false;
                    Pad10Shape.Fill = myBrushlosange;
                }

                if (connection.IsBitSet(group[6], ConnectionManager.BITS.BIT0))
                {
                    clik26 = true;
                    Pad26Shape.Fill = red;
                    topPower1 = topPower1 + 1.21;
                }
                else
                {
                    clik26 = false;
                    Pad26Shape.Fill = myBrushcircle;
                }

                if (connection.IsBitSet(group[6], ConnectionManager.BITS.BIT1))
                {
                    clik28 = true;
                    Pad28Shape.Fill = red;
                    topPower1 = topPower1 + 1.21;
                }
                else
                {
                    clik28 = false;
                    Pad28Shape.Fill = myBrushcircle;
                }

                // Bits 0 and 1 of byte 7 are the same two pads that txt_b1_KeyDown sets; both set
                // gives 1.21 + 1.21 = 2.42, the highest value that box accepts.
                if (connection.IsBitSet(group[7], ConnectionManager.BITS.BIT0))
                {
                    clik18 = true;
                    Pad18Shape.Fill = red;
                    bottomPower1 = bottomPower1 + 1.21;

                }
                else
                {
                    clik18 = false;
                    Pad18Shape.Fill = myBrushcircle;
                }
                if (connection.IsBitSet(group[7], ConnectionManager.BITS.BIT1))
                {
                    clik19 = true;
                    Pad19Shape.Fill = red;
                    bottomPower1 = bottomPower1 + 1.21;
                }
                else
                {
                    clik19 = false;
                    Pad19Shape.Fill = myBrushcircle;
                }

                // The sums are never negative, so the else branches only cover a group with no lit
                // pads and show it as 0.
                if (topPower4 > 0)
                    txt_t4.Text = topPower4.ToString();
                else
                    txt_t4.Text = 0.ToString();
                if (topPower3 > 0)
                    txt_t3.Text = topPower3.ToString();
                else
                    txt_t3.Text = 0.ToString();
                if (topPower2 > 0)
                    txt_t2.Text = topPower2.ToString();
                else
                    txt_t2.Text = 0.ToString();
                if (topPower1 > 0)
                    txt_t1.Text = topPower1.ToString();
                else
                    txt_t1.Text = 0.ToString();
                if (bottomPower1 > 0)
                    txt_b1.Text = bottomPower1.ToString();
                else
                    txt_b1.Text = 0.ToString();
                if (bottomPower2 > 0)
                    txt_b2.Text = bottomPower2.ToString();
                else
                    txt_b2.Text = 0.ToString();
                if (bottomPower3 > 0)
                    txt_b3.Text = bottomPower3.ToString();
                else
                    txt_b3.Text = 0.ToString();
                if (bottomPower4 > 0)
                    txt_b4.Text = bottomPower4.ToString();
                else
                    txt_b4.Text = 0.ToString();
                // A text that does not change raises no TextChanged, so the totals are brought up
                // to date here as well.
                txt_top_TextChanged(null, null);
                txt_botttom_TextChanged(null, null);
                // The monitor resumes only after every bit has been applied and the totals
                // redrawn.
                ResumeMonitor();
            }
            catch (Exception )
            {
                // Any failure during the read or the UI updates is dropped without a message,
                // leaving whatever pads and boxes were already updated as they are; only the
                // monitor is resumed.
                ResumeMonitor();
            }
        }

        /// <summary>
        /// Recomputes the top and overall totals from the power fields, not from the box texts, so
        /// the fields must be current before this runs. It does nothing until the window has
        /// loaded, so TextChanged raised while the boxes are first set up changes no label.
        /// </summary>
        private void txt_top_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                lbl_topTotal.Content = (topPower1 + topPower2 + topPower3 + topPower4).ToString() + "W";
                lbl_Total.Content = (topPower1 + topPower2 + topPower3 + topPower4 + bottomPower1 + bottomPower2 + bottomPower3 + bottomPower4).ToString() + "W";
            }
        }
        /// <summary>
        /// Same as the top handler but for the bottom total; both rewrite lbl_Total with the same
        /// eight-field sum, so calling either leaves the overall total correct.
        /// </summary>
        private void txt_botttom_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                lbl_bottomTotal.Content = (bottomPower1 + bottomPower2 + bottomPower3 + bottomPower4).ToString() + "W";
                lbl_Total.Content = (topPower1 + topPower2 + topPower3 + topPower4 + bottomPower1 + bottomPower2 + bottomPower3 + bottomPower4).ToString() + "W";
            }
        }
        /// <summary>
        /// Turns the power override on or off by selecting page 2 through register 0x7F and then
        /// writing 1 or 0 to register 0x87 on that page.
        /// </summary>
        private void chk_powerOverride_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PauseMonitor();

                // The page write must come first, since the following write to 0x87 lands on
                // whatever page is selected at that moment.
                I2CWrite(0x7F , 0x02); //Set page = 02

                if (chk_powerOverride.IsChecked.Value)
                    I2CWrite(0x87 ,1);//Register 135
                else
                    I2CWrite(0x87 ,0);
                  
                ResumeMonitor();
            }
            catch (Exception ex)
            {
                // The box goes back to the state the module still holds.
                chk_powerOverride.IsChecked = !chk_powerOverride.IsChecked;
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Checking auto tries both supply settings, measures the supply for the selected module at
        /// each, and keeps the one whose reading is closer to 3.3 V; unchecking reapplies the
        /// manual radio choice and unlocks the radios.
        /// </summary>
        private void chk_autoVCC_Click(object sender, RoutedEventArgs e)
        {

            // An empty selection index of -1 becomes 255 when cast to byte.
            byte index = (byte)cb_modSel_ref.SelectedIndex;
            double diff1 = 0;

            if (chk_autoVCC.IsChecked.Value) //auto checked
            {
                rb_3_5.IsEnabled = false;
                rb_3_3.IsEnabled = false;
                PauseMonitor();
                connection.SetPower(0x1); //power to 3.3V
                // The measurement for each setting is compared with 3.3 in both cases, so the
                // target is a reading near 3.3 V whichever output is selected.
                diff1 = Math.Abs(SuplyVoltageMeasurements(index) - 3.3);

                connection.SetPower(0x2); //power to 3.5V
                double diff2 = Math.Abs(SuplyVoltageMeasurements(index) - 3.3);

                // The 3.5 V setting is still active here, so it stays unless 3.3 V was strictly
                // closer; a tie keeps 3.5 V. For example, readings of 3.25 and 3.31 give 0.05 and
                // 0.01, so 3.5 V stays.
                if (diff1 < diff2)
                    connection.SetPower(0x1); //power to 3.3V

                ResumeMonitor();
            }
            else
            {
                // Called with null arguments to push the current radio choice to the supply before
                // the radios are enabled again.
                rb_modVCC_Checked(null, null);
                rb_3_5.IsEnabled = true;
                rb_3_3.IsEnabled = true;
            }
 
        }

        /// <summary>
        /// Sets the supply to 0x1 when the 3.3 radio is checked and to 0x2 otherwise. The IsLoaded
        /// guard keeps the supply untouched while the radios receive their initial state before the
        /// window has loaded.
        /// </summary>
        private void rb_modVCC_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                PauseMonitor();
                if (rb_3_3.IsChecked.Value)
                {
                    connection.SetPower(0x1);
                }
                else
                {
                    connection.SetPower(0x2);
                }
                ResumeMonitor();
            }
        }

        /// <summary>
        /// When the reference module changes, the auto supply choice is repeated for the new index,
        /// but only while auto is both checked and enabled; otherwise the supply keeps its current
        /// setting.
        /// </summary>
        private void cb_modSel_ref_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            byte index = (byte)cb_modSel_ref.SelectedIndex;
            double diff1 = 0;

            if (chk_autoVCC.IsChecked.Value && chk_autoVCC.IsEnabled)
            {
                PauseMonitor();
                connection.SetPower(0x1); //power to 3.3V
                diff1 = Math.Abs(SuplyVoltageMeasurements(index) - 3.3);

                connection.SetPower(0x2); //power to 3.5V
                double diff2 = Math.Abs(SuplyVoltageMeasurements(index) - 3.3);

                if (diff1 < diff2)
                    connection.SetPower(0x1); //power to 3.3V

                ResumeMonitor();
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Reads one byte from each of the eight positions 0 to 7 and returns an eight-entry array
        /// with 1 where a module is present and 0 where the read returned 0xFF.
        /// </summary>
        private byte[] CheckInsertedModules()
        {
            byte[] result = new byte[8];
            byte[] group = new byte[1];
            for (int clk = 0; clk < 8; clk++)
            {
                group = connection.I2CRead((byte)clk, 0);
                // Any byte other than 0xFF, including 0x00, counts as inserted.
                result[clk] = (group[0] == 0xFF) ? result[clk] = 0 : result[clk] = 1; //0=>notinserted  1=>inserted
            }
            return result;
        }

        #endregion
    }
}
