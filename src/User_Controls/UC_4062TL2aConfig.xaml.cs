/*
 * Drives a WPF panel of clickable "spot" shapes that mirror and change load settings on a device
 * reached through a ConnectionManager over I2C. Button_Click reads page 3 once: the first four
 * bytes become slider values for the PWM spots 1, 3, 5 and 6, and bits 0 to 5 of byte 5 become
 * on/off states for spots 2, 4, 7, 8, 9 and 10. Clicking a PWM spot shows its slider, and pressing
 * Enter on that slider writes the duty byte and hides the slider again. Clicking a switched spot
 * toggles its bit in register 140, and a set is accepted only if reading the register back shows
 * the new value. Two fields hold the top (switched) and bottom (PWM) wattage totals between
 * handlers, and the monitorControl event is raised with true before device traffic and with false
 * after it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime;

namespace QSFP_DD.User_Controls
{
    /// <summary>
    /// Interaction logic for UC_4062TL2aConfig.xaml
    /// </summary>
    public partial class UC_4062TL2aConfig : UserControl
    {
        /// <summary>
        /// Only the constructor taking a ConnectionManager sets this, and the handlers call it
        /// without a null check, so the control must be built through that constructor.
        /// </summary>
        ConnectionManager cn;
		
		/// <summary>
		/// Idle fills restored when a spot reads as off: grayCircle for spots 1, 2 and 4, grayCarre
		/// for spots 3, 6, 7, 9 and 10, and graylosange for spot 5. Spot 8 uses Brushes.Gray
		/// instead.
		/// </summary>
		System.Windows.Media.Color grayCircle = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFBDBDBD");
        System.Windows.Media.Color grayCarre = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF898989");
        System.Windows.Media.Color graylosange = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFA2A2A2");

        /// <summary>
        /// Raised with true before a burst of device calls and with false after it. The null checks
        /// let the control run with no subscriber.
        /// </summary>
        public event monitorControlHandler monitorControl;

        /// <summary>
        /// Built from the three colours in the ConnectionManager constructor, so they stay null
        /// under the parameterless one.
        /// </summary>
        System.Windows.Media.SolidColorBrush myBrushcircle;
        System.Windows.Media.SolidColorBrush myBrushcarre;
        System.Windows.Media.SolidColorBrush myBrushlosange;

        /// <summary>
        /// Mirror bits 0 to 5 of the switch byte, with masks 1, 2, 4, 8, 16 and 32 for s2, s4, s7,
        /// s8, s9 and s10. The click handler reads them to choose between setting and clearing a
        /// bit, and Button_Click resets all of them from the device.
        /// </summary>
        bool isOn_s2 = false;
        bool isOn_s4 = false;
        bool isOn_s7 = false;
        bool isOn_s8 = false;
        bool isOn_s9 = false;
        bool isOn_s10 = false;

        /// <summary>
        /// Top is the sum of the fixed wattages of the switched spots that are on. Bottom is the
        /// sum of the four slider values. The click handler changes top by adding or subtracting,
        /// so it matches the device only after Button_Click has rebuilt it.
        /// </summary>
        double totalPower_top = 0;
        double totalPower_bottom = 0;

        /// <summary>
        /// Loads only the XAML and leaves cn and the brushes null.
        /// </summary>
        public UC_4062TL2aConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshes the whole panel from the device: it selects page 3, reads from address 135,
        /// sets the sliders, labels and fills, and rebuilds both totals from scratch. It does
        /// nothing when not connected.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!cn.IsConnected())
                return;

            if (monitorControl != null)
                monitorControl(true);

            // Replaced by the array I2CRead returns, so the length used below comes from that
            // call.
            byte[] buff = new byte[8];
            // Select page 3
            cn.I2CWrite(127, 3);
            // Read status info
            buff = cn.I2CRead(135);

            // Scales each duty byte to its spot's slider maximum (1.2, 2.0, 1.6 and 2.0). For
            // example, a byte of 128 on spot 1 gives 128/255*1.2 ≈ 0.602. Setting Value here also
            // fires s_spot_pwm_ValueChanged.
            s_spot1_pwm.Value = ((double)buff[0] / 255) * 1.2;
            s_spot3_pwm.Value = ((double)buff[1] / 255) * 2.0;
            s_spot5_pwm.Value = ((double)buff[2] / 255) * 1.6;
            s_spot6_pwm.Value = ((double)buff[3] / 255) * 2.0;

            // The percentage is truncated by the int cast. For example, 128/255*100 = 50.19 shows
            // as "50%", and 255 shows as "100%".
            lb_spot1_pwm.Content = ((int)((double)buff[0] / 255 * 100)).ToString() + "%";
            lb_spot3_pwm.Content = ((int)((double)buff[1] / 255 * 100)).ToString() + "%";
            lb_spot5_pwm.Content = ((int)((double)buff[2] / 255 * 100)).ToString() + "%";
            lb_spot6_pwm.Content = ((int)((double)buff[3] / 255 * 100)).ToString() + "%";

            // Any non-zero duty paints the shape red, and zero restores its idle brush.
            if (s_spot1_pwm.Value != 0)
                rect_spot1_pwm.Fill = Brushes.Red;
            else
                rect_spot1_pwm.Fill = myBrushcircle;

            if (s_spot3_pwm.Value != 0)
                rect_spot3_pwm.Fill = Brushes.Red;
            else
                rect_spot3_pwm.Fill = myBrushcarre;

            if (s_spot5_pwm.Value != 0)
                rect_spot5_pwm.Fill = Brushes.Red;
            else
                rect_spot5_pwm.Fill = myBrushlosange;

            if (s_spot6_pwm.Value != 0)
                rect_spot6_pwm.Fill = Brushes.Red;
            else
                rect_spot6_pwm.Fill = myBrushcarre;

            // The slider values are already on the watt scale, so the bottom total is their plain
            // sum. With all four at maximum it is 1.2+2.0+1.6+2.0 = 6.8.
            totalPower_bottom =
                s_spot1_pwm.Value + s_spot3_pwm.Value + s_spot5_pwm.Value + s_spot6_pwm.Value;

            // Bits 0 to 5 of byte 5 map in order to spots 2, 4, 7, 8, 9 and 10. Byte 4 is not
            // read.
            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT0))
            {
                isOn_s2 = true;
                rect_spot2.Fill = Brushes.Red;
            }
            else
            {
                isOn_s2 = false;
                rect_spot2.Fill = myBrushcircle;
            }

            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT1))
            {
                isOn_s4 = true;
                rect_spot4.Fill = Brushes.Red;
            }
            else
            {
                isOn_s4 = false;
                rect_spot4.Fill = myBrushcircle;
            }

            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT2))
            {
                isOn_s7 = true;
                rect_spot7.Fill = Brushes.Red;
            }
            else
            {
                isOn_s7 = false;
                rect_spot7.Fill = myBrushcarre;
            }

            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT3))
            {
                isOn_s8 = true;
                pol_spot8.Fill = Brushes.Red;
            }
            else
            {
                isOn_s8 = false;
                pol_spot8.Fill = Brushes.Gray;
            }

            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT4))
            {
                isOn_s9 = true;
                rect_spot9.Fill = Brushes.Red;
            }
            else
            {
                isOn_s9 = false;
                rect_spot9.Fill = myBrushcarre;
            }


            if (cn.IsBitSet(buff[5], ConnectionManager.BITS.BIT5))
            {
                isOn_s10 = true;
                rect_spot10.Fill = Brushes.Red;
            }
            else
            {
                isOn_s10 = false;
                rect_spot10.Fill = myBrushcarre;
            }

            // Convert.ToInt16(bool) gives 1 or 0, so each spot adds its fixed wattage only when
            // on. For example, with s2 and s9 on, 1.2 + 4.7 = 5.9.
            totalPower_top = Convert.ToInt16(isOn_s2) * 1.2 +
                Convert.ToInt16(isOn_s4) * 1.2 +
                Convert.ToInt16(isOn_s7) * 2 +
                Convert.ToInt16(isOn_s8) * 2.8 +
                Convert.ToInt16(isOn_s9) * 4.7 +
                Convert.ToInt16(isOn_s10) * 4.7;

            // The "0.00" format always shows two decimals, so 5.9 is displayed as "5.90 W".
            lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";
            lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
            lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";

            if (monitorControl != null)
                monitorControl(false);
        }

        /// <summary>
        /// Shared Checked handler for both radio buttons: argument 1 goes with rb_3_3 and 2 with
        /// the other choice. chk_autoVCC_Click also calls it with null arguments, which is harmless
        /// because neither argument is read.
        /// </summary>
        private void rb_modVCC_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while InitializeComponent applies IsChecked from the XAML, before
            // cn is set. The IsLoaded guard skips those early calls.
            if (IsLoaded)
            {
                if (monitorControl != null)
                    monitorControl(true);

                if (rb_3_3.IsChecked.Value)
                    cn.SetPower(1);
                else
                    cn.SetPower(2);

                if (monitorControl != null)
                    monitorControl(false);
            }
        }

        /// <summary>
        /// When checked, it locks the manual radio buttons and picks a setting automatically. When
        /// unchecked, it re-applies the manual choice and unlocks the radio buttons.
        /// </summary>
        private void chk_autoVCC_Click(object sender, RoutedEventArgs e)
        {
            // With no selection, SelectedIndex is -1, which becomes 255 after the cast in the
            // default unchecked context.
            byte modSel = (byte)cb_modSel_ref.SelectedIndex;
            double val1 = 0, val2 = 0;

            if (chk_autoVCC.IsChecked.Value)
            {
                rb_3_5.IsEnabled = false;
                rb_3_3.IsEnabled = false;

                if (monitorControl != null)
                    monitorControl(true);
                // Tries setting 1, then setting 2, and reads the same value after each. Each
                // reading is divided by 10000 and its distance from 3.3 is kept. For example,
                // readings of 33500 and 32000 give 0.05 and 0.10, so setting 1 is applied again.
                cn.SetPower(1);
                val1 = Math.Abs(((float)cn.ReadXBuffer(modSel, 0x10) / (float)10000) - 3.3);
                cn.SetPower(2);
                val2 = Math.Abs(((float)cn.ReadXBuffer(modSel, 0x10) / (float)10000) - 3.3);

                // Setting 2 is still applied from the second trial, so it stays unless setting 1
                // is strictly closer. On a tie, setting 2 wins.
                if (val1 < val2)
                    cn.SetPower(1);

                if (monitorControl != null)
                    monitorControl(false);
            }
            else
            {
                // Re-applies whichever radio button is checked before enabling the buttons again.
                rb_modVCC_Checked(null, null);
                rb_3_5.IsEnabled = true;
                rb_3_3.IsEnabled = true;
            }
        }

        /// <summary>
        /// Re-runs the automatic choice for the newly selected entry, but only when automatic mode
        /// is both checked and enabled. Otherwise a selection change sends nothing.
        /// </summary>
        private void cb_modSel_ref_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            byte modSel = (byte)cb_modSel_ref.SelectedIndex;
            double val1 = 0, val2 = 0;

            if (chk_autoVCC.IsChecked.Value && chk_autoVCC.IsEnabled)
            {
                if (monitorControl != null)
                    monitorControl(true);

                cn.SetPower(1);
                val1 = Math.Abs(((float)cn.ReadXBuffer(modSel, 0x10) / (float)10000) - 3.3);
                cn.SetPower(2);
                val2 = Math.Abs(((float)cn.ReadXBuffer(modSel, 0x10) / (float)10000) - 3.3);

                if (val1 < val2)
                    cn.SetPower(1);

                if (monitorControl != null)
                    monitorControl(false);
            }
        }

        /// <summary>
        /// Commits a slider to the device only when Enter is pressed. Dragging alone just updates
        /// the label and fill through s_spot_pwm_ValueChanged.
        /// </summary>
        private void s_spot_pwm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!cn.IsConnected())
                return;

            if (e.Key == Key.Return)
            {
                Slider o = sender as Slider;

                if (monitorControl != null)
                    monitorControl(true);

                // Page 3 is selected before the write so the duty registers 135 to 138 are
                // addressed on it.
                cn.I2CWrite(127, 3);

                // Maps each slider to its register, converts the value back to a byte, and hides
                // the slider that the spot click showed. For example, spot 3 at 1.0 gives
                // 1.0/2*255 = 127.5, which the cast truncates to 127.
                switch (o.Name)
                {
                    case "s_spot1_pwm": s_spot1_pwm.Visibility = System.Windows.Visibility.Collapsed;
                        cn.I2CWrite(135, (byte)((s_spot1_pwm.Value / 1.2) * 255));
                        break;
                    case "s_spot3_pwm": s_spot3_pwm.Visibility = System.Windows.Visibility.Collapsed;
                        cn.I2CWrite(136, (byte)((s_spot3_pwm.Value / 2) * 255));
                        break;
                    case "s_spot5_pwm": s_spot5_pwm.Visibility = System.Windows.Visibility.Collapsed;
                        cn.I2CWrite(137, (byte)((s_spot5_pwm.Value / 1.6) * 255));
                        break;
                    case "s_spot6_pwm": s_spot6_pwm.Visibility = System.Windows.Visibility.Collapsed;
                        cn.I2CWrite(138, (byte)((s_spot6_pwm.Value / 2) * 255));
                        break;
                }

                // Rebuilds the bottom total from all four sliders. The module total reuses the
                // stored top total without re-reading the switch bits.
                totalPower_bottom =
                    s_spot1_pwm.Value + s_spot3_pwm.Value + s_spot5_pwm.Value + s_spot6_pwm.Value;
                lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
                lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";

                if (monitorControl != null)
                    monitorControl(false);
            }
        }

        /// <summary>
        /// The constructor the handlers depend on: it stores the connection and creates the idle
        /// brushes after the XAML has loaded.
        /// </summary>
        public UC_4062TL2aConfig(ConnectionManager conManager)
        {
            this.InitializeComponent();
            cn = conManager;
            myBrushcircle = new SolidColorBrush(grayCircle);
            myBrushcarre = new SolidColorBrush(grayCarre);
            myBrushlosange = new SolidColorBrush(graylosange);
        }

        /// <summary>
        /// Hover-out for every spot shape: it removes the outline that R_MouseEnter draws.
        /// </summary>
        private void R_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            try
            {
                // For a Polygon sender, "as Rectangle" gives null and reading Name throws a
                // NullReferenceException, which moves control to the catch branch.
                switch (((sender as Rectangle).Name))
                {
                    case "rect_spot1_pwm": this.rect_spot1_pwm.StrokeThickness = 0; break;
                    case "rect_spot2": this.rect_spot2.StrokeThickness = 0; break;
                    case "rect_spot3_pwm": this.rect_spot3_pwm.StrokeThickness = 0; break;
                    case "rect_spot4": this.rect_spot4.StrokeThickness = 0; break;
                    case "rect_spot5_pwm": this.rect_spot5_pwm.StrokeThickness = 0; break;
                    case "rect_spot6_pwm": this.rect_spot6_pwm.StrokeThickness = 0; break;
                    case "rect_spot7": this.rect_spot7.StrokeThickness = 0; break;
                    case "rect_spot9": this.rect_spot9.StrokeThickness = 0; break;
                    case "rect_spot10": this.rect_spot10.StrokeThickness = 0; break;
                }
            }
            catch (Exception) //Si l'objet n'est pas un Rectangle c'est que c'est le spot 8
            {
                // Only pol_spot8 is handled here. Any other non-Rectangle sender is ignored.
                if ((sender as Polygon).Name == "pol_spot8") this.pol_spot8.StrokeThickness = 0;
            }
        }

        /// <summary>
        /// Hover-in counterpart of R_MouseLeave: it sets a 1-pixel outline, using the same
        /// Rectangle-then-Polygon dispatch.
        /// </summary>
        private void R_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            try
            {
                switch (((sender as Rectangle).Name))
                {
                    case "rect_spot1_pwm": this.rect_spot1_pwm.StrokeThickness = 1; break;
                    case "rect_spot2": this.rect_spot2.StrokeThickness = 1; break;
                    case "rect_spot3_pwm": this.rect_spot3_pwm.StrokeThickness = 1; break;
                    case "rect_spot4": this.rect_spot4.StrokeThickness = 1; break;
                    case "rect_spot5_pwm": this.rect_spot5_pwm.StrokeThickness = 1; break;
                    case "rect_spot6_pwm": this.rect_spot6_pwm.StrokeThickness = 1; break;
                    case "rect_spot7": this.rect_spot7.StrokeThickness = 1; break;
                    case "rect_spot9": this.rect_spot9.StrokeThickness = 1; break;
                    case "rect_spot10": this.rect_spot10.StrokeThickness = 1; break;
                }
            }
            catch (Exception) //Si l'objet n'est pas un Rectangle c'est que c'est le spot 8
            {
                if ((sender as Polygon).Name == "pol_spot8") this.pol_spot8.StrokeThickness = 1;
            }
        }

        /// <summary>
        /// Handles a click on any spot. PWM spots only reveal their slider. Switched spots toggle
        /// their bit in register 140 on page 3 and then adjust the top total. The labels are
        /// refreshed afterwards in every case.
        /// </summary>
        private void rect_spot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Replaced by the I2CRead result in every branch that uses it.
            byte[] buff = new byte[1];

            if (!cn.IsConnected())
                return;

            if (monitorControl != null)
                monitorControl(true);
            
            try
            {
                Rectangle r = sender as Rectangle;

                switch (r.Name)
                {
                    // No device access happens here. The value is written later by
                    // s_spot_pwm_KeyDown when Enter is pressed.
                    case "rect_spot1_pwm": s_spot1_pwm.Visibility = System.Windows.Visibility.Visible; break;
                    // Each switched spot follows the same sequence: select page 3, read register
                    // 140, then either set or clear that spot's bit.
                    case "rect_spot2":
                        cn.I2CWrite(127, 3);
                        buff = cn.I2CRead(140);
                        if (!isOn_s2)
                        {
                            // ORs in bit 0 and writes back the whole byte, which keeps the other
                            // spots' bits as read.
                            buff[0] = (Byte)(buff[0] | (byte)(1));
                            cn.I2CWrite(140, buff[0]);
                            // The set counts only if the device returns exactly the written byte.
                            // For example, 0x10 | 1 = 0x11 must read back as 0x11. On a mismatch,
                            // the flag, fill and total stay unchanged and the warning is shown.
                            if (cn.I2CRead(140)[0] == buff[0])
                            {
                                isOn_s2 = true;
                                rect_spot2.Fill = Brushes.Red;
                                totalPower_top += 1.2;
                            }
                            else
                            {
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            // Clearing uses the inverse mask, 254 for bit 0, and updates the flag,
                            // fill and total without reading the register back.
                            isOn_s2 = false;
                            rect_spot2.Fill = myBrushcircle;
                            buff[0] = (Byte)(buff[0] & (byte)254);
                            cn.I2CWrite(140, buff[0]);
                            totalPower_top -= 1.2;
                        }
                        break;
                    case "rect_spot3_pwm": s_spot3_pwm.Visibility = System.Windows.Visibility.Visible; break;
                    // Same sequence for spot 4, with bit 1: set with 2 and clear with 253. It adds
                    // or removes 1.2.
                    case "rect_spot4":
                        cn.I2CWrite(127, 3);
                        buff = cn.I2CRead(140);
                        if (!isOn_s4)
                        {
                            buff[0] = (Byte)(buff[0] | (byte)(2));
                            cn.I2CWrite(140, buff[0]);
                            if (cn.I2CRead(140)[0] == buff[0])
                            {
                                isOn_s4 = true;
                                rect_spot4.Fill = Brushes.Red;
                                totalPower_top += 1.2;
                            }
                            else
                            {
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            isOn_s4 = false;
                            rect_spot4.Fill = myBrushcircle;
                            buff[0] = (Byte)(buff[0] & (byte)253);
                            cn.I2CWrite(140, buff[0]);
                            totalPower_top -= 1.2;
                        }
                        break;
                    case "rect_spot5_pwm": s_spot5_pwm.Visibility = System.Windows.Visibility.Visible; break;
                    case "rect_spot6_pwm": s_spot6_pwm.Visibility = System.Windows.Visibility.Visible; break;
                    // Same sequence for spot 7, with bit 2: set with 4 and clear with 251. It adds
                    // or removes 2.
                    case "rect_spot7":
                        cn.I2CWrite(127, 3);
                        buff = cn.I2CRead(140);
                        if (!isOn_s7)
                        {
                            buff[0] = (Byte)(buff[0] | (byte)(4));
                            cn.I2CWrite(140, buff[0]);
                            if (cn.I2CRead(140)[0] == buff[0])
                            {
                                isOn_s7 = true;
                                rect_spot7.Fill = Brushes.Red;
                                totalPower_top += 2;
                            }
                            else
                            {
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            isOn_s7 = false;
                            rect_spot7.Fill = myBrushcarre;
                            buff[0] = (Byte)(buff[0] & (byte)251);
                            cn.I2CWrite(140, buff[0]);
                            totalPower_top -= 2;
                        }
                        break;
                    // Same sequence for spot 9, with bit 4: set with 16 and clear with 239. It
                    // adds or removes 4.7.
                    case "rect_spot9":
                        cn.I2CWrite(127, 3);
                        buff = cn.I2CRead(140);
                        if (!isOn_s9)
                        {
                            buff[0] = (Byte)(buff[0] | (byte)(16));
                            cn.I2CWrite(140, buff[0]);
                            if (cn.I2CRead(140)[0] == buff[0])
                            {
                                isOn_s9 = true;
                                rect_spot9.Fill = Brushes.Red;
                                totalPower_top += 4.7;
                            }
                            else
                            {
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            isOn_s9 = false;
                            rect_spot9.Fill = myBrushcarre;
                            buff[0] = (Byte)(buff[0] & (byte)239);
                            cn.I2CWrite(140, buff[0]);
                            totalPower_top -= 4.7;
                        }
                        break;
                    // Same sequence for spot 10, with bit 5: set with 32 and clear with 223. It
                    // adds or removes 4.7.
                    case "rect_spot10":
                        cn.I2CWrite(127, 3);
                        buff = cn.I2CRead(140);
                        if (!isOn_s10)
                        {
                            buff[0] = (Byte)(buff[0] | (byte)(32));
                            cn.I2CWrite(140, buff[0]);
                            if (cn.I2CRead(140)[0] == buff[0])
                            {
                                isOn_s10 = true;
                                rect_spot10.Fill = Brushes.Red;
                                totalPower_top += 4.7;
                            }
                            else
                            {
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                        else
                        {
                            isOn_s10 = false;
                            rect_spot10.Fill = myBrushcarre;
                            buff[0] = (Byte)(buff[0] & (byte)223);
                            cn.I2CWrite(140, buff[0]);
                            totalPower_top -= 4.7;
                        }
                        break;
                }
            }
            catch (Exception) //Si l'objet n'est pas un Rectangle c'est que c'est le spot 8
            {
                // Spot 8 is a Polygon, so it reaches this branch the same way as in the hover
                // handlers. It uses bit 3 (set 8, clear 247) and a wattage of 2.8.
                if ((sender as Polygon).Name == "pol_spot8")
                {
                    cn.I2CWrite(127, 3);
                    buff = cn.I2CRead(140);
                    if (!isOn_s8)
                    {
                        buff[0] = (Byte)(buff[0] | (byte)(8));
                        cn.I2CWrite(140, buff[0]);
                        if (cn.I2CRead(140)[0] == buff[0])
                        {
                            isOn_s8 = true;
                            pol_spot8.Fill = Brushes.Red;
                            totalPower_top += 2.8;
                        }
                        else
                        {
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", (MessageBoxButton)MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        isOn_s8 = false;
                        pol_spot8.Fill = Brushes.Gray;
                        buff[0] = (Byte)(buff[0] & (byte)247);
                        cn.I2CWrite(140, buff[0]);
                        totalPower_top -= 2.8;
                    }
                }
            }
            // Runs after every case, including the slider-showing ones, so the labels always
            // reflect the stored totals.
            lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
            lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
            lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";

            if (monitorControl != null)
                monitorControl(false);
        }

        /// <summary>
        /// Keeps a PWM spot's percentage label and fill in step with its slider while dragging. It
        /// writes nothing to the device and does nothing while disconnected.
        /// </summary>
        private void s_spot_pwm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!cn.IsConnected())
                return;

            switch ((sender as Slider).Name)
            {
                case "s_spot1_pwm":
                    // The percentage is the value divided by the slider's maximum. For example,
                    // spot 3 at 1.0 gives 1.0/2*100 = "50%". This matches the byte-based
                    // percentage in Button_Click.
                    lb_spot1_pwm.Content = ((int)((s_spot1_pwm.Value / 1.2) * 100)).ToString() + "%";

                    // Red for any non-zero value, using the same idle brushes as in Button_Click
                    // otherwise.
                    if (s_spot1_pwm.Value != 0)
                        rect_spot1_pwm.Fill = Brushes.Red;
                    else
                        rect_spot1_pwm.Fill = myBrushcircle;

                    break;
                case "s_spot3_pwm":
                    lb_spot3_pwm.Content = ((int)((s_spot3_pwm.Value / 2) * 100)).ToString() + "%";

                    if (s_spot3_pwm.Value != 0)
                        rect_spot3_pwm.Fill = Brushes.Red;
                    else
                        rect_spot3_pwm.Fill = myBrushcarre;

                    break;
                case "s_spot5_pwm":
                    lb_spot5_pwm.Content = ((int)((s_spot5_pwm.Value / 1.6) * 100)).ToString() + "%";

                    if (s_spot5_pwm.Value != 0)
                        rect_spot5_pwm.Fill = Brushes.Red;
                    else
                        rect_spot5_pwm.Fill = myBrushlosange;

                    break;
                case "s_spot6_pwm":
                    lb_spot6_pwm.Content = ((int)((s_spot6_pwm.Value / 2) * 100)).ToString() + "%";

                    if (s_spot6_pwm.Value != 0)
                        rect_spot6_pwm.Fill = Brushes.Red;
                    else
                        rect_spot6_pwm.Fill = myBrushcarre;

                    break;
            }
        }
    }
}
