/*
 * Handles the Enter key in seven power text boxes, each tied to one top or bottom pad group. Each
 * handler parses the typed number and rejects it if it is outside the group's range. It snaps the
 * number to the nearest entry in a fixed step table and looks up that step's integer code. The
 * code is sent with I2CWrite between PauseMonitor and ResumeMonitor, the snapped step is stored in
 * a topPower or bottomPower field and shown back in the box, and the same code sets the group's
 * clik flags and pad fills, one code bit per pad. Each handler then calls btn_refresh_Click
 * directly; on any exception it calls ResumeMonitor and shows the message.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Concurrent;
using ZedGraph;
using Color = System.Drawing.Color;
using System.Collections.Generic;
using Image = System.Drawing.Image;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace QSFP_DD
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region User commend

        /// <summary>
        /// Handles Enter in txt_t4. The step table has 16 entries from 0 to 8.45, and each code
        /// drives five flags and pads: clik12, clik8, clik9, clik7 and clik6.
        /// </summary>
        private void txt_t4_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only Return does anything. Other keys leave the method without touching the box,
                // the flags or the device, and e.Handled is never set, so normal typing goes
                // through.
                if (e.Key == Key.Return)
                {
                    double NAVE = Convert.ToDouble(txt_t4.Text);
                    // Both bounds are inclusive and equal the first and last table steps, so
                    // snapping can only move an accepted value inward. 8.45 is accepted and 8.46
                    // is rejected before anything is written.
                    if (NAVE < 0 || NAVE > 8.45)
                    {
                        MessageBox.Show("Please enter a value between 0 and 8.45", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        // Returning here skips PauseMonitor, the write and every UI change, so the
                        // box keeps the rejected text and the pads keep their previous state.
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 1.61, 2.01, 2.82, 3.22, 3.62, 4.02, 4.43, 4.83, 5.23, 5.63, 6.44, 6.84, 7.24, 8.45 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Each key must appear exactly as written in numarray. The lookup uses the
                    // array element itself, so exact double equality holds. A step in the array
                    // with no key here throws KeyNotFoundException before I2CWrite, and the catch
                    // reports it.
                    dicDEC.Add(0, 0);
                    // Codes are not in step order. Each bit of a code matches one pad in the
                    // switch below: 1 is Pad12, 2 is Pad8, 4 is Pad9, 8 is Pad7 and 16 is Pad6.
                    // For example, 4.43 maps to 19, which is 16 + 2 + 1, so Pad6, Pad8 and Pad12
                    // turn red.
                    dicDEC.Add(1.21, 16);
                    dicDEC.Add(1.61, 1);
                    dicDEC.Add(2.01, 8);
                    dicDEC.Add(2.82, 17);
                    dicDEC.Add(3.22, 24);
                    dicDEC.Add(3.62, 9);
                    // 4.02 maps to 12, which is 8 + 4. Pad7 and Pad9 are lit, and Pad12, Pad8 and
                    // Pad6 go back to their own brushes.
                    dicDEC.Add(4.02, 12);
                    dicDEC.Add(4.43, 19);
                    dicDEC.Add(4.83, 26);
                    dicDEC.Add(5.23, 11);
                    dicDEC.Add(5.63, 13);
                    dicDEC.Add(6.44, 27);
                    dicDEC.Add(6.84, 29);
                    dicDEC.Add(7.24, 15);
                    // The top step has all five bits set, so every pad in this group turns red.
                    dicDEC.Add(8.45, 31);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NAVE);
                    // Nearest-step search. The reference starts at step 0 with its distance, so
                    // the loop starts at index 1, because index 0 is that same 0. A step replaces
                    // the reference only when it is strictly closer, so an equal distance keeps
                    // the earlier, lower step. Example: 3.0 is 0.18 from 2.82 and 0.22 from 3.22,
                    // so 2.82 wins and code 17 is written.
                    for (int i = 1; i < numarray.Length; i++)
                    {
                        // Every element is compared, so the result does not depend on the array
                        // order. It does depend on index 0 being 0, the value the reference starts
                        // with.
                        if (Math.Abs(numarray[i] - NAVE) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NAVE);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // The dictionary lookup in the write's argument runs after PauseMonitor. If
                    // that lookup or I2CWrite throws, the ResumeMonitor below is skipped and the
                    // catch calls it instead.
                    PauseMonitor();
                    // écriture
                    I2CWrite(84, dicDEC[num_reference]);
                    ResumeMonitor();

                    // topPower4 stores the snapped step, not the raw input. It is set first, since
                    // the text change computes the totals from it.
                    topPower4 = num_reference;
                    // The box shows the snapped step, not the typed text: entering 3.0 leaves
                    // 2.82. ToString uses the same culture as the parse above, so pressing Enter
                    // again reparses the same step and writes the same code.
                    txt_t4.Text = num_reference.ToString();

                    // Switching on the same code that was written keeps the screen in step with
                    // the value sent. A set bit sets the pad's clik flag and fills the pad red. A
                    // clear bit resets the flag and restores the pad's own brush: myBrushlosange
                    // for Pad12 and Pad8, myBrushcarre for Pad9 and Pad7, myBrushcircle for Pad6.
                    switch (dicDEC[num_reference])
                    {
                        #region 2,3,4,5,6,7,10,14,18,25,28,30

                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 10:
                        case 14:
                        case 18:
                        case 25:
                        case 28:
                        case 30:
                            break;
                        #endregion
                        #region 0
                        // Code 0, step 0: no bits are set, so all five flags are false and every
                        // pad shows its own brush.
                        case 0:
                            clik12 = false; clik8 = false; clik9 = false; clik7 = false; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 16
                        // Code 16, step 1.21: only the 16 bit is set, so Pad6 is the one lit pad.
                        case 16:
                            clik12 = false; clik8 = false; clik9 = false; clik7 = false; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.61: only the 1 bit is set, so only Pad12 is lit.
                        case 1:
                            clik12 = true; clik8 = false; clik9 = false; clik7 = false; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 8
                        // Code 8, step 2.01: only the 8 bit is set, so only Pad7 is lit.
                        case 8:
                            clik12 = false; clik8 = false; clik9 = false; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 17
                        // Code 17 is 16 + 1, step 2.82: Pad6 and Pad12 are lit.
                        case 17:
                            clik12 = true; clik8 = false; clik9 = false; clik7 = false; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 24
                        // Code 24 is 16 + 8, step 3.22: Pad6 and Pad7 are lit.
                        case 24:

                            clik12 = false; clik8 = false; clik9 = false; clik7 = true; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 9
                        // Code 9 is 8 + 1, step 3.62: Pad7 and Pad12 are lit.
                        case 9:
                            clik12 = true; clik8 = false; clik9 = false; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 12
                        // Code 12 is 8 + 4, step 4.02: Pad7 and Pad9 are lit.
                        case 12:
                            clik12 = false; clik8 = false; clik9 = true; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 19
                        // Code 19 is 16 + 2 + 1, step 4.43: Pad6, Pad8 and Pad12 are lit.
                        case 19:
                            clik12 = true; clik8 = true; clik9 = false; clik7 = false; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 26
                        // Code 26 is 16 + 8 + 2, step 4.83: Pad6, Pad7 and Pad8 are lit, and Pad12
                        // and Pad9 are off.
                        case 26:

                            clik12 = false; clik8 = true; clik9 = false; clik7 = true; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 11
                        // Code 11 is 8 + 2 + 1, step 5.23: Pad7, Pad8 and Pad12 are lit.
                        case 11:
                            clik12 = true; clik8 = true; clik9 = false; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 13
                        // Code 13 is 8 + 4 + 1, step 5.63: Pad7, Pad9 and Pad12 are lit.
                        case 13:
                            clik12 = true; clik8 = false; clik9 = true; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 27
                        // Code 27 is 16 + 8 + 2 + 1, step 6.44: every pad except Pad9 is lit.
                        case 27:

                            clik12 = true; clik8 = true; clik9 = false; clik7 = true; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 29
                        // Code 29 is 16 + 8 + 4 + 1, step 6.84: every pad except Pad8 is lit.
                        case 29:

                            clik12 = true; clik8 = false; clik9 = true; clik7 = true; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 15
                        // Code 15 is 8 + 4 + 2 + 1, step 7.24: every pad except Pad6 is lit.
                        case 15:
                            clik12 = true; clik8 = true; clik9 = true; clik7 = true; clik6 = false;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 31
                        // Code 31, step 8.45: all five bits are set, so all five pads are lit.
                        case 31:
                            clik12 = true; clik8 = true; clik9 = true; clik7 = true; clik6 = true;
                            Pad12Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad8Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad9Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad7Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad6Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // This runs after topPower4, the box text, the flags and the fills have all
                    // been updated, so the refresh handler sees the new state. It gets a null
                    // sender and null arguments. It is still inside the try, so an exception from
                    // it reaches the same catch.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // This runs for every caught exception, including a parse failure thrown before
                // PauseMonitor was reached. It also runs after a failure in the refresh call, when
                // ResumeMonitor has already run once.
                ResumeMonitor();
                // If the write fails, topPower4, the box and the pads stay as they were, because
                // they are only set after the write.
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for txt_t3, with a 12-entry table from 0 to 6.04, device argument 83, and four
        /// flags: clik20, clik21, clik22 and clik24.
        /// </summary>
        private void txt_t3_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws here and the catch reports it.
                    double NAVE = Convert.ToDouble(txt_t3.Text);
                    // The bounds are inclusive. The gap from 4.83 to 6.04 is the widest in the
                    // table: inputs below 5.435 snap down to 4.83 and inputs above it snap up to
                    // 6.04.
                    if (NAVE < 0 || NAVE > 6.04)
                    {
                        MessageBox.Show("Please enter a value between 0 and 6.04", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 1.61, 2.01, 2.42, 2.82, 3.22, 3.62, 4.03, 4.43, 4.83, 6.04 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Each code bit matches one element: 1 is Pad21 (clik21), 2 is
                    // topGroup3CellBRect (clik20), 4 is Pad22 (clik22) and 8 is Pad24 (clik24).
                    // Example: 4.43 maps to 13, which is 8 + 4 + 1, so Pad24, Pad22 and Pad21 turn
                    // red.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.21, 1);
                    dicDEC.Add(1.61, 2);
                    dicDEC.Add(2.01, 8);
                    dicDEC.Add(2.42, 5);
                    dicDEC.Add(2.82, 3);
                    dicDEC.Add(3.22, 9);
                    dicDEC.Add(3.62, 10);
                    dicDEC.Add(4.03, 7);
                    dicDEC.Add(4.43, 13);
                    dicDEC.Add(4.83, 11);
                    // The top step sets all four bits, so the whole group turns red.
                    dicDEC.Add(6.04, 15);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NAVE);
                    // Same strictly-closer search as in the txt_t4 handler. Example: 2.2 is 0.19
                    // from 2.01 and 0.22 from 2.42, so 2.01 is chosen and code 8 lights only
                    // Pad24.
                    for (int i = 1; i < numarray.Length; i++)
                    {
                        if (Math.Abs(numarray[i] - NAVE) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NAVE);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // A step with no dictionary key throws inside the write call, after the pause
                    // has started. The catch then resumes the monitor.
                    PauseMonitor();
                    // écriture
                    I2CWrite(83, dicDEC[num_reference]);
                    ResumeMonitor();

                    // The field is set before the box text is rewritten, in the same order as the
                    // txt_t4 handler.
                    topPower3 = num_reference;
                    txt_t3.Text = num_reference.ToString();

                    // Each case sets all four flags and all four fills, though not always in the
                    // same order. Order within a case does not matter, because no statement reads
                    // another's result. When a bit is off, the rect gets myBrushlosange, Pad21 and
                    // Pad22 get myBrushcircle, and Pad24 gets myBrushcarre.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Code 0, step 0: nothing in the group is lit.
                        case 0:
                            clik20 = false; clik21 = false; clik22 = false; clik24 = false;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.21: only Pad21 is lit.
                        case 1:
                            clik20 = false; clik22 = false; clik24 = false;
                            clik21 = true;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 2
                        // Code 2, step 1.61: only topGroup3CellBRect is lit, through clik20.
                        case 2:
                            clik20 = true; clik21 = false; clik22 = false; clik24 = false;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 8
                        // Code 8, step 2.01: only Pad24 is lit.
                        case 8:
                            clik21 = false; clik22 = false; clik20 = false;
                            clik24 = true;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 5
                        // Code 5 is 4 + 1, step 2.42: Pad22 and Pad21 are lit.
                        case 5:
                            clik21 = true; clik20 = false; clik24 = false; clik22 = true;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 3
                        // Code 3 is 2 + 1, step 2.82: Pad21 and the rect are lit.
                        case 3:
                            clik22 = false; clik24 = false; clik20 = true; clik21 = true;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 9
                        // Code 9 is 8 + 1, step 3.22: Pad24 and Pad21 are lit.
                        case 9:
                            clik24 = true; clik22 = false; clik20 = false; clik21 = true;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 10
                        // Code 10 is 8 + 2, step 3.62: Pad24 and the rect are lit.
                        case 10:
                            clik21 = false; clik22 = false; clik24 = true; clik20 = true;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 7
                        // Code 7 is 4 + 2 + 1, step 4.03: everything except Pad24 is lit.
                        case 7:
                            clik21 = true; clik20 = true; clik24 = false; clik22 = true;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 11
                        // Code 11 is 8 + 2 + 1, step 4.83: everything except Pad22 is lit.
                        case 11:
                            clik22 = false; clik24 = true; clik21 = true; clik20 = true;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 13
                        // Code 13 is 8 + 4 + 1, step 4.43: everything except the rect is lit.
                        case 13:
                            clik20 = false; clik24 = true; clik21 = true; clik22 = true;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 15
                        // Code 15, step 6.04: all four bits are set, so all four elements are lit.
                        case 15:
                            clik20 = true; clik21 = true; clik22 = true; clik24 = true;
                            topGroup3CellBRect.Fill = (System.Windows.Media.Brush)red;
                            Pad22Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad21Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad24Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh runs last, after topPower3 and the fills are set, and any
                    // exception from it is caught below.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // This also runs when the parse failed before PauseMonitor was ever called.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for txt_t2, with six steps from 0 to 4.43, device argument 82, and three
        /// flags: clik25, clik17 and clik27.
        /// </summary>
        private void txt_t2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws here. The catch reports it and no write happens.
                    double NHtop = Convert.ToDouble(txt_t2.Text);

                    // 4.43 is both the upper bound and the top step, so 4.44 is rejected rather
                    // than snapped down.
                    if (NHtop < 0 || NHtop > 4.43)
                    {
                        MessageBox.Show("Please enter a value between 0 and 4.43", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 2.01, 2.42, 3.22, 4.43 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Code bits: 1 is Pad25, 2 is Pad17 and 4 is Pad27. Example: 2.42 maps to 5,
                    // which is 4 + 1, so Pad25 and Pad27 turn red.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.21, 1);
                    dicDEC.Add(2.01, 2);
                    dicDEC.Add(2.42, 5);
                    dicDEC.Add(3.22, 3);
                    dicDEC.Add(4.43, 7);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NHtop);
                    // Example: 2.8 is 0.38 from 2.42 and 0.42 from 3.22, so 2.42 is chosen and
                    // code 5 is written.
                    for (int i = 1; i < numarray.Length; i++)
                    {
                        if (Math.Abs(numarray[i] - NHtop) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NHtop);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // Only the write sits inside the pause; the UI changes below happen after
                    // ResumeMonitor.
                    PauseMonitor();
                    // écriture
                    I2CWrite(82, dicDEC[num_reference]);
                    ResumeMonitor();

                    // The snapped step, not the typed text, is what topPower2 holds.
                    topPower2 = num_reference;
                    txt_t2.Text = num_reference.ToString();

                    // Each case sets all three flags and fills. When a bit is off, Pad25 and Pad27
                    // get myBrushcircle and Pad17 gets myBrushcarre.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Code 0, step 0: the group is cleared.
                        case 0:
                            clik25 = false; clik17 = false; clik27 = false;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.21: only Pad25 is lit.
                        case 1:

                            clik25 = true; clik17 = false; clik27 = false;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 2
                        // Code 2, step 2.01: only Pad17 is lit.
                        case 2:

                            clik25 = false; clik17 = true; clik27 = false;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 5
                        // Code 5 is 4 + 1, step 2.42: Pad25 and Pad27 are lit.
                        case 5:
                            clik25 = true; clik17 = false; clik27 = true;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 3
                        // Code 3 is 2 + 1, step 3.22: Pad25 and Pad17 are lit.
                        case 3:
                            clik25 = true; clik17 = true; clik27 = false;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 7
                        // Code 7, step 4.43: all three bits are set, so all three pads are lit.
                        case 7:
                            clik25 = true; clik17 = true; clik27 = true;
                            Pad25Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad27Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad17Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh is called only after a successful write and UI update.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // The monitor is resumed on any failure, whether it happened before, during or
                // after the write.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Handles the bottom group in the same way as the txt_t2 handler: same range, steps and
        /// codes. It writes with device argument 85, stores bottomPower2, and drives clik15, clik11
        /// and clik16.
        /// </summary>
        private void txt_b2_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws and the catch reports it.
                    double NHbot = Convert.ToDouble(txt_b2.Text);
                    // The bounds are inclusive: 0 and 4.43 are accepted.
                    if (NHbot < 0 || NHbot > 4.43)
                    {
                        MessageBox.Show("Please enter a value between 0 and 4.43", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 2.01, 2.42, 3.22, 4.43 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Code bits: 1 is Pad15, 2 is Pad11 and 4 is Pad16. Example: 3.22 maps to 3,
                    // so Pad15 and Pad11 turn red.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.21, 1);
                    dicDEC.Add(2.01, 2);
                    dicDEC.Add(2.42, 5);
                    dicDEC.Add(3.22, 3);
                    dicDEC.Add(4.43, 7);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NHbot);
                    // Example: 1.7 is 0.49 from 1.21 and 0.31 from 2.01, so 2.01 is chosen and
                    // code 2 lights only Pad11.
                    for (int i = 1; i < numarray.Length; i++)
                    {
                        if (Math.Abs(numarray[i] - NHbot) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NHbot);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // A failure in the lookup or the write leaves bottomPower2 and the pads
                    // unchanged.
                    PauseMonitor();
                    // écriture
                    I2CWrite(85, dicDEC[num_reference]);
                    ResumeMonitor();

                    // Set before the box text, in the same order as the other handlers.
                    bottomPower2 = num_reference;
                    txt_b2.Text = num_reference.ToString();

                    // When a bit is off, Pad15 and Pad16 get myBrushcircle and Pad11 gets
                    // myBrushcarre.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Code 0, step 0: no pad is lit.
                        case 0:
                            clik15 = false; clik11 = false; clik16 = false;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.21: only Pad15 is lit.
                        case 1:
                            clik15 = true; clik11 = false; clik16 = false;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 2
                        // Code 2, step 2.01: only Pad11 is lit.
                        case 2:
                            clik15 = false; clik11 = true; clik16 = false;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 5
                        // Code 5 is 4 + 1, step 2.42: Pad15 and Pad16 are lit.
                        case 5:
                            clik15 = true; clik11 = false; clik16 = true;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)myBrushcarre;
                            break;
                        #endregion
                        #region 3
                        // Code 3 is 2 + 1, step 3.22: Pad15 and Pad11 are lit.
                        case 3:
                            clik15 = true; clik11 = true; clik16 = false;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 7
                        // Code 7, step 4.43: all three pads are lit.
                        case 7:
                            clik15 = true; clik11 = true; clik16 = true;
                            Pad15Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad16Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad11Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh runs after the bottom group's state is updated.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // This also runs for a parse failure, before any pause took place.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Two-step handler for txt_b3: 0 or 1.61, device argument 86, one flag (clik23) and one
        /// pad (Pad23). It picks the step with a halfway threshold instead of the search loop.
        /// </summary>
        private void txt_b3_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws here and the catch reports it.
                    double NAVE = Convert.ToDouble(txt_b3.Text);
                    // Inclusive bounds equal to the two steps.
                    if (NAVE < 0 || NAVE > 1.61)
                    {
                        MessageBox.Show("Please enter a value between 0 and 1.61", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.61 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // 1.61 sets the only bit, code 1, which lights Pad23.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.61, 1);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    if (Math.Abs(num_reference - NAVE) < numarray[1] / 2)
                        num_reference = 0;
                    else
                        num_reference = numarray[1];

                    // The threshold above picks 0 when the input is below 1.61 / 2, about 0.805,
                    // and 1.61 otherwise: 0.8 gives 0 and 0.9 gives 1.61. An input exactly at the
                    // midpoint goes up, while the search loop in the other handlers keeps the
                    // lower step on a tie. The input is never negative here, so the absolute value
                    // is just the input.
                    PauseMonitor();
                    // écriture
                    I2CWrite(86, dicDEC[num_reference]);
                    ResumeMonitor();

                    // bottomPower3 is always either 0 or 1.61.
                    bottomPower3 = num_reference;
                    txt_b3.Text = num_reference.ToString();
                    // With only codes 0 and 1 possible, these two cases cover every outcome.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Off: Pad23 goes back to myBrushlosange.
                        case 0:
                            clik23 = false;
                            Pad23Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            break;
                        #endregion
                        #region 1
                        // On: Pad23 turns red.
                        case 1:
                            clik23 = true;
                            Pad23Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh runs after Pad23 and bottomPower3 are updated.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // The monitor is resumed on any failure, including a parse failure before the
                // pause.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for txt_b4, with six steps from 0 to 4.03, device argument 87, and flags
        /// clik13, clik14 and clik10.
        /// </summary>
        private void txt_b4_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws here and the catch reports it.
                    double NAVE = Convert.ToDouble(txt_b4.Text);
                    // Inclusive bounds. The top step is 4.03, so inputs above the 2.82–4.03
                    // midpoint, 3.425, snap up to it.
                    if (NAVE < 0 || NAVE > 4.03)
                    {
                        MessageBox.Show("Please enter a value between 0 and 4.03", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 1.61, 2.42, 2.82, 4.03 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Code bits: 1 is Pad13, 2 is Pad14 and 4 is Pad10. Example: 2.82 maps to 5,
                    // which is 4 + 1, so Pad13 and Pad10 turn red.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.21, 1);
                    dicDEC.Add(1.61, 4);
                    dicDEC.Add(2.42, 3);
                    dicDEC.Add(2.82, 5);
                    dicDEC.Add(4.03, 7);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NAVE);
                    // Example: 3.5 is 0.68 from 2.82 and 0.53 from 4.03, so 4.03 is chosen and
                    // code 7 lights all three pads.
                    for (int i = 1; i < numarray.Length; i++)
                    {

                        if (Math.Abs(numarray[i] - NAVE) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NAVE);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // The dictionary lookup runs inside the pause, and the catch resumes the
                    // monitor if the lookup throws.
                    PauseMonitor();
                    // écriture
                    I2CWrite(87, dicDEC[num_reference]);
                    ResumeMonitor();

                    // The snapped step goes into bottomPower4 before the box is rewritten.
                    bottomPower4 = num_reference;
                    txt_b4.Text = num_reference.ToString();

                    // When a bit is off, Pad13 and Pad14 get myBrushcircle and Pad10 gets
                    // myBrushlosange.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Code 0, step 0: no pad is lit.
                        case 0:
                            clik13 = false; clik14 = false; clik10 = false;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.21: only Pad13 is lit.
                        case 1:
                            clik13 = true; clik14 = false; clik10 = false;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            break;
                        #endregion
                        #region 4
                        // Code 4, step 1.61: only Pad10 is lit.
                        case 4:
                            clik13 = false; clik14 = false; clik10 = true;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 5
                        // Code 5 is 4 + 1, step 2.82: Pad13 and Pad10 are lit.
                        case 5:
                            clik10 = true; clik14 = false; clik13 = true;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 3
                        // Code 3 is 2 + 1, step 2.42: Pad13 and Pad14 are lit.
                        case 3:
                            clik13 = true; clik14 = true; clik10 = false;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)myBrushlosange;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                        #endregion
                        #region 7
                        // Code 7, step 4.03: all three pads are lit.
                        case 7:
                            clik10 = true; clik13 = true; clik14 = true;
                            Pad13Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad14Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad10Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh runs after the state fields and fills change.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // This runs on every caught exception, whether or not PauseMonitor was reached.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow for txt_t1, with three steps (0, 1.21, 2.42), device argument 88, and flags
        /// clik26 and clik28.
        /// </summary>
        private void txt_t1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    // Non-numeric text throws and the catch reports it, so nothing is written.
                    double NL = Convert.ToDouble(txt_t1.Text);
                    // 2.42 is both the upper bound and the top step.
                    if (NL < 0 || NL > 2.42)
                    {
                        MessageBox.Show("Please enter a value between 0 and 2.42", "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    // Réglage possible
                    double[] numarray = { 0, 1.21, 2.42 };
                    // équivalence décimale
                    Dictionary<double, int> dicDEC = new Dictionary<double, int>();
                    // Code bits: 1 is Pad26 and 2 is Pad28, so 2.42 maps to 3 and lights both.
                    dicDEC.Add(0, 0);
                    dicDEC.Add(1.21, 1);
                    dicDEC.Add(2.42, 3);

                    // valeur de référence
                    double num_reference = 0;
                    // écart minimal
                    double ecart_min = Math.Abs(num_reference - NL);
                    // Example: 1.9 is 0.69 from 1.21 and 0.52 from 2.42, so 2.42 is chosen and
                    // code 3 is written. An input of 0.6 stays at 0, because 1.21 is not strictly
                    // closer than 0.6 away.
                    for (int i = 1; i < numarray.Length; i++)
                    {

                        if (Math.Abs(numarray[i] - NL) < ecart_min)
                        {
                            // valeur d'écart
                            ecart_min = Math.Abs(numarray[i] - NL);
                            // valeur de référence
                            num_reference = numarray[i];
                        }
                    }

                    // If the write throws, topPower1 and the pads keep their previous values.
                    PauseMonitor();
                    // écriture
                    I2CWrite(88, dicDEC[num_reference]);
                    ResumeMonitor();

                    // topPower1 holds only 0, 1.21 or 2.42.
                    topPower1 = num_reference;

                    // The box is rewritten after the field, in the same order as the other
                    // handlers.
                    txt_t1.Text = num_reference.ToString();

                    // When a bit is off, both pads go back to myBrushcircle.
                    switch (dicDEC[num_reference])
                    {
                        #region 0
                        // Code 0, step 0: neither pad is lit.
                        case 0:
                            clik26 = false; clik28 = false;
                            Pad26Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            Pad28Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 1
                        // Code 1, step 1.21: only Pad26 is lit.
                        case 1:
                            clik26 = true; clik28 = false;
                            Pad26Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad28Shape.Fill = (System.Windows.Media.Brush)myBrushcircle;
                            break;
                        #endregion
                        #region 3
                        // Code 3, step 2.42: both bits are set, so Pad26 and Pad28 are lit.
                        case 3:
                            clik26 = true; clik28 = true;
                            Pad26Shape.Fill = (System.Windows.Media.Brush)red;
                            Pad28Shape.Fill = (System.Windows.Media.Brush)red;
                            break;
                            #endregion
                    }
                    // The refresh runs last, inside the try.
                    btn_refresh_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                // The monitor is resumed even when the failure came from the parse, before any
                // pause.
                ResumeMonitor();
                MessageBox.Show(ex.Message, "QDD_TL", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
    }
}
