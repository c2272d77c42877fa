/*
 * Shows and sets the on/off state and power of a set of spots on a module over I2C, along with the
 * module supply voltage choice. The Read button fetches the PWM byte and the on/off bits from bank
 * 3. It colours each spot shape, caches each state in the isOn flags and recomputes the top and
 * bottom watt totals from scratch. Clicking a spot flips one bit with a read-modify-write and
 * adjusts the cached totals by that spot's value, so the labels stay right only while the flags
 * match the hardware; pressing Read again brings them back in line. The voltage handlers apply
 * setting 1 or 2, or whichever of the two measures closer to 3.3 V.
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
    /// Logique d'interaction pour UC_4062LB2a_112_40w.xaml
    /// </summary>
    public partial class UC_4062LB2a_112_40w : UserControl
    {
        /// <summary>
        /// Raised with true before a block of I2C or supply calls and with false after it, so
        /// listeners see a pair around each hardware access.
        /// </summary>
        public event monitorControlHandler monitorControl;

        /// <summary>
        /// Off-state colours. The constructor turns them into brushes that cleared spots return to,
        /// one per shape kind.
        /// </summary>
        private Color grayCircle = (Color)ColorConverter.ConvertFromString("#FFBDBDBD"); // Gray
        private Color grayCarre = (Color)ColorConverter.ConvertFromString("#FF898989"); // DarkGray
        private Color graylosange = (Color)ColorConverter.ConvertFromString("#FFA2A2A2");  // Gray Light 

        /// <summary>
        /// Assigned once by the constructor. No handler checks it for null.
        /// </summary>
        public ConnectionManager Connection; // connection manager object 

        /// <summary>
        /// Shared by the Read button and the click handler so both paint an off spot the same way.
        /// spot3 and spot6 use Brushes.Gray instead.
        /// </summary>
        private SolidColorBrush myBrushcircle;
        private SolidColorBrush myBrushcarre;
        private SolidColorBrush myBrushlosange;

        #region Variables globales
        /// <summary>
        /// Cached on/off state per spot, written by Button_Click from the hardware and by the click
        /// handler after each toggle. There is no s5 flag because spot5 is driven by the PWM slider
        /// rather than an on/off bit.
        /// </summary>
        bool isOn_s1 , isOn_s2 , isOn_s3 , isOn_s4 , isOn_s6 , isOn_s7 , isOn_s8 , isOn_s9 , isOn_s10 ,isOn_s11 ;
        /// <summary>
        /// Running watt totals. Button_Click recomputes both from scratch, spot clicks add or
        /// subtract one spot's value, and the Return key rebuilds only the bottom total.
        /// </summary>
        double totalPower_top, totalPower_bottom; // Variable globale pour le total de puissance 
        #endregion

        
      
        #region Constructeur

        /// <summary>
        /// Constructeur de la classe gérant la partie QSFP-DD SI de l'application
        /// </summary>
        public UC_4062LB2a_112_40w(ConnectionManager conManager)
        {
            InitializeComponent();
            // Connection is set only after InitializeComponent, so a handler run during it would
            // still see null; rb_modVCC_Checked skips its work until IsLoaded for that reason.
            Connection = conManager;

            myBrushcircle = new SolidColorBrush(grayCircle);
            myBrushcarre = new SolidColorBrush(grayCarre);
            myBrushlosange = new SolidColorBrush(graylosange);
        }
        #endregion

        #region events 
        #region button

        /// <summary>
        /// Click sur le bouton read pour mettre à jour les spots, affichage totalPower et Power
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Returns before monitorControl(true), so a disconnected click raises neither half of
            // the pair.
            if (!Connection.IsConnected()) { return; }

            monitorControl?.Invoke(true);

            try
            {
                // The read below replaces this array. Bytes 0 to 2 are then indexed, so a shorter
                // reply throws IndexOutOfRangeException, which the catch shows.
                byte[] byteData = new byte[8];

                // The bank is selected before every register access in this class, so a bank
                // switched elsewhere does not redirect these reads and writes.
                Connection.I2CWrite(0x7F, 0x03); // bank3

                byteData = Connection.I2CRead(0x87); // spot5_PWM
                // Scales the PWM byte linearly onto 0 to 1.19 W. For a byte of 128, 128/255*1.19
                // gives about 0.597 W, and the label below shows (int)50.196, that is 50%.
                s_spot5_pwm.Value = (byteData[0] / 255.0) * 1.19; // convert byte to W
                lb_spot5_pwm.Content = (((int)((byteData[0] /255.0) * 100)).ToString() + "%"); // affiche la valeur en %

                if (s_spot5_pwm.Value != 0)
                { spot5_pwm.Fill = Brushes.Red; }
                else
                { spot5_pwm.Fill = myBrushcircle; }

                // Byte 1 bits 0 to 7 map to spots 1, 2, 3, 4, 6, 7, 8 and 9, and byte 2 bits 0 and
                // 1 map to spots 10 and 11. These are the same bit positions the click handler
                // sets at 0x88 and 0x89.
                isOn_s1 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT0);
                if (isOn_s1) { spot1.Fill = Brushes.Red; }
                else { spot1.Fill = myBrushlosange; }

                isOn_s2 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT1);
                if (isOn_s2) { spot2.Fill = Brushes.Red; }
                else { spot2.Fill = myBrushcarre; } 

                isOn_s3 =  Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT2);
                // The off colour chosen here for each spot must match the one
                // spot_PreviewMouseLeftButtonUp uses when clearing it.
                if (isOn_s3) { spot3.Fill = Brushes.Red; }
                else { spot3.Fill = Brushes.Gray; }

                isOn_s4 =  Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT3);
                if (isOn_s4) { spot4.Fill = Brushes.Red; }
                else { spot4.Fill = myBrushcarre; }

                isOn_s6 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT4);
                if (isOn_s6) { spot6.Fill = Brushes.Red; }
                else { spot6.Fill = Brushes.Gray; }


                isOn_s7 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT5);
                if (isOn_s7) { spot7.Fill = Brushes.Red; }
                else { spot7.Fill = myBrushcarre; }

                isOn_s8 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT6);
                if (isOn_s8)
                { spot8.Fill = Brushes.Red; }
                else
                { 
                    spot8.Fill = myBrushcarre;
                }

                isOn_s9 = Connection.IsBitSet(byteData[1], ConnectionManager.BITS.BIT7);
                if (isOn_s9)
                { spot9.Fill = Brushes.Red; }
                else
                { 
                    spot9.Fill = myBrushcarre;
                }

                isOn_s10 = Connection.IsBitSet(byteData[2], ConnectionManager.BITS.BIT0);
                if (isOn_s10)
                { spot10.Fill = Brushes.Red; }
                else
                { 
                    spot10.Fill = myBrushcarre;
                }

                isOn_s11 = Connection.IsBitSet(byteData[2], ConnectionManager.BITS.BIT1);
                if (isOn_s11)
                { spot11.Fill = Brushes.Red; }
                else
                { 
                    spot11.Fill = myBrushcarre;
                }

                // Convert.ToInt16 turns each flag into 0 or 1, so each lit spot adds its fixed
                // watt value. With PWM at 0.597 W and spot1 and spot3 lit, the bottom total is
                // 0.597 + 1.43 + 1.31 = 3.337, shown as 3.34 W. With every top spot lit, the top
                // total is 4*3.92 + 4.57 + 2*7.17 = 34.59 W.
                totalPower_bottom = s_spot5_pwm.Value
                    + Convert.ToInt16(isOn_s1) * 1.43
                    + Convert.ToInt16(isOn_s3) * 1.31
                    + Convert.ToInt16(isOn_s6) * 1.31;

                // On calcule la puissance totale consommée par les spots haut
                totalPower_top = Convert.ToInt16(isOn_s2) * 3.92
                    + Convert.ToInt16(isOn_s4) * 3.92
                    + Convert.ToInt16(isOn_s7) * 3.92
                    + Convert.ToInt16(isOn_s11) * 3.92
                    + Convert.ToInt16(isOn_s8) * 4.57
                    + Convert.ToInt16(isOn_s9) * 7.17
                    + Convert.ToInt16(isOn_s10) * 7.17;

                // On calcule la puissance totale consommée
                lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";
                lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
                lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";

                monitorControl?.Invoke(false);
            }
            catch (Exception ex)
            {
                // A failed refresh still balances monitorControl(true) and tells the user.
                monitorControl?.Invoke(false);
                MessageBox.Show(ex.Message, "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        /// <summary>
        /// Gère le checkbox autoSelectVoltage
        /// </summary>
        private void chk_autoVCC_Click(object sender, RoutedEventArgs e)
        {
            // mod goes with offset 0x10 to ReadXBuffer. The result divided by 10000 is treated as
            // volts.
            byte mod = (byte)cb_modSel_ref.SelectedIndex;

            double VCC_33, VCC_35 = 0;

            // Auto mode disables both radio buttons so a manual choice cannot override the
            // measured pick.
            if (chk_autoVCC.IsChecked.Value == true)
            {
                rb_3_5.IsEnabled = false;
                rb_3_3.IsEnabled = false;

                monitorControl?.Invoke(true);
                Connection.SetPower(1); // 3.3V
                // Both readings are compared with 3.3 V, not with their own setpoints. For
                // example, readings of 31500 and 33200 give deviations of 0.15 and 0.02, so
                // setting 2 is kept.
                VCC_33 = Math.Abs(Connection.ReadXBuffer((byte)mod, (byte)0x10) / 10000.0f - 3.3);

                Connection.SetPower(2); // 3.5V
                VCC_35 = Math.Abs(Connection.ReadXBuffer((byte)mod, (byte)0x10) / 10000.0f - 3.3);

                // Setting 2 was applied last, so it stays when it is closer or tied. Only a
                // strictly smaller deviation at setting 1 switches back.
                if (VCC_33 < VCC_35) // On sélectionne la VCC qui se rapproche le plus de 3.3V
                { Connection.SetPower(1); }

                monitorControl?.Invoke(false);
            }
            else
            {
                // Turning auto off reapplies whichever radio button is checked. rb_modVCC_Checked
                // ignores its arguments, so passing nulls works.
                rb_modVCC_Checked(null, null);
                rb_3_3.IsEnabled = true;
                rb_3_5.IsEnabled = true;
            }
        }

        /// <summary>
        /// Gère le changement de sélection de l'utilisateur sur le combobox de sélection des modules
        /// </summary>
        private void cb_modSel_ref_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Repeats the auto-VCC measurement of chk_autoVCC_Click for the newly selected module,
            // only while auto mode is checked and enabled; the two copies must be changed
            // together. In manual mode the supply setting is left as it is.
            byte mod =(byte)cb_modSel_ref.SelectedIndex;

            double VCC_33 = 0, VCC_35 = 0;

            // Update auto VCC
            if (chk_autoVCC.IsChecked.Value == true && chk_autoVCC.IsEnabled == true)
            {
                monitorControl?.Invoke(true);
                Connection.SetPower(1); // 3.3V
                VCC_33 = Math.Abs(Connection.ReadXBuffer((byte)mod, (byte)0x10) / 10000.0f - 3.3);

                Connection.SetPower(2); // 3.5V
                VCC_35 = Math.Abs(Connection.ReadXBuffer((byte)mod, (byte)0x10) / 10000.0f - 3.3);

                if (VCC_33 < VCC_35) // On sélectionne la VCC qui se rapproche le plus de 3.3V
                { Connection.SetPower(1); }

                monitorControl?.Invoke(false);
            }
        }
        
        private void rb_modVCC_Checked(object sender, RoutedEventArgs e)
        {
            // IsLoaded is false while InitializeComponent runs, so Checked events raised then,
            // while Connection is still unassigned, do nothing. Unlike the spot handlers, there is
            // no IsConnected check here.
            if (IsLoaded)
            {
                monitorControl?.Invoke(true);

                // Only rb_3_3 is tested, so any state other than rb_3_3 checked selects setting 2.
                if (rb_3_3.IsChecked.Value == true)
                { Connection.SetPower(1); } //3.3V
                else
                { Connection.SetPower(2); } // 3.5V

                monitorControl?.Invoke(false);
            }
        }


        #region Mouse
        /// <summary>
        /// Hover feedback: leaving a shape removes its stroke. A sender that is not a Shape makes
        /// the as-cast null, and the resulting exception is swallowed.
        /// </summary>
        private void R_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
            try
            {
                (sender as Shape).StrokeThickness = 0;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Entering a shape gives it a stroke of 1, undone by R_MouseLeave. The same swallowing
        /// applies to non-Shape senders.
        /// </summary>
        private void R_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
            try
            {
                (sender as Shape).StrokeThickness = 1;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Toggles the clicked spot by its name. For on/off spots it selects bank 3, reads the
        /// register, sets or clears the spot's bit and writes it back, keeping the other spots'
        /// bits as read. Clicking spot5_pwm only reveals the slider; s_spot_pwm_KeyDown writes its
        /// value later.
        /// </summary>
        private void spot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!Connection.IsConnected()) { return; }

            monitorControl?.Invoke(true);
            byte[] byteData = new byte[1];

            #region write ON_OFF_W(s1, s2, s....)

            try
            {
                // If the sender is not a Shape, s is null. The resulting exception is shown, and
                // the labels are still refreshed below.
                Shape s = sender as Shape;
                if (s.Name == "spot1")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    // The cached flag, not the bit just read, decides whether to switch on or off.
                    // Pressing Read first brings the flags in line with the hardware.
                    if (!isOn_s1)
                    {
                        byteData[0] |= (byte)ConnectionManager.BITS.BIT0;
                        Connection.I2CWrite(0x88, byteData[0]);

                        // Reading the register back shows whether the write took. If the value
                        // differs, the flag, colour and total stay unchanged and the power-limit
                        // warning is shown.
                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s1 = true;
                            s.Fill = Brushes.Red;
                            // Totals move by the same watt value Button_Click uses for this spot,
                            // so a refresh and a run of clicks give the same figures.
                            totalPower_bottom += 1.43;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }

                    else
                    {
                        // Switching off has no read-back check; the flag, fill and total change
                        // once the write returns.
                        isOn_s1 = false;
                        s.Fill = myBrushlosange;
                        // Clears only this spot's bit. The cast back to byte is needed because ~
                        // yields an int.
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT0);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_bottom -= 1.43;
                    }
                }
                else if (s.Name == "spot2")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s2)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT1);
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s2 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 3.92;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }

                    else
                    {
                        isOn_s2 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT1);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_top -= 3.92;
                    }
                }
                else if (s.Name == "spot3")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s3)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT2);
                        Connection.I2CWrite(0x88, byteData[0]);


                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s3 = true;
                            s.Fill = Brushes.Red;
                            totalPower_bottom += 1.31;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s3 = false;
                        s.Fill = Brushes.Gray;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT2);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_bottom -= 1.31;
                    }


                }
                else if (s.Name == "spot4")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s4)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT3);
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s4 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 3.92;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s4 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT3);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_top -= 3.92;
                    }
                }

                else if (s.Name == "spot5_pwm") // gérer par un slider 
                { 
                    // No I2C access happens here. The slider stays visible until Return writes its
                    // value and hides it.
                    s_spot5_pwm.Visibility = Visibility.Visible; 
                }

                else if (s.Name == "spot6")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s6)
                    {
                        byteData[0] |= (byte)ConnectionManager.BITS.BIT4;
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s6 = true;
                            s.Fill = Brushes.Red;
                            totalPower_bottom += 1.31;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s6 = false;
                        s.Fill = Brushes.Gray;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT4);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_bottom -= 1.31;
                    }
                }


                else if (s.Name == "spot7")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s7)
                    {
                        byteData[0] |= (byte)ConnectionManager.BITS.BIT5;
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s7 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 3.92;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s7 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT5);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_top -= 3.92;
                    }
                }


                else if (s.Name == "spot8")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s8)
                    {
                        byteData[0] |= (byte)ConnectionManager.BITS.BIT6;
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s8 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 4.57;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s8 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT6);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_top -= 4.57;
                    }
                }

                else if (s.Name == "spot9")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x88); // spot_ON/OFF
                    if (!isOn_s9)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT7);
                        Connection.I2CWrite(0x88, byteData[0]);

                        if (Connection.I2CRead(0x88)[0] == byteData[0])
                        {
                            isOn_s9 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 7.17;
                        }
                        else
                        {
                            MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else
                    {
                        isOn_s9 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT7);
                        Connection.I2CWrite(0x88, byteData[0]);
                        totalPower_top -= 7.17;
                    }
                }
                else if (s.Name == "spot10")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    // Spots 10 and 11 sit in register 0x89 at bits 0 and 1, matching byte 2 of the
                    // Read reply.
                    byteData = Connection.I2CRead(0x89); // spot_ON/OFF
                    if (!isOn_s10)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT0);
                        Connection.I2CWrite(0x89, byteData[0]);

                        if (Connection.I2CRead(0x89)[0] == byteData[0])
                        {
                            isOn_s10 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 7.17;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s10 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT0);
                        Connection.I2CWrite(0x89, byteData[0]);
                        totalPower_top -= 7.17;
                    }
                }
                else if (s.Name == "spot11")
                {
                    Connection.I2CWrite(0x7F, 0x03); // bank3

                    byteData = Connection.I2CRead(0x89); // spot_ON/OFF
                    if (!isOn_s11)
                    {
                        byteData[0] |= (byte)(ConnectionManager.BITS.BIT1);
                        Connection.I2CWrite(0x89, byteData[0]);

                        if (Connection.I2CRead(0x89)[0] == byteData[0])
                        {
                            isOn_s11 = true;
                            s.Fill = Brushes.Red;
                            totalPower_top += 3.92;
                        }
                        else
                        { MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                    }
                    else
                    {
                        isOn_s11 = false;
                        s.Fill = myBrushcarre;
                        byteData[0] = (byte)(byteData[0] & ~(byte)ConnectionManager.BITS.BIT1);
                        Connection.I2CWrite(0x89, byteData[0]);
                        totalPower_top -= 3.92;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            #endregion

            // The labels refresh after the try, so they show whatever the totals became, even when
            // a toggle threw partway.
            lbl_topTotal.Content = totalPower_top.ToString("0.00") + " W";
            lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
            lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";

            // Runs after the catch, so the true raised above is paired whether or not the toggle
            // threw.
            monitorControl?.Invoke(false);
        }

        /// <summary>
        /// Return commits the slider by inverting the read scaling. For example, 0.6 W gives
        /// 0.6/1.19*255 = 128.57, which the cast truncates to 128. Other keys are ignored.
        /// </summary>
        private void s_spot_pwm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!Connection.IsConnected()) { return; }

            if (e.Key == Key.Return)
            {
                monitorControl?.Invoke(true);
                Connection.I2CWrite(0x7F, 0x03); // bank3
                Connection.I2CWrite(0x87, (byte)((s_spot5_pwm.Value / 1.19) * 255));
                s_spot5_pwm.Visibility = Visibility.Hidden;

                // The bottom total is rebuilt from the slider and the cached flags because the
                // previous PWM share is not stored. The top total is left as it is.
                totalPower_bottom = s_spot5_pwm.Value
                                        + Convert.ToInt16(isOn_s1) * 1.43
                                        + Convert.ToInt16(isOn_s3) * 1.31
                                        + Convert.ToInt16(isOn_s6) * 1.31;

                lbl_bottomTotal.Content = totalPower_bottom.ToString("0.00") + " W";
                lbl_modTotalPower.Content = (totalPower_top + totalPower_bottom).ToString("0.00") + " W";

                monitorControl?.Invoke(false);
            }
        }

        /// <summary>
        /// Updates only the percent label and the spot5 colour while the slider moves; nothing
        /// reaches the device until Return. For example, 0.6 W shows (int)50.42, that is 50%.
        /// </summary>
        private void s_spot_pwm_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // When disconnected, the label and colour are left as they were.
            if (!Connection.IsConnected()) { return; }

            lb_spot5_pwm.Content = (((int)(s_spot5_pwm.Value / 1.19 * 100)).ToString() + "%");
            if (s_spot5_pwm.Value != 0)
            { spot5_pwm.Fill = Brushes.Red; }
            else
            { spot5_pwm.Fill = myBrushcircle; }
        }

        #endregion
        #endregion
    }
}
