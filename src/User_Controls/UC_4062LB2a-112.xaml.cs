/*
 * Shows a module's power spots as clickable shapes, reads and writes their on/off and PWM state
 * over I2C through the shared ConnectionManager, and keeps running wattage totals for the top
 * side, the bottom side and the whole module. Button_Click loads every spot state from the device
 * into the isOn flags and both totals. The click, key and slider handlers then change one spot at
 * a time and adjust the totals incrementally. Supply selection goes through cn.SetPower, either
 * from the radio buttons or by automatically comparing two settings. Each device exchange is
 * bracketed by raising monitorControl with true and then false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QSFP_DD.User_Controls
{
    /// <summary>
    /// Interaction logic for UC_4062LB2a-112.xaml
    /// </summary>
    public partial class UC_4062LB2a_112 : UserControl
    {
        /// <summary>
        /// Supplied by the host and used for every register access, bit test and supply change;
        /// each handler that checks IsConnected returns early without touching the device when it
        /// is false.
        /// </summary>
        private ConnectionManager cn;
        /// <summary>
        /// Built once in the constructor from the three gray colors below and used as the "off"
        /// fills: myBrushcircle for spot5_pwm, myBrushlosange for spot1, myBrushcarre for spots 2,
        /// 4, 7, 8, 9, 10 and 11. Spots 3 and 6 use Brushes.Gray instead.
        /// </summary>
        SolidColorBrush myBrushcircle;
        SolidColorBrush myBrushcarre;
        SolidColorBrush myBrushlosange;
        Color grayCircle = (Color)ColorConverter.ConvertFromString("#FFBDBDBD");
        Color grayCarre = (Color)ColorConverter.ConvertFromString("#FF898989");
        Color graylosange = (Color)ColorConverter.ConvertFromString("#FFA2A2A2");

        /// <summary>
        /// Local copies of the device's spot bits. The toggle handler decides between switching on
        /// and switching off from these flags, not from the register, so they only match the
        /// hardware after Button_Click has read it. Before that they are all false, and every click
        /// first tries to switch a spot on.
        /// </summary>
        bool isOn_s1;
        bool isOn_s2;
        bool isOn_s3;
        bool isOn_s4;
        bool isOn_s6;
        bool isOn_s7;
        bool isOn_s8;
        bool isOn_s9;
        bool isOn_s10;
        bool isOn_s11;
        /// <summary>
        /// Running sums in watts, shown with two decimals. Button_Click and the PWM Enter handler
        /// recompute them from scratch. Spot clicks only add or subtract one spot's weight.
        /// </summary>
        double totalPower_top;
        double totalPower_bottom;

        /// <summary>
        /// The brushes are created here rather than in the field initializers because a field
        /// initializer cannot refer to the instance color fields above.
        /// </summary>
        public UC_4062LB2a_112(ConnectionManager conManager)
        {
            InitializeComponent();
            cn = conManager;
            myBrushcircle = new SolidColorBrush(grayCircle);
            myBrushcarre = new SolidColorBrush(grayCarre);
            myBrushlosange = new SolidColorBrush(graylosange);
        }
        /// <summary>
        /// Raised with true before a device exchange and with false after it. The raise-with-false
        /// is also sent on the failure path of Button_Click, and the toggle handler sends it after
        /// its catch. Subscribers are optional, so every raise is guarded by a null check.
        /// </summary>
        public event monitorControlHandler monitorControl;

        /// <summary>
        /// Reads the whole spot state from the device and redraws every shape and total. The byte
        /// at 0x87 is the PWM duty. The next two bytes hold the on/off bits, in the same layout the
        /// toggle handler writes at 0x88 and 0x89.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!cn.IsConnected()) return;
            if (monitorControl != null)
                monitorControl(true);
            try
            {
                byte[] data = new byte[8];
                // The write of 0x03 to register 0x7F comes before every access to 0x87–0x89 in
                // this control. The read result replaces the 8-byte array, and indexes 0 to 2 are
                // used from it.
                cn.I2CWrite(0x7F, 0x03);
                data = cn.I2CRead(0x87);
                // Maps the duty byte 0–255 onto the slider range 0–1.19. For example, 128 gives
                // 128/255*1.19 ≈ 0.597, and 255 gives 1.19. The slider value is added as is to the
                // bottom total.
                s_spot5_pwm.Value = ((double)data[0] / 255) * 1.19;
                // Truncates to a whole percent: 128 gives (int)50.19 = 50%. The ValueChanged
                // handler computes the same figure from the slider value.
                lb_spot5_pwm.Content = ((int)((double)data[0] / 255 * 100)).ToString() + "%";

                if (s_spot5_pwm.Value != 0) spot5_pwm.Fill = Brushes.Red;
                else spot5_pwm.Fill = myBrushcircle;

                // The bits of data[1] map in order BIT0..BIT7 to spots 1, 2, 3, 4, 6, 7, 8 and 9;
                // spot 5 has no bit because it is driven by the PWM byte instead.
                isOn_s1 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT0);
                spot1.Fill = isOn_s1 ? Brushes.Red : myBrushlosange;
                isOn_s2 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT1);
                spot2.Fill = isOn_s2 ? Brushes.Red : myBrushcarre;
                isOn_s3 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT2);
                spot3.Fill = isOn_s3 ? Brushes.Red : Brushes.Gray;
                isOn_s4 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT3);
                spot4.Fill = isOn_s4 ? Brushes.Red : myBrushcarre;
                isOn_s6 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT4);
                spot6.Fill = isOn_s6 ? Brushes.Red : Brushes.Gray;
                isOn_s7 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT5);
                spot7.Fill = isOn_s7 ? Brushes.Red : myBrushcarre;
                isOn_s8 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT6);
                spot8.Fill = isOn_s8 ? Brushes.Red : myBrushcarre;
                isOn_s9 = cn.IsBitSet(data[1], ConnectionManager.BITS.BIT7);
                spot9.Fill = isOn_s9 ? Brushes.Red : myBrushcarre;
                // data[2] supplies only BIT0 for spot 10 and BIT1 for spot 11; its other bits are
                // ignored.
                isOn_s10 = cn.IsBitSet(data[2], ConnectionManager.BITS.BIT0);
                spot10.Fill = isOn_s10 ? Brushes.Red : myBrushcarre;
                isOn_s11 = cn.IsBitSet(data[2], ConnectionManager.BITS.BIT1);
                spot11.Fill = isOn_s11 ? Brushes.Red : myBrushcarre;

                // Each flag becomes 0 or 1 through Convert.ToInt16 and multiplies a fixed per-spot
                // weight. Example: a slider at 0.597 with spots 1 and 3 on gives 0.597 + 1.43 +
                // 1.31 = 3.337, shown as "3.34 W".
                totalPower_bottom = s_spot5_pwm.Value + Convert.ToInt16(isOn_s1) * 1.43 + Convert.ToInt16(isOn_s3) * 1.31 + Convert.ToInt16(isOn_s6) * 1.31;

                // Example: with only spots 2 and 9 on, the top total is 1.98 + 7.17 = 9.15. The
                // per-spot weights here must match the ones the toggle handler adds and subtracts,
                // or the incremental totals drift from this full recalculation.
                totalPower_top = Convert.ToInt16(isOn_s2) * 1.98 +
                                   Convert.ToInt16(isOn_s4) * 1.98 +
                                   Convert.ToInt16(isOn_s7) * 1.98 +
                                   Convert.ToInt16(isOn_s11) * 1.98 +
                                   Convert.ToInt16(isOn_s8) * 2.49 +
                                   Convert.ToInt16(isOn_s9) * 7.17 +
                                   Convert.ToInt16(isOn_s10) * 7.17;

                lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";
                lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
                lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
                if (monitorControl != null)
                    monitorControl(false);
            }
            catch (Exception ex)
            {
                // The host resumes its traffic and the user is told the read did not complete.
                if (monitorControl != null)
                    monitorControl(false);
                MessageBox.Show(ex.Message, "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// When checked, the radio buttons are disabled and the supply setting is chosen
        /// automatically for the selected reference index. When unchecked, the current radio choice
        /// is applied again and the radio buttons are enabled again.
        /// </summary>
        private void chk_autoVCC_Click(object sender, RoutedEventArgs e)
        {
            // The combo box index is cast straight to a byte and passed to ReadXBuffer. With no
            // selection, −1 wraps to 255.
            byte index = (byte)cb_modSel_ref.SelectedIndex;
            double x = 0;
            double y = 0;
            if (chk_autoVCC.IsChecked.Value)
            {
                rb_3_5.IsEnabled = false;
                rb_3_3.IsEnabled = false;

                if (monitorControl != null)
                    monitorControl(true);

                // Tries setting 1 and then setting 2, reading the same buffer after each, scaling
                // the reading by 1/10000 and taking its distance from 3.3. Example: readings of
                // 33100 and 34500 give distances of 0.01 and 0.15, so setting 1 is restored.
                cn.SetPower(1);
                x = Math.Abs(cn.ReadXBuffer(index, 16) / 10000f - 3.3);
                cn.SetPower(2);
                y = Math.Abs(cn.ReadXBuffer(index, 16) / 10000f - 3.3);

                // Only a strictly smaller distance switches back to setting 1. On a tie, or when
                // setting 2 is closer, the device is left on setting 2, the last one applied.
                if (x < y)
                    cn.SetPower(1);
                if (monitorControl != null)
                    monitorControl(false);
                // Returning here skips re-enabling the radio buttons, which stay disabled while
                // automatic selection is on.
                return;
            }
            // Called with null arguments only to reuse its SetPower choice; that method ignores
            // both parameters.
            rb_modVCC_Checked(null, null);
            rb_3_3.IsEnabled = true;
            rb_3_5.IsEnabled = true;
        }
        /// <summary>
        /// Changing the reference module reruns the same two-setting comparison, but only while
        /// automatic selection is both checked and enabled. Otherwise nothing is sent to the
        /// device.
        /// </summary>
        private void cb_modSel_ref_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            byte index = (byte)cb_modSel_ref.SelectedIndex;
           double x = 0;
            double y =0;

            if (chk_autoVCC.IsChecked.Value && chk_autoVCC.IsEnabled)
            {
                if (monitorControl != null)
                    monitorControl(true);

                cn.SetPower(1);
                x = Math.Abs(cn.ReadXBuffer(index, 16) / 10000f - 3.3);
                cn.SetPower(2);
                y = Math.Abs(cn.ReadXBuffer(index, 16) / 10000f - 3.3);

                if (x < y)
                    cn.SetPower(1);

                if (monitorControl != null)
                    monitorControl(false);
            }
        }
        /// <summary>
        /// Hover feedback for the spot shapes: the outline is removed on leave and set to 1 on
        /// enter. A sender that is not a Shape is ignored.
        /// </summary>
        private void R_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            try
            {
                Shape r = sender as Shape;
                if (r != null)
                    r.StrokeThickness = 0;
            }
            catch (Exception)
            {

            }
        }

        private void R_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            try
            {
                Shape r = sender as Shape;
                if (r != null)
                    r.StrokeThickness = 1;
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Toggles one spot named by the clicked shape. It reads the register, sets or clears that
        /// spot's bit, and writes the register back, so the other spots in the same byte keep their
        /// state. Switching on is confirmed by a readback; switching off is written without
        /// checking. The labels are refreshed after the switch even if the exchange threw.
        /// </summary>
        private void spot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!cn.IsConnected()) return;
            if (monitorControl != null)
                monitorControl(true);
            byte[] _usbBuffer = new byte[1];
            try
            {
                // A sender that is not a Shape leaves spot null, so reading its Name throws, and
                // the catch below shows the exception message.
                Shape spot = sender as Shape;

                switch (spot.Name)
                {
                    case "spot1":
                        cn.I2CWrite(0x7F, 0x03);
                        // I2CRead replaces the one-byte array. Only element 0 is modified and
                        // written back, so other bits read from the register are preserved.
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s1)
                        {
                            _usbBuffer[0] |= 0x01;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            // If the device does not hold the new value on readback, the flag,
                            // fill and total stay unchanged and the power-limit message is shown.
                            // Spots are accepted only as the device keeps them.
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s1 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_bottom = totalPower_bottom + 1.43;
                            }
                            else
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        else
                        {
                            // The off path updates the flag, fill and total before the write,
                            // without a readback. If the write throws, the local state already
                            // shows the spot as off.
                            isOn_s1 = false;
                            spot.Fill = myBrushlosange;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x01));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_bottom = totalPower_bottom - 1.43;
                        }
                        break;

                    case "spot2":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s2)
                        {
                            _usbBuffer[0] |= 0x02;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s2 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 1.98;
                            }
                            else
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s2 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x02));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 1.98;
                        }
                        break;

                    case "spot3":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s3)
                        {
                            _usbBuffer[0] |= 0x04;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s3 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_bottom = totalPower_bottom + 1.31;
                            }
                            else
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s3 = false;
                            spot.Fill = Brushes.Gray;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x04));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_bottom = totalPower_bottom - 1.31;
                        }
                        break;
                    case "spot4":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s4)
                        {
                            _usbBuffer[0] |= 0x08;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s4 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 1.98;
                            }
                            else
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s4 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x08));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 1.98;
                        }
                        break;
                    // spot5_pwm has no on/off bit; clicking it only shows the slider, and the
                    // value is sent when Enter is pressed in s_spot_pwm_KeyDown.
                    case "spot5_pwm":
                        s_spot5_pwm.Visibility = Visibility.Visible;
                        break;
                    case "spot6":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s6)
                        {
                            _usbBuffer[0] |= 0x10;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s6 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_bottom = totalPower_bottom + 1.31;
                            }
                            else
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s6 = false;
                            spot.Fill = Brushes.Gray;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x10));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_bottom = totalPower_bottom - 1.31;
                        }
                        break;
                    case "spot7":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s7)
                        {
                            _usbBuffer[0] |= 0x20;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s7 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 1.98;
                            }
                            else
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s7 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x20));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 1.98;
                        }
                        break;
                    case "spot8":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s8)
                        {
                            _usbBuffer[0] |= 0x40;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s8 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 2.49;
                            }
                            else
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s8 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x40));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 2.49;
                        }
                        break;
                    case "spot9":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x88);
                        if (!isOn_s9)
                        {
                            _usbBuffer[0] |= 0x80;
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            if (cn.I2CRead(0x88)[0] == _usbBuffer[0])
                            {
                                isOn_s9 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 7.17;
                            }
                            else
                                MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s9 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x80));
                            cn.I2CWrite(0x88, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 7.17;
                        }
                        break;
                    // Spots 10 and 11 use register 0x89 with bits 0x01 and 0x02, matching data[2]
                    // in Button_Click. All other toggled spots use 0x88.
                    case "spot10":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x89);
                        if (!isOn_s10)
                        {
                            _usbBuffer[0] |= 0x01;
                            cn.I2CWrite(0x89, _usbBuffer[0]);
                            if (cn.I2CRead(0x89)[0] == _usbBuffer[0])
                            {
                                isOn_s10 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 7.17;
                            }
                            else
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s10 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x01));
                            cn.I2CWrite(0x89, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 7.17;
                        }
                        break;
                    case "spot11":
                        cn.I2CWrite(0x7F, 0x03);
                        _usbBuffer = cn.I2CRead(0x89);
                        if (!isOn_s11)
                        {
                            _usbBuffer[0] |= 0x02;
                            cn.I2CWrite(0x89, _usbBuffer[0]);
                            if (cn.I2CRead(0x89)[0] == _usbBuffer[0])
                            {
                                isOn_s11 = true;
                                spot.Fill = Brushes.Red;
                                totalPower_top = totalPower_top + 1.98;
                            }
                            else
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            isOn_s11 = false;
                            spot.Fill = myBrushcarre;
                            _usbBuffer[0] = (Byte)(_usbBuffer[0] & (~0x02));
                            cn.I2CWrite(0x89, _usbBuffer[0]);
                            totalPower_top = totalPower_top - 1.98;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // These label updates run after the catch, so they show the totals as they stand even
            // when the exchange failed part-way.
            lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
            lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
            lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";

            if (monitorControl != null)
                monitorControl(false);
        }
        /// <summary>
        /// Only the Enter key commits the slider. It writes the inverse of the read scaling to
        /// 0x87, hides the slider, rebuilds the bottom total from the flags, and leaves the top
        /// total as it is.
        /// </summary>
        private void s_spot_pwm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!cn.IsConnected()) return;
            if (e.Key == Key.Return)
            {
                if (monitorControl != null)
                    monitorControl(true);
                cn.I2CWrite(0x7F, 0x03);
                // The cast truncates. A slider at 0.595 gives 0.595/1.19*255 = 127.5, so 127 is
                // written, and a later Button_Click shows 127/255*1.19 ≈ 0.593.
                cn.I2CWrite(0x87, (byte)((s_spot5_pwm.Value / 1.19) * 255));
                s_spot5_pwm.Visibility = Visibility.Collapsed;
                totalPower_bottom = s_spot5_pwm.Value + Convert.ToInt16(isOn_s1) * 1.43 + Convert.ToInt16(isOn_s3) * 1.31 + Convert.ToInt16(isOn_s6) * 1.31;

                lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
                lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";
                if (monitorControl != null)
                    monitorControl(false);
            }
        }
        /// <summary>
        /// Updates the percentage and the fill as the slider moves, including when Button_Click
        /// sets the value. Nothing is written to the device here. While disconnected the slider
        /// moves but the label and fill do not follow.
        /// </summary>
        private void s_spot_pwm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!cn.IsConnected()) return;
            lb_spot5_pwm.Content = ((int)(s_spot5_pwm.Value / 1.19 * 100)).ToString() + "%";
            spot5_pwm.Fill = s_spot5_pwm.Value != 0 ? Brushes.Red : myBrushcircle;
        }

        /// <summary>
        /// rb_3_3 selects setting 1, and any other checked state selects setting 2.
        /// chk_autoVCC_Click also calls this method to re-apply the manual choice.
        /// </summary>
        private void rb_modVCC_Checked(object sender, RoutedEventArgs e)
        {
            // Checked events can fire while InitializeComponent applies the XAML defaults, before
            // the control is loaded. The IsLoaded guard keeps those events from sending a supply
            // change.
            if (this.IsLoaded)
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
    }
}
