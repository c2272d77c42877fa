/*
 * Runs a polling loop that, while the host connection answers pings, reads temperature, supply
 * voltage, sensed current and moving-average power for eight module slots and writes them to
 * window labels. It also holds the timer handlers that sample the same readings into per-slot
 * logs. The loop and the log handlers share the connection: each tick handler calls PauseMonitor,
 * which waits until the loop reports idle through threadIsSleep, then reads, then calls
 * ResumeMonitor. Readings pass through shared fields (currData, voltData, mod_currData) that the
 * measurement helpers set and the power lines read right after, and each slot's power goes through
 * SMA over a queue in pulseQueues that both the loop and the logs feed. The module type picks the
 * offsets: the zero value of moduleType reads temperatures at 22 to 32, while three listed types
 * first write 3 to byte 127 and read 150 to 154 plus 14.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
using ZedGraph;
using System.Windows.Media.Effects;
using System.Timers;
using System.Windows.Forms.Integration;

namespace QSFP_DD
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Endless loop meant for its own thread; it never returns. Each pass pings the host, then
        /// refreshes the eight slots' temperature, module current, controller VCC, sensed current,
        /// supply voltage and power labels. All reads go to connection, so other code that needs
        /// the bus must pause this loop first through PauseMonitor.
        /// </summary>
        public void Monitor()
        {
            while (true)
            {
                // Idles while a pause is requested or there is no connection. Setting
                // threadIsSleep here is what lets PauseMonitor return, and the 50 ms sleep sets
                // how soon the loop notices a pause or a resume.
                if (requestSleep || !connection.IsConnected())
                {
                    threadIsSleep = true;
                    Thread.Sleep(50);
                    continue;
                }
                else if (!requestSleep)
                {
                    // A fresh FWInfo is handed to Ping by ref on each pass; this loop does not
                    // read its contents afterwards.
                    Wrapper.FWInfo ptr = new Wrapper.FWInfo();
                    // Failed pings are counted in usbConTimesLost and a success resets it, so only
                    // consecutive failures count. Starting from 0, failures one to four raise it
                    // to 4, and the fifth, seeing 4 > 3, disconnects.
                    if (!connection.Ping(ref ptr))
                    {
                        if (usbConTimesLost > 3)
                        {
                            connection.Disconnect();
                            // The button and the indicator belong to the UI thread, so they are
                            // changed through the application dispatcher; Invoke blocks this loop
                            // until that change has run.
                            Application.Current.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                b_connect.Content = "Initialize";
                                elps_connection.Fill = Brushes.Red;
                                isConnected = false;
                                }));
                            // The message box is shown from the monitor thread, so this loop stays
                            // blocked here until the user closes it.
                            MessageBox.Show("USB connection lost. Host disconnected.", "CMIS Host", 
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else usbConTimesLost++;
                        // No readings are taken on a failed ping; the next pass pings again, and
                        // once IsConnected reports false the check at the top keeps the loop idle.
                        continue;
                    }
                    else usbConTimesLost = 0;
                    // First pass of temperature readings. Only the zero value of moduleType reads
                    // here; the three listed types read in the second switch, and any other type
                    // reads no temperatures at all.
                    switch (modType)
                    {
                        // The three listed types do nothing in this switch; their temperatures
                        // need a page select first, done below.
                        case moduleType.N400G_4x400: 
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                        {
                        break;
                        }
                        // default(moduleType) is the enum's zero value, whichever member that is.
                        case default(moduleType):
                            {
                                // modSelectedTemperature is indexed 1 to 8 for slots 0 to 7. Its
                                // value 1 to 4 picks one of four 16-bit temperatures (offsets 22,
                                // 24, 30, 32), and any other value leaves the label as it was.
                                switch (modSelectedTemperature[1])
                                {
                                    case 1:
                                        SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[2])
                                {
                                    case 1:
                                        SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[3])
                                {
                                    case 1:
                                        SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[4])
                                {
                                    case 1:
                                        SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[5])
                                {
                                    case 1:
                                        SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[6])
                                {
                                    case 1:
                                        SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 32).ToString("F"));
                                        break;
                                }

                                switch (modSelectedTemperature[7])
                                {
                                    case 1:
                                        SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 32).ToString("F"));
                                        break;
                                }
                                switch (modSelectedTemperature[8])
                                {
                                    case 1:
                                        SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 22).ToString("F"));
                                        break;
                                    case 2:
                                        SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 24).ToString("F"));
                                        break;
                                    case 3:
                                        SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 30).ToString("F"));
                                        break;
                                    case 4:
                                        SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 32).ToString("F"));
                                        break;
                                }
                            break;
                            }
                    }
                    // Second pass for the three listed types. For each slot, 3 goes to byte 127
                    // before its read, so offsets 150, 152 and 154 come from page 3. Offset 14,
                    // the fourth choice, lies below 128 and reads the same on any page.
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                        {
                            // Each page-select write names its slot's module, and it is repeated
                            // per slot because every slot is addressed as its own module.
                            connection.I2CWrite(0, 127, 3);
                            switch (modSelectedTemperature[1])
                            {
                                case 1:
                                    SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod1Temp, TemperatureMeasurement(0, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(1, 127, 3);
                            switch (modSelectedTemperature[2])
                            {
                                case 1:
                                    SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod2Temp, TemperatureMeasurement(1, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(2, 127, 3);
                            switch (modSelectedTemperature[3])
                            {
                                case 1:
                                    SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod3Temp, TemperatureMeasurement(2, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(3, 127, 3);
                            switch (modSelectedTemperature[4])
                            {
                                case 1:
                                    SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod4Temp, TemperatureMeasurement(3, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(4, 127, 3);
                            switch (modSelectedTemperature[5])
                            {
                                case 1:
                                    SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod5Temp, TemperatureMeasurement(4, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(5, 127, 3);
                            switch (modSelectedTemperature[6])
                            {
                                case 1:
                                    SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod6Temp, TemperatureMeasurement(5, 14).ToString("F"));
                                    break;
                            }

                            connection.I2CWrite(6, 127, 3);
                            switch (modSelectedTemperature[7])
                            {
                                case 1:
                                    SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 150).ToString("F"));
                                    break;
                                case 2:
                                    SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 152).ToString("F"));
                                    break;
                                case 3:
                                    SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod7Temp, TemperatureMeasurement(6, 14).ToString("F"));
                                    break;
                            }
                            connection.I2CWrite(7, 127, 3);
                            // For slot 7, choices 1 to 3 also issue the two-argument
                            // I2CWrite(0x7F, 3), which names no module, before the read; choice 4
                            // does not.
                            switch (modSelectedTemperature[8])
                            {
                                case 1:
                                    connection.I2CWrite(0x7F, 3);
                                    SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 150).ToString("F"));
                                    break;
                                case 2:
                                    connection.I2CWrite(0x7F, 3);
                                    SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 152).ToString("F"));
                                    break;
                                case 3:
                                    connection.I2CWrite(0x7F, 3);
                                    SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 154).ToString("F"));
                                    break;
                                case 4:
                                    SetLabel(lbl_mod8Temp, TemperatureMeasurement(7, 14).ToString("F"));
                                    break;
                            }

                            // Module currents are read after every slot has had page 3 selected
                            // above, and they land in mod_currData, which this pass's power lines
                            // use for these three types.
                            SetLabel(lb_modCurrentSenseVal1, modCurrentMeasurement(0).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal2, modCurrentMeasurement(1).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal3, modCurrentMeasurement(2).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal4, modCurrentMeasurement(3).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal5, modCurrentMeasurement(4).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal6, modCurrentMeasurement(5).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal7, modCurrentMeasurement(6).ToString("F") + 'A');
                            SetLabel(lb_modCurrentSenseVal8, modCurrentMeasurement(7).ToString("F") + 'A');

                            break;
                        }
                        // Any other type skips both the page select and the module current reads.
                        default:
                        {
                            break;
                        }
                    }

                    // Controller VCC is read for all eight slots whatever the module type; unlike
                    // the supply voltage below, it is not kept in voltData.
                    SetLabel(lbl_controllerVCC1, connection.Get_VCC(0).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC2, connection.Get_VCC(1).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC3, connection.Get_VCC(2).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC4, connection.Get_VCC(3).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC5, connection.Get_VCC(4).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC6, connection.Get_VCC(5).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC7, connection.Get_VCC(6).ToString("F") + " V");
                    SetLabel(lbl_controllerVCC8, connection.Get_VCC(7).ToString("F") + " V");

                    // Order within each slot matters: GetCurrent_sens sets currData and
                    // SuplyVoltageMeasurements sets voltData, and the power line right after
                    // multiplies those fields. Moving a read would pair one slot's power with
                    // another slot's reading.
                    SetLabel(lbl_controllerCurrent1, GetCurrent_sens(0).ToString("F") + " A");
                    SetLabel(lbl_vs1, SuplyVoltageMeasurements(0).ToString("F") + " V");
                    // A type that is neither one of the three listed nor the zero value matches no
                    // case here, so its power label is not updated.
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                // Power in W is current times supply voltage, smoothed by SMA over
                                // slot 0's queue. With 0.5 A and 3.3 V the new sample is 1.65, and
                                // the label shows the average of it and the earlier samples still
                                // in the queue. These types use the module's own current from
                                // mod_currData.
                                SetLabel(lbl_mpd1,  SMA(pulseQueues.ElementAt(0), mod_currData[0] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                // The zero type uses the board-sensed current just stored in
                                // currData instead.
                                SetLabel(lbl_mpd1, SMA(pulseQueues.ElementAt(0), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent2, GetCurrent_sens(1).ToString("F") + " A");
                    SetLabel(lbl_vs2, SuplyVoltageMeasurements(1).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                // Slot 1 repeats slot 0's steps with its own queue and
                                // mod_currData entry; slots 2 to 7 below follow the same pattern.
                                SetLabel(lbl_mpd2, SMA(pulseQueues.ElementAt(1), mod_currData[1] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd2, SMA(pulseQueues.ElementAt(1), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent3, GetCurrent_sens(2).ToString("F") + " A");
                    SetLabel(lbl_vs3, SuplyVoltageMeasurements(2).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd3, SMA(pulseQueues.ElementAt(2), mod_currData[2] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd3, SMA(pulseQueues.ElementAt(2), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent4, GetCurrent_sens(3).ToString("F") + " A");
                    SetLabel(lbl_vs4, SuplyVoltageMeasurements(3).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd4, SMA(pulseQueues.ElementAt(3), mod_currData[3] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd4, SMA(pulseQueues.ElementAt(3), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent5, GetCurrent_sens(4).ToString("F") + " A");
                    SetLabel(lbl_vs5, SuplyVoltageMeasurements(4).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd5, SMA(pulseQueues.ElementAt(4), mod_currData[4] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd5, SMA(pulseQueues.ElementAt(4), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent6, GetCurrent_sens(5).ToString("F") + " A");
                    SetLabel(lbl_vs6, SuplyVoltageMeasurements(5).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd6, SMA(pulseQueues.ElementAt(5), mod_currData[5] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd6, SMA(pulseQueues.ElementAt(5), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }
                    SetLabel(lbl_controllerCurrent7, GetCurrent_sens(6).ToString("F") + " A");
                    SetLabel(lbl_vs7, SuplyVoltageMeasurements(6).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd7, SMA(pulseQueues.ElementAt(6), mod_currData[6] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd7, SMA(pulseQueues.ElementAt(6), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }

                    SetLabel(lbl_controllerCurrent8, GetCurrent_sens(7).ToString("F") + " A");
                    SetLabel(lbl_vs8, SuplyVoltageMeasurements(7).ToString("F") + " V");
                    switch (modType)
                    {
                        case moduleType.N400G_4x400:
                        case moduleType.N100G_4x200:
                        case moduleType.N100G_2x400:
                            {
                                SetLabel(lbl_mpd8, SMA(pulseQueues.ElementAt(7), mod_currData[7] * voltData).ToString("F") + " W");
                                break;
                            }
                        case default(moduleType):
                            {
                                SetLabel(lbl_mpd8, SMA(pulseQueues.ElementAt(7), currData * voltData).ToString("F") + " W");
                                break;
                            }
                    }
                }
            }
        }

        //****Monitoring Parameters****
        public double SMA(Queue<double> q, double data)
        {
            // Moving average over at most period samples: once the queue holds period entries, the
            // oldest is dropped before the new one is added. With period 4 and queue 1, 2, 3, 4,
            // adding 8 drops 1 and returns (2+3+4+8)/4 = 4.25. The queue belongs to the caller and
            // keeps its state between calls. Only one entry is dropped per call, so a queue
            // already longer than period stays that long. period must be at least 1: with 0 the
            // first call dequeues an empty queue, which throws.
            if (q.Count() >= period)
                q.Dequeue();
            // The new sample is added after the trim, so it is always part of the average.
            q.Enqueue(data);
            // The average covers every entry, so before the queue fills, for example after two
            // calls, the result averages just those two samples.
            return q.Average();
        }

        /// <summary>
        /// Signed 16-bit value at offset of the module, high byte first, in 1/256 degrees C.
        /// </summary>
        public float TemperatureMeasurement(byte module, byte offset)
        {
            // The cast to short turns raw values from 0x8000 up into negatives: 0x1A80 (6784)
            // gives 26.50, and 0xFF00 becomes -256 and so -1.00. Dividing a 16-bit integer by 256
            // keeps the 1/256 steps exactly in a float.
            return (short)connection.ReadXBuffer(module, offset) / 256f;
        }

        /// <summary>
        /// Current the board senses on the module's slot, in A, kept in currData.
        /// </summary>
        public double GetCurrent_sens(byte module)
        {
            // The stored currData is what the zero type's power line in Monitor multiplies right
            // after this call for the same slot; the log handlers use the return value instead.
            currData = connection.GetCurrent_sens(module);
            return currData;
        }

        /// <summary>
        /// Module supply voltage in 100 uV units, in V, kept in voltData: bytes 26-27 on the TL2
        /// (SFF-8636 map), bytes 16-17 on the CMIS types.
        /// </summary>
        public float SuplyVoltageMeasurements(byte module)
        {
            // Raw 33000 gives 3.3 V (33000 / 10000). The value stays in voltData, which Monitor's
            // power line multiplies right after this call.
            voltData = connection.ReadXBuffer(module, (byte)(modType == moduleType.ML4062_TL2 ? 26 : 0x10)) / 10000f;
            return voltData;
        }

        /// <summary>
        /// The module's own current report, read from the page the monitor has just selected (page
        /// 3): the 16-bit value at offset 156, after the temperatures at 150-154, taken as mA (no
        /// file gives the unit). Kept in mod_currData[module], in A.
        /// </summary>
        public float modCurrentMeasurement(byte module)
        {
            // Raw 1500 gives 1.5 A. The stored entry is what the power lines of the three listed
            // types in Monitor read for this slot.
            mod_currData[module] = connection.ReadXBuffer(module, 156) / 1000f;
            return mod_currData[module];
        }

        /// <summary>
        /// Asks the monitor loop to idle and returns once it does (threadIsSleep) while the pause
        /// is still requested. While waiting, the window's dispatcher keeps running, since the
        /// monitor thread may be waiting on it to set a label.
        /// </summary>
        public void PauseMonitor()
        {
            // threadIsSleep is cleared first because the Monitor loop never clears it: a true left
            // over from an earlier pause would otherwise let this method return while the loop is
            // in the middle of a pass.
            threadIsSleep = false;
            requestSleep = true;
            // Leaves only when the loop has idled and the pause is still in force. It relies on
            // the Monitor loop running on another thread to set threadIsSleep, and the wait has no
            // timeout.
            while (!threadIsSleep || !requestSleep)
            {
                // A handler run by the dispatcher below may have resumed the monitor: request the
                // pause again and wait for the monitor to idle again.
                if (!requestSleep)
                {
                    threadIsSleep = false;
                    requestSleep = true;
                }
                // An Invoke at Background priority from the UI thread first runs the dispatcher
                // items queued at higher priorities, such as a label update the monitor thread is
                // blocked on, so the loop can finish its pass and reach its idle check.
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                // The 1 ms sleep keeps the wait from spinning flat out; the loop notices the
                // request only after finishing the pass it is in, plus up to 50 ms.
                Thread.Sleep(1);
            }
        }

        public void ResumeMonitor()
        {
            // The loop sees the cleared flag within its 50 ms idle sleep. threadIsSleep stays true
            // until the next PauseMonitor clears it, and this method does not wait for the loop to
            // restart.
            requestSleep = false;
        }


        //****Update PMDI Values All - Event Handler****
        public void StartLogging_all()
        {
            // Slot 8 of logTimers holds the all-modules timer, and slots 0 to 7 hold the
            // per-module ones. A WinForms Timer raises Tick through the message loop of the thread
            // that creates it, so when it is started from the UI thread the handler runs there and
            // can set buttons directly.
            try
            {
                logTimers[8] = new System.Windows.Forms.Timer();
                logTimers[8].Tick += new EventHandler(timer_Elapsed_all);
                // interval[8] is in seconds, so 5 becomes 5000 ms. The Interval setter rejects
                // values below 1, so an interval of 0 throws, the empty catch swallows it and the
                // timer never starts.
                logTimers[8].Interval = (int)(interval[8] * 1000);
                logTimers[8].Start();
            }
            catch (Exception)
            {
            }
        }

        private void timer_Elapsed_all(object sender, EventArgs e)
        {
            // Elapsed time is the sum of nominal intervals, not a clock reading, so a 5 s interval
            // logs 5, 10, 15 and so on even if ticks arrive late.
            secElapsed[8] += interval[8];
            SetLabel(lbl_elapsedTime, secElapsed[8].ToString() + " s");
            // All bus reads for this tick sit between PauseMonitor and ResumeMonitor, so the
            // Monitor loop is idle while they run.
            PauseMonitor();
            for (int i = 0; i < 8; i++)
            {
                // Same offsets as Monitor: the three listed types write the page select and read
                // 150, 152, 154 and 14, and the zero type reads 22, 24, 30 and 32. Any other type
                // adds no temperatures, so its temperature logs then stay shorter than its time
                // list.
                switch (modType)
                {
                    case moduleType.N400G_4x400:
                    case moduleType.N100G_4x200:
                    case moduleType.N100G_2x400:
                        {
                            connection.I2CWrite(127, 3);
                            tempValuesLog1[i].Add(TemperatureMeasurement((byte)i, 150));
                            tempValuesLog2[i].Add(TemperatureMeasurement((byte)i, 152));
                            tempValuesLog3[i].Add(TemperatureMeasurement((byte)i, 154));
                            tempValuesLog4[i].Add(TemperatureMeasurement((byte)i, 14));
                            break;
                        }
                    case default(moduleType):
                    {
                            tempValuesLog1[i].Add(TemperatureMeasurement((byte)i, 22));
                            tempValuesLog2[i].Add(TemperatureMeasurement((byte)i, 24));
                            tempValuesLog3[i].Add(TemperatureMeasurement((byte)i, 30));
                            tempValuesLog4[i].Add(TemperatureMeasurement((byte)i, 32));
                            break;
                        }
                }
                
                // The current and voltage lists get this tick's values first, so Last() on the
                // next step returns exactly these two readings.
                contCurrSens[i].Add(GetCurrent_sens((byte)i));
                modVoltSens[i].Add(SuplyVoltageMeasurements((byte)i));
                
                // The newest current x voltage pair feeds the moving average: one entry per tick.
                pwrAverage[i].Add(SMA(pulseQueues.ElementAt(i), contCurrSens[i].Last() * modVoltSens[i].Last()));
                // The module's own time list, so its graph can show this run.
                timeValues[i].Add((double)secElapsed[8]);
            }
            // Here the monitor resumes before the stop check, while the per-slot handlers resume
            // after it; the check uses no connection, so in both orders every bus read stays
            // inside the pause.
            ResumeMonitor();
            // timeValues[8] is the all-modules time axis and gains one entry per tick, next to the
            // per-slot entries added in the loop.
            timeValues[8].Add((double)secElapsed[8]);
            // Stops once another tick would go past the duration. With interval 5 and duration 20,
            // ticks come at 5, 10, 15 and 20; at 15 the test 15 > 15 fails, at 20 it holds, so
            // four samples are taken. With interval 3 and duration 10 the run stops at 9 (9 > 7)
            // after three samples.
            if(secElapsed[8] > duration[8] - interval[8])
            {
                // Disabling the timer stops further ticks, and isLogging, the all-modules button
                // text and every per-slot start button return to their idle state.
                logTimers[8].Enabled = false;
                isLogging = false;
                b_startLog_all.Content = "Start logging";
                b_LogFile_all.IsEnabled = true;
                b_startLog1.IsEnabled = true;
                b_startLog2.IsEnabled = true;
                b_startLog3.IsEnabled = true;
                b_startLog4.IsEnabled = true;
                b_startLog5.IsEnabled = true;
                b_startLog6.IsEnabled = true;
                b_startLog7.IsEnabled = true;
                b_startLog8.IsEnabled = true;
            }
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging1()
        {
            try
            {
                logTimers[0] = new System.Windows.Forms.Timer();
                logTimers[0].Tick += new EventHandler(timer_Elapsed1);
                logTimers[0].Interval = (int)(interval[0] * 1000);
                logTimers[0].Start();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Per-tick sampling for module 0: the same steps as one pass of the all-modules loop, with
        /// slot 0's counters, interval and duration.
        /// </summary>
        private void timer_Elapsed1(object sender, EventArgs e)
        {
            secElapsed[0] += interval[0];
            PauseMonitor();
            switch (modType)
            {
                case moduleType.N400G_4x400:
                case moduleType.N100G_4x200:
                case moduleType.N100G_2x400:
                    {
                        connection.I2CWrite(127, 3);
                        tempValuesLog1[0].Add(TemperatureMeasurement(0, 150));
                        tempValuesLog2[0].Add(TemperatureMeasurement(0, 152));
                        tempValuesLog3[0].Add(TemperatureMeasurement(0, 154));
                        tempValuesLog4[0].Add(TemperatureMeasurement(0, 14));
                        break;
                    }
                case default(moduleType):
                    {
                        tempValuesLog1[0].Add(TemperatureMeasurement(0, 22));
                        tempValuesLog2[0].Add(TemperatureMeasurement(0, 24));
                        tempValuesLog3[0].Add(TemperatureMeasurement(0, 30));
                        tempValuesLog4[0].Add(TemperatureMeasurement(0, 32));
                        break;
                    }
            }
            
            // These calls also refresh the shared currData and voltData fields, but the loop is
            // paused until ResumeMonitor and rereads both before it uses them.
            contCurrSens[0].Add(GetCurrent_sens(0));
            modVoltSens[0].Add(SuplyVoltageMeasurements(0));
            
                // As in the all-modules handler, the newest pair feeds the moving average.
                pwrAverage[0].Add(SMA(pulseQueues.ElementAt(0), contCurrSens[0].Last() * modVoltSens[0].Last()));
                timeValues[0].Add((double)secElapsed[0]);
            // Same stop rule as the all-modules timer: the last tick is the first whose elapsed
            // time exceeds duration minus interval.
            if (secElapsed[0] > duration[0] - interval[0])
            {
                // Re-enabling the show button lets the finished log be viewed; StartLogAsync
                // turned it off when the run began.
                logTimers[0].Enabled = false;
                b_startLog1.IsEnabled = true;
                b_showLog1.IsEnabled = true;
            }
                // The monitor restarts only after this tick's samples are recorded and the stop
                // check has run.
                ResumeMonitor();
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging2()
        {
            // Same setup as StartLogging1, for slot 1; a new timer replaces the array entry on
            // every call.
            try
            {
                logTimers[1] = new System.Windows.Forms.Timer();
                logTimers[1].Tick += new EventHandler(timer_Elapsed2);
                logTimers[1].Interval = (int)(interval[1] * 1000);
                logTimers[1].Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Per-tick sampling for module 2. The page select comes first and offset 14 fills the
        /// fourth log.
        /// </summary>
        private void timer_Elapsed2(object sender, EventArgs e)
        {
            // Slot 1's elapsed seconds grow by its own interval, independent of the other slots'
            // timers.
            secElapsed[1] += interval[1];
            PauseMonitor();
            switch (modType)
            {
                case moduleType.N400G_4x400:
                case moduleType.N100G_4x200:
                case moduleType.N100G_2x400:
                    {
                        connection.I2CWrite(127, 3);
                        tempValuesLog1[1].Add(TemperatureMeasurement(1, 150));
                        tempValuesLog2[1].Add(TemperatureMeasurement(1, 152));
                        tempValuesLog3[1].Add(TemperatureMeasurement(1, 154));
                        tempValuesLog4[1].Add(TemperatureMeasurement(1, 14));
                        break;
                    }
                case default(moduleType):
                    {
                        tempValuesLog1[1].Add(TemperatureMeasurement(1, 22));
                        tempValuesLog2[1].Add(TemperatureMeasurement(1, 24));
                        tempValuesLog3[1].Add(TemperatureMeasurement(1, 30));
                        tempValuesLog4[1].Add(TemperatureMeasurement(1, 32));
                        break;
                    }
            }
            contCurrSens[1].Add(GetCurrent_sens(1));
            modVoltSens[1].Add(SuplyVoltageMeasurements(1));
            
            // SMA shares slot 1's queue with the Monitor loop, so the logged average can include
            // samples the loop added between two ticks.
            pwrAverage[1].Add(SMA(pulseQueues.ElementAt(1), contCurrSens[1].Last() * modVoltSens[1].Last()));
            timeValues[1].Add((double)secElapsed[1]);
            // Same stop rule as the other slots; for example interval 10 and duration 60 take
            // samples at 10 through 60.
            if (secElapsed[1] > duration[1] - interval[1])
            {
                logTimers[1].Enabled = false;
                b_startLog2.IsEnabled = true;
                b_showLog2.IsEnabled = true;
            }
            ResumeMonitor();
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging3()
        {
            // Slot 2's timer is set up the same way as slots 0 and 1.
            try
            {
                logTimers[2] = new System.Windows.Forms.Timer();
                logTimers[2].Tick += new EventHandler(timer_Elapsed3);
                logTimers[2].Interval = (int)(interval[2] * 1000);
                logTimers[2].Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Per-tick sampling for module 3. As with module 2, the page select comes first and
        /// offset 14 fills the fourth log.
        /// </summary>
        private void timer_Elapsed3(object sender, EventArgs e)
        {
            // Slot 2's counters advance before the pause, so the time recorded below matches this
            // tick even if the pause waits.
            secElapsed[2] += interval[2];
            PauseMonitor();
            switch (modType)
            {
                case moduleType.N400G_4x400:
                case moduleType.N100G_4x200:
                case moduleType.N100G_2x400:
                    {
                        connection.I2CWrite(127, 3);
                        tempValuesLog1[2].Add(TemperatureMeasurement(2, 150));
                        tempValuesLog2[2].Add(TemperatureMeasurement(2, 152));
                        tempValuesLog3[2].Add(TemperatureMeasurement(2, 154));
                        tempValuesLog4[2].Add(TemperatureMeasurement(2, 14));
                        break;
                    }
                case default(moduleType):
                    {
                        tempValuesLog1[2].Add(TemperatureMeasurement(2, 22));
                        tempValuesLog2[2].Add(TemperatureMeasurement(2, 24));
                        tempValuesLog3[2].Add(TemperatureMeasurement(2, 30));
                        tempValuesLog4[2].Add(TemperatureMeasurement(2, 32));
                        break;
                    }
            }
            contCurrSens[2].Add(GetCurrent_sens(2));
            modVoltSens[2].Add(SuplyVoltageMeasurements(2));
            
            // The power sample is current times voltage from the two lists just appended: 0.4 A
            // and 3.3 V give 1.32 before averaging.
            pwrAverage[2].Add(SMA(pulseQueues.ElementAt(2), contCurrSens[2].Last() * modVoltSens[2].Last()));
            timeValues[2].Add((double)secElapsed[2]);
            // The run ends on the first tick past duration minus interval, after which the show
            // button is re-enabled.
            if (secElapsed[2] > duration[2] - interval[2])
            {
                logTimers[2].Enabled = false;
                b_startLog3.IsEnabled = true;
                b_showLog3.IsEnabled = true;
            }
            ResumeMonitor();
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging4()
        {
            try
            {
                // Slots 3 to 7 set up their timers the same way as slot 0, and their ticks go
                // through LogModule.
                logTimers[3] = new System.Windows.Forms.Timer();
                logTimers[3].Tick += new EventHandler(timer_Elapsed4);
                logTimers[3].Interval = (int)(interval[3] * 1000);
                logTimers[3].Start();
            }
            catch (Exception)
            {
            }
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging5()
        {
            try
            {
                logTimers[4] = new System.Windows.Forms.Timer();
                logTimers[4].Tick += new EventHandler(timer_Elapsed5);
                logTimers[4].Interval = (int)(interval[4] * 1000);
                logTimers[4].Start();
            }
            catch (Exception)
            {
            }
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging6()
        {
            try
            {
                logTimers[5] = new System.Windows.Forms.Timer();
                logTimers[5].Tick += new EventHandler(timer_Elapsed6);
                logTimers[5].Interval = (int)(interval[5] * 1000);
                logTimers[5].Start();
            }
            catch (Exception)
            {
            }
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging7()
        {
            try
            {
                logTimers[6] = new System.Windows.Forms.Timer();
                logTimers[6].Tick += new EventHandler(timer_Elapsed7);
                logTimers[6].Interval = (int)(interval[6] * 1000);
                logTimers[6].Start();
            }
            catch (Exception)
            {
            }
        }

        //****Update PMDI Values - Event Handler****
        public void StartLogging8()
        {
            try
            {
                logTimers[7] = new System.Windows.Forms.Timer();
                logTimers[7].Tick += new EventHandler(timer_Elapsed8);
                logTimers[7].Interval = (int)(interval[7] * 1000);
                logTimers[7].Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Slots 3 to 7 each forward to LogModule with their zero-based slot and matching start and
        /// show buttons, so one body serves five timers.
        /// </summary>
        private void timer_Elapsed4(object sender, EventArgs e)
        {
            LogModule(3, b_startLog4, b_showLog4);
        }

        private void timer_Elapsed5(object sender, EventArgs e)
        {
            LogModule(4, b_startLog5, b_showLog5);
        }

        private void timer_Elapsed6(object sender, EventArgs e)
        {
            LogModule(5, b_startLog6, b_showLog6);
        }

        private void timer_Elapsed7(object sender, EventArgs e)
        {
            LogModule(6, b_startLog7, b_showLog7);
        }

        private void timer_Elapsed8(object sender, EventArgs e)
        {
            LogModule(7, b_startLog8, b_showLog8);
        }

        /// <summary>
        /// Per-tick sampling for one module slot, as timer_Elapsed1..3 do for slots 0 to 2.
        /// </summary>
        private void LogModule(int slot, Button startButton, Button showButton)
        {
            // The slot index doubles as the module address for the connection; the callers pass 3
            // to 7.
            byte module = (byte)slot;
            secElapsed[slot] += interval[slot];
            PauseMonitor();
            switch (modType)
            {
                case moduleType.N400G_4x400:
                case moduleType.N100G_4x200:
                case moduleType.N100G_2x400:
                    {
                        // The page-select write names this module explicitly, as the Monitor loop
                        // does, before the reads at 150 to 154 and 14.
                        connection.I2CWrite(module, 127, 3);
                        tempValuesLog1[slot].Add(TemperatureMeasurement(module, 150));
                        tempValuesLog2[slot].Add(TemperatureMeasurement(module, 152));
                        tempValuesLog3[slot].Add(TemperatureMeasurement(module, 154));
                        tempValuesLog4[slot].Add(TemperatureMeasurement(module, 14));
                        break;
                    }
                case default(moduleType):
                    {
                        tempValuesLog1[slot].Add(TemperatureMeasurement(module, 22));
                        tempValuesLog2[slot].Add(TemperatureMeasurement(module, 24));
                        tempValuesLog3[slot].Add(TemperatureMeasurement(module, 30));
                        tempValuesLog4[slot].Add(TemperatureMeasurement(module, 32));
                        break;
                    }
            }
            // Current and voltage are appended before the power sample, which multiplies their
            // Last() values.
            contCurrSens[slot].Add(GetCurrent_sens(module));
            modVoltSens[slot].Add(SuplyVoltageMeasurements(module));
            // The average shares this slot's queue with the Monitor loop, as in the other
            // handlers.
            pwrAverage[slot].Add(SMA(pulseQueues.ElementAt(slot), contCurrSens[slot].Last() * modVoltSens[slot].Last()));
            timeValues[slot].Add((double)secElapsed[slot]);
            // With interval 2 and duration 60 the last sample falls at 60, since 58 > 58 fails and
            // 60 > 58 holds.
            if (secElapsed[slot] > duration[slot] - interval[slot])
            {
                logTimers[slot].Enabled = false;
                startButton.IsEnabled = true;
                showButton.IsEnabled = true;
            }
            // Resumes only after every read and the stop check, so the loop never runs during this
            // tick's bus access.
            ResumeMonitor();
        }

        /// <summary>
        /// Starts logging one module slot with the interval and duration of the logging inputs, or,
        /// with cancel, stops that slot's log.
        /// </summary>
        private System.Threading.Tasks.Task StartLogAsync(int slot, bool cancel = false)
        {
            // Show buttons are listed in slot order, so showButtons[slot] matches the zero-based
            // slot.
            Button[] showButtons = { b_showLog1, b_showLog2, b_showLog3, b_showLog4, b_showLog5, b_showLog6, b_showLog7, b_showLog8 };
            // Cancelling only disables the timer; the samples taken so far stay in the lists.
            if (cancel)
            {
                logTimers[slot].Enabled = false;
                // Only a log that holds samples can be shown.
                showButtons[slot].IsEnabled = tempValuesLog1[slot].Count > 0;
                return System.Threading.Tasks.Task.CompletedTask;
            }
            int intervalValue, durationValue;
            // The same checks and message as b_startLog_all_Click.
            if (!int.TryParse(txt_interval_all.Text, out intervalValue))
            {
                // On input that is not a whole number, such as "2.5" or an empty box, the box is
                // cleared and nothing else changes. Zero and negative numbers pass this check.
                MessageBox.Show("Please enter a valid value.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                txt_interval_all.Text = "";
                return System.Threading.Tasks.Task.CompletedTask;
            }
            if (!int.TryParse(txt_duration_all.Text, out durationValue))
            {
                MessageBox.Show("Please enter a valid value.", "Invalid input", MessageBoxButton.OK, MessageBoxImage.Warning);
                txt_duration_all.Text = "";
                return System.Threading.Tasks.Task.CompletedTask;
            }
            // The slot's logs are cleared before its timer starts, so every list begins empty and
            // gains one entry per tick. pulseQueues is not cleared, so the first averages still
            // include earlier samples in the slot's queue.
            tempValuesLog1[slot].Clear();
            tempValuesLog2[slot].Clear();
            tempValuesLog3[slot].Clear();
            tempValuesLog4[slot].Clear();
            modVoltSens[slot].Clear();
            pwrAverage[slot].Clear();
            contCurrSens[slot].Clear();
            timeValues[slot].Clear();
            // interval keeps the whole seconds typed, and the next line scales the duration, so 5
            // with minutes selected becomes 300 s. With no selection (index -1) that lookup falls
            // outside the array and throws.
            interval[slot] = intervalValue;
            // cb_duration_all: 0 = seconds, 1 = minutes, 2 = hours.
            duration[slot] = durationValue * new int[] { 1, 60, 3600 }[cb_duration_all.SelectedIndex];
            // secElapsed restarts at 0, so the first tick records one interval.
            secElapsed[slot] = 0;
            // The show button stays off until the timer's stop branch or a cancel turns it back
            // on.
            showButtons[slot].IsEnabled = false;
            // Each slot records its own start time right before its timer starts.
            switch (slot)
            {
                case 0: logStartTime1 = DateTime.Now; StartLogging1(); break;
                case 1: logStartTime2 = DateTime.Now; StartLogging2(); break;
                case 2: logStartTime3 = DateTime.Now; StartLogging3(); break;
                case 3: logStartTime4 = DateTime.Now; StartLogging4(); break;
                case 4: logStartTime5 = DateTime.Now; StartLogging5(); break;
                case 5: logStartTime6 = DateTime.Now; StartLogging6(); break;
                case 6: logStartTime7 = DateTime.Now; StartLogging7(); break;
                case 7: logStartTime8 = DateTime.Now; StartLogging8(); break;
            }
            // All the work is synchronous; the returned task is already complete, so awaiting it
            // adds no delay.
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
