/*
 * Toggles single power spots on a module through one-byte read-modify-write cycles on the
 * connection's I2C calls, and keeps a running power total for each group of spots. A click on a
 * spot rectangle is routed by the rectangle's Name to one case. That case sets or clears one bit
 * in the byte at one address, updates the spot's flag and fill, and adds or removes the spot's
 * fixed weight from its group total. The clik flags and the eight totals are the only record of
 * which spots are on, so they must stay in step with the bits written. After each click the totals
 * are redrawn with a small-value cutoff and btn_refresh_Click runs, all between PauseMonitor and
 * ResumeMonitor.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Shapes;
using System.Windows.Input;

namespace QSFP_DD
{
    public partial class MainWindow : Window
    {
        #region Member variables

        //state of each power spot (true when powered on)

        #region Member variables
        bool clik26 = false; bool clik28 = false; bool clik25 = false; bool clik17 = false; bool clik27 = false;
        /// <summary>
        /// Each clik flag pairs with the PadNShape of the same number, except clik20, which pairs
        /// with topGroup3CellBRect. The flag alone decides what the next click does: false means
        /// the click tries to set the spot's bit, and true means it clears it. A flag turns true
        /// only after the read-back matches, so a refused power-on leaves it false.
        /// </summary>
        bool clik21 = false; bool clik20 = false; bool clik22 = false; bool clik24 = false;
        bool clik12 = false; bool clik8 = false; bool clik9 = false; bool clik7 = false;
        bool clik6 = false; bool clik18 = false; bool clik19 = false; bool clik15 = false;
        bool clik11 = false; bool clik16 = false; bool clik23 = false; bool clik13 = false;
        bool clik14 = false; bool clik10 = false;

        /// <summary>
        /// Running totals for the four top groups, one per address: topPower1 for 0x58, topPower2
        /// for 0x52, topPower3 for 0x53 and topPower4 for 0x54. Each is the sum of the weights
        /// (1.21, 1.61 or 2.01) of the spots in its group whose flag is true, give or take
        /// floating-point residue. For example, topPower4 tops out at 1.21 + 2.01 + 2.01 + 1.61 +
        /// 1.61 = 8.45.
        /// </summary>
        double topPower1 = 0;
        double topPower2 = 0;
        double topPower3 = 0;
        double topPower4 = 0;
        /// <summary>
        /// Bottom group totals, built the same way: bottomPower1 for 0x59, bottomPower2 for 0x55,
        /// bottomPower3 for 0x56 (a single 1.61 spot) and bottomPower4 for 0x57. For example, with
        /// Pad13 and Pad10 on, bottomPower4 is 1.21 + 1.61 = 2.82.
        /// </summary>
        double bottomPower1 = 0;
        double bottomPower2 = 0;
        double bottomPower3 = 0;
        double bottomPower4 = 0;

    

        #endregion

        /// <summary>
        /// One click handler shared by all 23 spot rectangles. Power-on reads the byte, ORs in the
        /// spot's bit, writes it, then reads again, and the spot counts as on only if the second
        /// read returns the written byte. Power-off reads, ANDs the bit out and writes, with no
        /// read-back. Reading first keeps the other bits of the byte as the device reports them, so
        /// one spot's toggle leaves its neighbours on the same address as they were.
        /// </summary>
        private void R_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A failure anywhere below (a non-rectangle sender, or an error thrown by a bus read
            // or write) jumps straight to the catch, which resumes monitoring and shows the error.
            // The lines after the failing call are not run.
            try
            {
                // Monitoring is paused so that no other register traffic runs between the read,
                // the write and the read-back of a toggle. It is resumed at the end of the try
                // block, or in the catch.
                PauseMonitor();

                //create variable for stock the actual value of power control
                byte[] register = new byte[1];

                    // The cast and Name lookup tie this handler to the names of the shapes in the
                    // markup. A shape whose name matches no case writes nothing, and only the
                    // redraw and refresh below run. A null sender passes the cast but fails on
                    // Name and lands in the catch.
                    switch (((System.Windows.Shapes.Rectangle)sender).Name)
                            {
                            // Address 0x58, bit 0x01, weight 1.21, group topPower1. Every case
                            // below follows this layout; only the address, mask pair, weight,
                            // total, flag, shape and off brush differ.
                            case "Pad26Shape" :
                                      // I2CRead returns an array and only element 0 is used, as
                                      // the current byte at this address. The returned array
                                      // replaces the one-byte array allocated above.
                                      register = connection.I2CRead(0x58);//actual power control
                                      // The branch follows the stored flag, not the bit just read,
                                      // so when the device byte and the flag disagree the flag
                                      // decides.
                                      if (clik26 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          // The whole byte is written back, so the other spot
                                          // sharing 0x58 (Pad28, bit 0x02) is rewritten with the
                                          // value just read.
                                          connection.I2CWrite(0x58, (byte)register[0]);
                                          // A second read checks that the device kept the new
                                          // byte. On a match, the flag, the red fill and the +1.21
                                          // are applied together. On a mismatch none of them
                                          // change and the warning appears, so the spot still
                                          // shows as off.
                                          if (connection.I2CRead(0x58)[0] == register[0])
                                          { clik26 = true; Pad26Shape.Fill = red; topPower1 += 1.21; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik26 = false;
                                          // Power-off sets the flag and fill before touching the
                                          // bus and changes the total after the write. An
                                          // exception from the write reaches the catch with clik26
                                          // already false and the fill reset, but topPower1 not
                                          // yet reduced.
                                          Pad26Shape.Fill = myBrushcircle;
                                          // 0xFE is the complement of 0x01 and clears only bit 0:
                                          // a read of 0x03 becomes 0x02, which leaves Pad28's bit
                                          // set.
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x58, (byte)register[0]);
                                          // Subtracts the same 1.21 that power-on added, so a spot
                                          // toggled on and off returns topPower1 to its earlier
                                          // value, apart from rounding.
                                          topPower1 -= 1.21;
                                      }
                                      break;
                            // Address 0x58 again, bit 0x02, weight 1.21, also counted in
                            // topPower1, so Pad26 and Pad28 together show 2.42.
                            case "Pad28Shape" :
                                      register = connection.I2CRead(0x58);//actual power control
                                      if (clik28 != true)
                                      {
                                          // OR sets bit 1 and keeps the rest: a read of 0x01
                                          // (Pad26 on) becomes 0x03.
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x58, (byte)register[0]);
                                          // Same read-back check as Pad26; a mismatch shows the
                                          // Power Override warning and leaves clik28 false.
                                          if (connection.I2CRead(0x58)[0] == register[0])
                                          { clik28 = true;Pad28Shape.Fill = red; topPower1 += 1.21;}
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik28 = false;
                                          Pad28Shape.Fill = myBrushcircle;
                                          // 0xFD clears bit 1 only: 0x03 becomes 0x01.
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x58, (byte)register[0]);
                                          topPower1 -= 1.21;
                                      }
                                      break;
                            // Address 0x52, bit 0x01, weight 1.21, group topPower2. The 0x52 byte
                            // is shared with Pad27 (0x04) and Pad17 (0x02), so topPower2 can reach
                            // 1.21 + 1.21 + 2.01 = 4.43.
                            case "Pad25Shape" :
                                      register = connection.I2CRead(0x52); //actual power control
                                      if (clik25 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          // Here the total is raised before the flag and fill are
                                          // set, but all three changes sit inside the matched
                                          // branch, so each one happens only after a successful
                                          // read-back.
                                          if (connection.I2CRead(0x52)[0] == register[0]) { topPower2 += 1.21;clik25 = true; Pad25Shape.Fill = red;}
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik25 = false;
                                          Pad25Shape.Fill = myBrushcircle;
                                          // 0xFE clears bit 0 of the 0x52 byte and keeps Pad17's
                                          // 0x02 and Pad27's 0x04: 0x07 becomes 0x06.
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          topPower2 -= 1.21;
                                      }
                                      break;
                            // Address 0x52, bit 0x04 (bit 2), weight 1.21, group topPower2.
                            case "Pad27Shape" :
                                      register = connection.I2CRead(0x52); //actual power control
                                      if (clik27 != true)
                                      {
                                          register[0] = (byte)(register[0] | 0x04);//or logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          // Success raises topPower2 by 1.21; a refused write
                                          // keeps clik27 false and the fill unchanged.
                                          if (connection.I2CRead(0x52)[0] == register[0]) { topPower2 += 1.21; clik27 = true; Pad27Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik27 = false;
                                          Pad27Shape.Fill = myBrushcircle;
                                          // 0xFB is the complement of 0x04: 0x06 becomes 0x02, so
                                          // Pad17 stays on.
                                          register[0] = (byte)(register[0] & (byte)0xFB);//and logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          topPower2 -= 1.21;
                                      }
                                      break;
                            // Address 0x53, bit 0x01, weight 1.21, group topPower3. The 0x53 byte
                            // also carries topGroup3CellBRect (0x02), Pad22 (0x04) and Pad24
                            // (0x08).
                            case "Pad21Shape" :
                                      register = connection.I2CRead(0x53); //actual power control
                                      if (clik21 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          // The flag, the fill and the +1.21 to topPower3 are
                                          // applied only when the byte read again equals the one
                                          // written.
                                          if (connection.I2CRead(0x53)[0] == register[0]) { clik21 = true; Pad21Shape.Fill = red; topPower3 += 1.21;}
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik21 = false;
                                          Pad21Shape.Fill = myBrushcircle;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          topPower3 -= 1.21;
                                      }
                                      break;
                            // Address 0x53, bit 0x04, weight 1.21, group topPower3.
                            case "Pad22Shape" :
                                      register = connection.I2CRead(0x53); //actual power control
                                      if (clik22 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x04);//or logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          if (connection.I2CRead(0x53)[0] == register[0]) { clik22 = true; Pad22Shape.Fill = red; topPower3 += 1.21; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik22 = false;
                                          Pad22Shape.Fill = myBrushcircle;
                                          // 0xFB clears bit 2: with all four 0x53 spots on, 0x0F
                                          // becomes 0x0B.
                                          register[0] = (byte)(register[0] & (byte)0xFB);//and logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          topPower3 -= 1.21;
                                      }
                                      break;
                            // Address 0x54, bit 0x10 (bit 4), weight 1.21, group topPower4. This
                            // is the highest bit used at 0x54; Pad12, Pad8, Pad9 and Pad7 use 0x01
                            // through 0x08.
                            case "Pad6Shape" :
                                      register = connection.I2CRead(0x54);//actual power control
                                      if (clik6 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x10);//or logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          // A match adds 1.21 to topPower4 and marks Pad6 red.
                                          if (connection.I2CRead(0x54)[0] == register[0]) { topPower4 += 1.21; clik6 = true; Pad6Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik6 = false;
                                          Pad6Shape.Fill = myBrushcircle;
                                          // 0xEF clears bit 4 only: 0x1F becomes 0x0F, which
                                          // leaves the four lower spots as read.
                                          register[0] = (byte)(register[0] & (byte)0xEF);//and logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          topPower4 -= 1.21;
                                      }
                                      break;
                            // Address 0x59, bit 0x01, weight 1.21, group bottomPower1, shared only
                            // with Pad19 (0x02).
                            case "Pad18Shape" :
                                      register = connection.I2CRead(0x59);//actual power control
                                      if (clik18 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x59, (byte)register[0]);
                                          // Success path for Pad18: clik18 becomes true, the fill
                                          // turns red and bottomPower1 rises by 1.21.
                                          if (connection.I2CRead(0x59)[0] == register[0]) { clik18 = true; Pad18Shape.Fill = red; bottomPower1 += 1.21; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik18 = false;
                                          Pad18Shape.Fill = myBrushcircle;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x59, (byte)register[0]);
                                          bottomPower1 -= 1.21;
                                      }
                                      break;
                            // Address 0x59, bit 0x02, weight 1.21, group bottomPower1. With Pad18
                            // also on, bottomPower1 is 2.42.
                            case "Pad19Shape" :
                                      register = connection.I2CRead(0x59);//actual power control
                                    
                                      // The byte read above is the base for both branches: it is
                                      // ORed with 0x02 to power on or ANDed with 0xFD to power
                                      // off.
                                      if (clik19 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x59, (byte)register[0]);
                                          if (connection.I2CRead(0x59)[0] == register[0]) { bottomPower1 += 1.21; clik19 = true; Pad19Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik19 = false;
                                          Pad19Shape.Fill = myBrushcircle;
                                          // 0xFD clears bit 1: 0x03 becomes 0x01, which keeps
                                          // Pad18 on.
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x59, (byte)register[0]);
                                          bottomPower1 -= 1.21;
                                      }
                                      break;
                            // Address 0x55, bit 0x01, weight 1.21, group bottomPower2, shared with
                            // Pad11 (0x02) and Pad16 (0x04).
                            case "Pad15Shape" :
                                      register = connection.I2CRead(0x55);//actual power control
                                      if (clik15 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          // On a match, bottomPower2 rises by 1.21 before the flag
                                          // and fill are set.
                                          if (connection.I2CRead(0x55)[0] == register[0]) { bottomPower2 += 1.21; clik15 = true; Pad15Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik15 = false;
                                          Pad15Shape.Fill = myBrushcircle;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          bottomPower2 -= 1.21;
                                      }
                                      break;
                            // Address 0x55, bit 0x04, weight 1.21, group bottomPower2.
                            case "Pad16Shape" :
                                      register = connection.I2CRead(0x55);//actual power control
                                      if (clik16 != true)
                                      {
                                          // OR with 0x04: a read of 0x03 (Pad15 and Pad11 on)
                                          // becomes 0x07.
                                          register[0] = (byte)(register[0] | 0x04);//or logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          if (connection.I2CRead(0x55)[0] == register[0]) { clik16 = true; Pad16Shape.Fill = red; bottomPower2 += 1.21; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik16 = false;
                                          Pad16Shape.Fill = myBrushcircle;
                                          // 0xFB clears bit 2: 0x07 becomes 0x03.
                                          register[0] = (byte)(register[0] & (byte)0xFB);//and logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          bottomPower2 -= 1.21;
                                      }
                                      break;
                            // Address 0x57, bit 0x01, weight 1.21, group bottomPower4, shared with
                            // Pad14 (0x02) and Pad10 (0x04).
                            case "Pad13Shape" :
                                      register = connection.I2CRead(0x57);//actual power control
                                      if (clik13 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          // Success adds 1.21 to bottomPower4.
                                          if (connection.I2CRead(0x57)[0] == register[0]) { clik13 = true; Pad13Shape.Fill = red; bottomPower4 += 1.21; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik13 = false;
                                          Pad13Shape.Fill = myBrushcircle;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          bottomPower4 -= 1.21;
                                      }
                                      break;
                            // Address 0x57, bit 0x02, weight 1.21, group bottomPower4.
                            case "Pad14Shape" :
                                      register = connection.I2CRead(0x57);//actual power control
                                      if (clik14 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          if (connection.I2CRead(0x57)[0] == register[0]) { bottomPower4 += 1.21; clik14 = true; Pad14Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik14 = false;
                                          Pad14Shape.Fill = myBrushcircle;
                                          // 0xFD clears bit 1 of the 0x57 byte: 0x07 becomes 0x05.
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          bottomPower4 -= 1.21;
                                      }
                                      break;
                            // Address 0x52, bit 0x02, weight 2.01, group topPower2. This is the
                            // first of the 2.01 spots, whose off fill is myBrushcarre rather than
                            // myBrushcircle.
                            case "Pad17Shape" :
                                      register = connection.I2CRead(0x52); //actual power control
                                      if (clik17 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          // Adds 2.01 to topPower2; with Pad25 and Pad27 already
                                          // on, topPower2 goes from 2.42 to 4.43.
                                          if (connection.I2CRead(0x52)[0] == register[0]) { topPower2 += 2.01; clik17 = true; Pad17Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik17 = false;
                                          // The off fill has to match the shape's resting brush;
                                          // every 2.01 spot goes back to myBrushcarre.
                                          Pad17Shape.Fill = myBrushcarre;
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x52, (byte)register[0]);
                                          topPower2 -= 2.01;
                                      }
                                      break;
                            // Address 0x53, bit 0x08 (bit 3), weight 2.01, group topPower3.
                            case "Pad24Shape" :
                                      register = connection.I2CRead(0x53); //actual power control
                                      if (clik24 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x08);//or logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          // Adds 2.01 to topPower3 only after the byte at 0x53
                                          // reads back as written.
                                          if (connection.I2CRead(0x53)[0] == register[0]) { topPower3 += 2.01; clik24 = true; Pad24Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }      
                                      }
                                      else
                                      {
                                          //power off
                                          clik24 = false;
                                          Pad24Shape.Fill = myBrushcarre;
                                          // 0xF7 is the complement of 0x08: 0x0F becomes 0x07.
                                          register[0] = (byte)(register[0] & (byte)0xF7);//and logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          topPower3 -= 2.01;
                                      }
                                      break;
                            // Address 0x54, bit 0x04, weight 2.01, group topPower4.
                            case "Pad9Shape" :
                                      register = connection.I2CRead(0x54); //actual power control
                                      if (clik9 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x04);//or logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          if (connection.I2CRead(0x54)[0] == register[0]) { topPower4 += 2.01; clik9 = true; Pad9Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik9 = false;
                                          // Resets Pad9 to myBrushcarre before the write that
                                          // clears its bit.
                                          Pad9Shape.Fill = myBrushcarre;
                                          register[0] = (byte)(register[0] & (byte)0xFB);//and logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          topPower4 -= 2.01;
                                      }
                                      break;
                            // Address 0x54, bit 0x08, weight 2.01, group topPower4. Pad9 and Pad7
                            // together add 4.02.
                            case "Pad7Shape" :
                                      register = connection.I2CRead(0x54); //actual power control
                                      if (clik7 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x08);//or logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          if (connection.I2CRead(0x54)[0] == register[0]) { topPower4 += 2.01; clik7 = true; Pad7Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik7 = false;
                                          Pad7Shape.Fill = myBrushcarre;
                                          // 0xF7 clears bit 3 of the 0x54 byte: 0x1C becomes 0x14.
                                          register[0] = (byte)(register[0] & (byte)0xF7);//and logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          topPower4 -= 2.01;
                                      }
                                      break;
                            // Address 0x55, bit 0x02, weight 2.01, group bottomPower2. With Pad15
                            // and Pad16 also on, bottomPower2 is 1.21 + 1.21 + 2.01 = 4.43.
                            case "Pad11Shape" :
                                      register = connection.I2CRead(0x55); //actual power control
                                      if (clik11 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          // Success adds 2.01 to bottomPower2.
                                          if (connection.I2CRead(0x55)[0] == register[0]) { bottomPower2 += 2.01; clik11 = true; Pad11Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik11 = false;
                                          Pad11Shape.Fill = myBrushcarre;
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x55, (byte)register[0]);
                                          bottomPower2 -= 2.01;
                                      }
                                      break;
                            // The only case keyed by a name other than PadNShape; its flag is
                            // clik20. Address 0x53, bit 0x02, weight 1.61, group topPower3, with
                            // myBrushlosange as its resting fill.
                            case "topGroup3CellBRect" :
                                      register = connection.I2CRead(0x53); //actual power control
                                      if (clik20 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          // Adds 1.61 to topPower3; with all four 0x53 spots on,
                                          // the total is 1.21 + 1.21 + 2.01 + 1.61 = 6.04.
                                          if (connection.I2CRead(0x53)[0] == register[0]) { topPower3 += 1.61; clik20 = true; topGroup3CellBRect.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik20 = false;
                                          // Every 1.61 spot falls back to myBrushlosange when
                                          // switched off.
                                          topGroup3CellBRect.Fill = myBrushlosange;
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x53, (byte)register[0]);
                                          topPower3 -= 1.61;
                                      }
                                      break;
                            // Address 0x54, bit 0x01, weight 1.61, group topPower4.
                            case "Pad12Shape" :
                                      register = connection.I2CRead(0x54); //actual power control
                                      if (clik12 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          // Adds 1.61 to topPower4 after a matching read-back.
                                          if (connection.I2CRead(0x54)[0] == register[0]) { topPower4 += 1.61; clik12 = true; Pad12Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik12 = false;
                                          Pad12Shape.Fill = myBrushlosange;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          topPower4 -= 1.61;
                                      }
                                      break;
                            // Address 0x54, bit 0x02, weight 1.61, group topPower4.
                            case "Pad8Shape" :
                                      register = connection.I2CRead(0x54); //actual power control
                                      if (clik8 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x02);//or logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          if (connection.I2CRead(0x54)[0] == register[0]) { clik8 = true; Pad8Shape.Fill = red; topPower4 += 1.61; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik8 = false;
                                          Pad8Shape.Fill = myBrushlosange;
                                          // 0xFD clears bit 1: 0x03 (Pad12 and Pad8 on) becomes
                                          // 0x01.
                                          register[0] = (byte)(register[0] & (byte)0xFD);//and logic
                                          connection.I2CWrite(0x54, (byte)register[0]);
                                          topPower4 -= 1.61;
                                      }
                                      break;
                            // Address 0x56, bit 0x01, weight 1.61, group bottomPower3. No other
                            // case touches 0x56, so bottomPower3 is either 0 or 1.61.
                            case "Pad23Shape" :
                                      register = connection.I2CRead(0x56); //actual power control
                                      if (clik23 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x01);//or logic
                                          connection.I2CWrite(0x56, (byte)register[0]);
                                          // On success, bottomPower3 becomes 1.61.
                                          if (connection.I2CRead(0x56)[0] == register[0]) { clik23 = true; Pad23Shape.Fill = red; bottomPower3 += 1.61; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik23 = false;
                                          Pad23Shape.Fill = myBrushlosange;
                                          register[0] = (byte)(register[0] & (byte)0xFE);//and logic
                                          connection.I2CWrite(0x56, (byte)register[0]);
                                          bottomPower3 -= 1.61;
                                      }
                                      break;
                            // Address 0x57, bit 0x04, weight 1.61, group bottomPower4. All three
                            // 0x57 spots on give 1.21 + 1.21 + 1.61 = 4.03.
                            case "Pad10Shape" :
                                      register = connection.I2CRead(0x57); //actual power control
                                      if (clik10 != true)
                                      {
                                          //power on
                                          register[0] = (byte)(register[0] | 0x04);//or logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          // Adds 1.61 to bottomPower4.
                                          if (connection.I2CRead(0x57)[0] == register[0]) { bottomPower4 += 1.61; clik10 = true; Pad10Shape.Fill = red; }
                                          else { System.Windows.MessageBox.Show("This is the maximum power allowed. To enable more power spots the Power Override option must be checked.", "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Warning); }
                                      }
                                      else
                                      {
                                          //power off
                                          clik10 = false;
                                          Pad10Shape.Fill = myBrushlosange;
                                          register[0] = (byte)(register[0] & (byte)0xFB);//and logic
                                          connection.I2CWrite(0x57, (byte)register[0]);
                                          bottomPower4 -= 1.61;
                                      }
                                      // After the switch, all eight totals are redrawn, not only
                                      // the one the click changed.
                                      break;

                             } 

                     //permet d'avoir des vraiment 0 et pas des valeur !=0 mais qui ressemble a 0         
                          if (topPower4 >0.1)
                          {
                            // The smallest weight any spot adds is 1.21, so a real total is either
                            // 0 or at least 1.21. Adding and subtracting 1.21, 1.61 and 2.01 as
                            // doubles in different orders can leave a tiny residue, positive or
                            // negative, so anything at or below 0.1 counts as zero.
                            txt_t4.Text = topPower4.ToString();
                          }
                          else
                          {
                            // Prints "0" for any residue at or below 0.1, negative ones included.
                            txt_t4.Text = 0.ToString();
                          }

                          // topPower3 comes from the 0x53 spots and ranges up to 6.04.
                          if (topPower3 > 0.1)
                          {
                              txt_t3.Text = topPower3.ToString();
                          }
                          else
                          {
                              txt_t3.Text = 0.ToString();
                          }

                          // topPower2 comes from the 0x52 spots and ranges up to 4.43.
                          if (topPower2 > 0.1)
                          {
                              txt_t2.Text = topPower2.ToString();
                          }
                          else
                          {
                              txt_t2.Text = 0.ToString();
                          }

                          // topPower1 comes from the 0x58 spots and ranges up to 2.42.
                          if (topPower1 >0.1)
                          {
                              txt_t1.Text = topPower1.ToString();
                          }
                          else
                          {
                              txt_t1.Text = 0.ToString();
                          }

                          // bottomPower1 comes from the 0x59 spots and ranges up to 2.42.
                          if (bottomPower1 > 0.1)
                          {
                              txt_b1.Text = bottomPower1.ToString();
                          }
                          else
                          {
                              txt_b1.Text = 0.ToString();
                          }

                          // bottomPower2 comes from the 0x55 spots and ranges up to 4.43.
                          if (bottomPower2 > 0.1)
                          {
                              txt_b2.Text = bottomPower2.ToString();
                          }
                          else
                          {
                              txt_b2.Text = 0.ToString();
                          }

                          // bottomPower3 is either 0 or 1.61, from the single 0x56 spot.
                          if (bottomPower3 > 0.1)
                          {
                              txt_b3.Text = bottomPower3.ToString();
                          }
                          else
                          {
                              txt_b3.Text = 0.ToString();
                          }

                          // bottomPower4 comes from the 0x57 spots and ranges up to 4.03.
                          if (bottomPower4 > 0.1)
                          {
                              txt_b4.Text = bottomPower4.ToString();
                          }
                          else
                          {
                              txt_b4.Text = 0.ToString();
                          }

                          // Called with a null sender and null event args, after the text boxes
                          // are updated and while monitoring is still paused.
                          btn_refresh_Click(null, null);
                         
                         // Monitoring resumes only after the bus traffic and the refresh are done.
                         ResumeMonitor();
             }
            catch (Exception ex)
            {
                // Resumes monitoring before the modal error box, so monitoring restarts while the
                // message still waits for the user.
                ResumeMonitor();
                // Shows only the exception's message; any flag, fill, total or register change
                // made before the failure stays as it was.
                System.Windows.MessageBox.Show(ex.Message, "QSFP-DD-CNT Gen2", MessageBoxButton.OK, MessageBoxImage.Error);
            }
      }
        #endregion
        }
}
