/*
 * Opens a window that plots logged readings against time on a ZedGraph chart, hosted in WPF
 * through a WindowsFormsHost. The series are four temperatures, a module voltage and a power
 * average. The constructor keeps the caller's lists, copies them into arrays and then point lists,
 * and attaches those to curves found by their titles. It then fits the axes to the first
 * temperature series. The checkbox handlers show or hide curves and refit the axes through
 * ScaleGraph to the series just shown. The voltage and power handlers also uncheck and hide every
 * other series, so the chart shows only one unit at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Forms.Integration;
using ZedGraph;
using System.Drawing;

namespace QSFP_DD
{
    /// <summary>
    /// Interaction logic for TemperatureLogWin.xaml
    /// </summary>
    public partial class TemperatureLogWin : Window
    {
        /// <summary>
        /// WinForms chart control; it becomes the child of the WindowsFormsHost in the constructor.
        /// </summary>
        private ZedGraphControl tempLogGraph;

        /// <summary>
        /// Curve handles kept only for styling; later code reaches the curves through CurveList by
        /// title instead.
        /// </summary>
        private LineItem tempLineItem1;
        private LineItem tempLineItem2;
        private LineItem tempLineItem3;
        private LineItem tempLineItem4;
        private LineItem modVoltageLine;
        private LineItem MPDLine;

        /// <summary>
        /// x holds the times; y1 to y4 hold the temperatures, y5 the voltage and y6 the power, all
        /// as doubles at the same index.
        /// </summary>
        private double[] x;
        private double[] y1;
        private double[] y2;
        private double[] y3;
        private double[] y4;
        private double[] y5;
        private double[] y6;

        /// <summary>
        /// These hold the caller's list objects, so the handlers rescale from the same lists the
        /// window was built with.
        /// </summary>
        private List<float> tempValuesLog1;
        private List<float> tempValuesLog2;
        private List<float> tempValuesLog3;
        private List<float> tempValuesLog4;
        private List<double> timeValues;

        private List<double> modVoltSens;
        private List<double> pwrAverage;

        /// <summary>
        /// One point list per curve; each pairs a time with a reading of the same index.
        /// </summary>
        PointPairList tempPoints1 = new PointPairList();
        PointPairList tempPoints2 = new PointPairList();
        PointPairList tempPoints3 = new PointPairList();
        PointPairList tempPoints4 = new PointPairList();
        PointPairList modVoltagePoints = new PointPairList();
        PointPairList MPDPoints = new PointPairList();

        public TemperatureLogWin(string module, List<float> tempValuesLog1, List<float> tempValuesLog2, List<float> tempValuesLog3, List<float> tempValuesLog4,
                                List<double> modVoltSens, List<double> pwrAverage, List<double> timeValues, DateTime startLogTime)
        {
            InitializeComponent();
            // Only the short time of the log start is shown, not its date.
            lbl_datetime.Content = startLogTime.ToShortTimeString();
            this.tempValuesLog1 = tempValuesLog1;
            this.tempValuesLog2 = tempValuesLog2;
            this.tempValuesLog3 = tempValuesLog3;
            this.tempValuesLog4 = tempValuesLog4;
            this.modVoltSens = modVoltSens;
            this.pwrAverage = pwrAverage;
            this.timeValues = timeValues;

            tempLogGraph = new ZedGraphControl();

            // The ZedGraphControl is a WinForms control, so it must sit inside the WPF host to be
            // drawn in this window.
            WFH_TempLogGraph.Child = tempLogGraph;

            // Curves start with no points; their titles double as the keys for later CurveList
            // lookups, so a title and every lookup of it must match.
            tempLineItem1 = tempLogGraph.GraphPane.AddCurve("Temperature1", null, Color.MidnightBlue);
            tempLineItem2 = tempLogGraph.GraphPane.AddCurve("Temperature2", null, Color.MediumVioletRed);
            tempLineItem3 = tempLogGraph.GraphPane.AddCurve("Temperature3", null, Color.SteelBlue);
            tempLineItem4 = tempLogGraph.GraphPane.AddCurve("Temperature4", null, Color.ForestGreen);

            modVoltageLine = tempLogGraph.GraphPane.AddCurve("Module Voltage", null, Color.BlueViolet);
            MPDLine = tempLogGraph.GraphPane.AddCurve("Power Average", null, Color.DarkBlue);
            

            // Each series gets a slightly different width, symbol shape and border color so
            // overlapping lines stay distinguishable.
            tempLineItem1.Line.Width = 4.00f;
            tempLineItem1.Symbol.Size = 4.00f;
            tempLineItem1.Symbol.Type = SymbolType.XCross;
            tempLineItem1.Symbol.Border.Color = Color.PaleVioletRed;
            tempLineItem1.Symbol.Border.Width = 3f;

            tempLineItem2.Line.Width = 4.10f;
            tempLineItem2.Symbol.Size = 4.10f;
            tempLineItem2.Symbol.Type = SymbolType.Circle;
            tempLineItem2.Symbol.Border.Color = Color.YellowGreen;
            tempLineItem2.Symbol.Border.Width = 3f;

            tempLineItem3.Line.Width = 4.20f;
            tempLineItem3.Symbol.Size = 4.20f;
            tempLineItem3.Symbol.Type = SymbolType.Triangle;
            tempLineItem3.Symbol.Border.Color = Color.Gold;
            tempLineItem3.Symbol.Border.Width = 3f;

            tempLineItem4.Line.Width = 4.30f;
            tempLineItem4.Symbol.Size = 4.30f;
            tempLineItem4.Symbol.Type = SymbolType.Star;
            tempLineItem4.Symbol.Border.Color = Color.Fuchsia;
            tempLineItem4.Symbol.Border.Width = 3f;

            modVoltageLine.Line.Width = 4.4f;
            modVoltageLine.Symbol.Size = 4.4f;
            modVoltageLine.Symbol.Type = SymbolType.Default;
            modVoltageLine.Symbol.Border.Color = Color.HotPink;
            modVoltageLine.Symbol.Border.Width = 3;

            MPDLine.Line.Width = 4.4f;
            MPDLine.Symbol.Size = 4.4f;
            MPDLine.Symbol.Type = SymbolType.VDash;
            MPDLine.Symbol.Border.Color = Color.DarkOrange;
            MPDLine.Symbol.Border.Width = 3;


            // PaneList[0] is the same pane that GraphPane returns, so these settings style the
            // chart that holds the curves.
            tempLogGraph.MasterPane.PaneList[0].Title.Text = "Temp Log - " + module;
            tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";
            tempLogGraph.MasterPane.PaneList[0].XAxis.Title.Text = "Time (s)";

            tempLogGraph.MasterPane.PaneList[0].YAxis.Scale.MaxAuto = true;
            tempLogGraph.MasterPane.PaneList[0].YAxis.Scale.MinAuto = true;

            tempLogGraph.MasterPane.PaneList[0].Chart.Fill.Color = Color.Black;
            tempLogGraph.MasterPane.PaneList[0].Chart.Fill.Brush = new SolidBrush(Color.WhiteSmoke);

            tempLogGraph.MasterPane.PaneList[0].Fill.Color = Color.LightSteelBlue;

            // Every array is sized by the first temperature list, so each other list must have at
            // least that many items or the indexing below throws ArgumentOutOfRangeException.
            x = new double[tempValuesLog1.Count];
            y1 = new double[tempValuesLog1.Count];
            y2 = new double[tempValuesLog1.Count];
            y3 = new double[tempValuesLog1.Count];
            y4 = new double[tempValuesLog1.Count];

            y5 = new double[tempValuesLog1.Count];

            y6 = new double[tempValuesLog1.Count];



            // Widens the float temperatures to double and copies every series by position.
            for (int i = 0; i < tempValuesLog1.Count; i++)
            {
                x[i] = timeValues[i];
                y1[i] = tempValuesLog1[i];
                y2[i] = tempValuesLog2[i];
                y3[i] = tempValuesLog3[i];
                y4[i] = tempValuesLog4[i];

                y5[i] = modVoltSens[i];

                y6[i] = pwrAverage[i];
            }

            // Pairs each reading with the time of the same index to build the curve points.
            for (int i = 0; i < tempValuesLog1.Count; i++)
            {
                tempPoints1.Add(x[i], y1[i]);
                tempPoints2.Add(x[i], y2[i]);
                tempPoints3.Add(x[i], y3[i]);
                tempPoints4.Add(x[i], y4[i]);

                modVoltagePoints.Add(x[i], y5[i]);

                MPDPoints.Add(x[i], y6[i]);
            }

            // Replaces each curve's empty point list with the filled one.
            tempLogGraph.GraphPane.CurveList["Temperature1"].Points = tempPoints1;
            tempLogGraph.GraphPane.CurveList["Temperature2"].Points = tempPoints2;
            tempLogGraph.GraphPane.CurveList["Temperature3"].Points = tempPoints3;
            tempLogGraph.GraphPane.CurveList["Temperature4"].Points = tempPoints4;

            tempLogGraph.GraphPane.CurveList["Module Voltage"].Points = modVoltagePoints;

            tempLogGraph.GraphPane.CurveList["Power average"].Points = MPDPoints;

            // The first view fits the axes to the first temperature series only.
            ScaleGraph(this.tempValuesLog1, this.timeValues);
        }

        /// <summary>
        /// Fits both axes to one series and its times. Each axis is padded by 15.99% of its span on
        /// either side, and the Y axis gets an extra 0.5. An empty list makes Min or Max throw
        /// InvalidOperationException.
        /// </summary>
        public void ScaleGraph(List<float> YtempValuesLog, List<double> XtimeValues)
        {
            // Despite their names, maxYTemp holds the lowest value and maxXTemp the highest;
            // below, maxXTime is the earliest time and maxYTime the latest.
            double maxYTemp = Convert.ToDouble(YtempValuesLog.Min());
            double maxXTemp = Convert.ToDouble(YtempValuesLog.Max());

            double maxXTime = Convert.ToDouble(XtimeValues.Min());
            double maxYTime = Convert.ToDouble(XtimeValues.Max());

            // For readings from 20 to 30 the span is 10, so the axis runs from 20 − 0.5 − 1.599 =
            // 17.901 to 30 + 0.5 + 1.599 = 32.099. A flat series still gets a 1-unit range.
            tempLogGraph.GraphPane.YAxis.Scale.Min = maxYTemp - 0.5 - (maxXTemp - maxYTemp) * 0.1599;
            tempLogGraph.GraphPane.YAxis.Scale.Max = maxXTemp + 0.5 + (maxXTemp - maxYTemp) * 0.1599;

            // For times from 0 to 100 the X axis runs from −15.99 to 115.99.
            tempLogGraph.GraphPane.XAxis.Scale.Min = maxXTime - (maxYTime - maxXTime) * 0.1599;
            tempLogGraph.GraphPane.XAxis.Scale.Max = maxYTime + (maxYTime - maxXTime) * 0.1599;

            // AxisChange recomputes the axis layout from the new limits; Invalidate makes the
            // control repaint.
            tempLogGraph.AxisChange();
            tempLogGraph.Invalidate();
        }

        /// <summary>
        /// When checked, shows the first temperature curve and refits the axes to that series
        /// alone. When unchecked, it only hides the curve and leaves the axis limits as they were.
        /// </summary>
        private void chk_temp1_Click(object sender, RoutedEventArgs e)
         {
             if (chk_temp1.IsChecked.Value)
             {
                 tempLogGraph.GraphPane.CurveList["Temperature1"].IsVisible = true;

                 ScaleGraph(tempValuesLog1, timeValues);

                 // Restores the temperature title in case the voltage or power view had replaced
                 // it.
                 tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                 tempLogGraph.AxisChange();
                 tempLogGraph.Invalidate();
             }

             else
             {
                 tempLogGraph.GraphPane.CurveList["Temperature1"].IsVisible = false;
                 tempLogGraph.AxisChange();
                 tempLogGraph.Invalidate();
             }

        }
         
        /// <summary>
        /// Same as the first temperature box, but for the second series.
        /// </summary>
        private void chk_temp2_Click(object sender, RoutedEventArgs e)
        {
            if (chk_temp2.IsChecked.Value)
            {
                tempLogGraph.GraphPane.CurveList["Temperature2"].IsVisible = true;

                ScaleGraph(tempValuesLog2, timeValues);

                tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }

            else
            {
                tempLogGraph.GraphPane.CurveList["Temperature2"].IsVisible = false;
                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }
        }
        
        /// <summary>
        /// Same pattern for the third series; here the title is set before rescaling, which makes
        /// no difference to the result.
        /// </summary>
        private void chk_temp3_Click(object sender, RoutedEventArgs e)
        {
            if (chk_temp3.IsChecked.Value)
            {
                tempLogGraph.GraphPane.CurveList["Temperature3"].IsVisible = true;

                tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                ScaleGraph(tempValuesLog3, timeValues);

                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }

            else
            {
                tempLogGraph.GraphPane.CurveList["Temperature3"].IsVisible = false;
                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }
        
        }

        /// <summary>
        /// Same pattern for the fourth series.
        /// </summary>
        private void chk_temp4_Click(object sender, RoutedEventArgs e)
        {
            if (chk_temp4.IsChecked.Value)
            {
                tempLogGraph.GraphPane.CurveList["Temperature4"].IsVisible = true;
                tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                ScaleGraph(tempValuesLog4, timeValues);

                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }

            else
            {
                tempLogGraph.GraphPane.CurveList["Temperature4"].IsVisible = false;
                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }
        }

        /// <summary>
        /// When checked, switches the chart to voltage alone. When unchecked, it falls back to the
        /// power view if that box is still checked, otherwise to the fourth temperature series'
        /// range.
        /// </summary>
        private void chk_vltg_Click(object sender, RoutedEventArgs e)
        {
            if (chk_vltg.IsChecked.Value)
            {
                // ScaleGraph takes List<float>, so the double readings are narrowed to float for
                // the range calculation only.
                List<float> modVoltSensFloat = modVoltSens.ConvertAll(x => (float)x);

                ScaleGraph(modVoltSensFloat, timeValues);

                tempLogGraph.GraphPane.CurveList["Module Voltage"].IsVisible = true;

                // Setting IsChecked from code does not raise the other boxes' Click handlers, so
                // each matching curve is hidden here directly.
                chk_temp1.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature1"].IsVisible = false;

                chk_temp2.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature2"].IsVisible = false;

                chk_temp3.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature3"].IsVisible = false;

                chk_temp4.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature4"].IsVisible = false;
                
                chk_pwr.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Power average"].IsVisible = false;

                tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Voltage (V)";

                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }

            else
            {
                tempLogGraph.GraphPane.CurveList["Module Voltage"].IsVisible = false;

                // Power takes over the axes and title; the temperature boxes are cleared, but
                // their curves are not hidden in this branch.
                if (chk_pwr.IsChecked == true)
                {
                    List<float> pwrAverageFloat = pwrAverage.ConvertAll(x => (float)x);

                    ScaleGraph(pwrAverageFloat, timeValues);

                    tempLogGraph.GraphPane.CurveList["Power average"].IsVisible = true;

                    chk_temp1.IsChecked = false;
                    chk_temp2.IsChecked = false;
                    chk_temp3.IsChecked = false;
                    chk_temp4.IsChecked = false;

                    chk_vltg.IsChecked = false;

                    tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Power (W)";
                }

                else
                {
                    // Refits to the fourth temperature series and restores the temperature title.
                    // Which temperature curves are visible is left unchanged.
                    ScaleGraph(tempValuesLog4, timeValues);

                    tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                    tempLogGraph.AxisChange();
                    tempLogGraph.Invalidate();
                }
            }
        }

        /// <summary>
        /// Mirror of the voltage handler: checking shows power alone. Unchecking falls back to
        /// voltage if that box is checked, otherwise to the fourth temperature series' range.
        /// </summary>
        private void chk_pwr_Click(object sender, RoutedEventArgs e)
        {
            if (chk_pwr.IsChecked.Value)
            {
                List<float> pwrAverageFloat = pwrAverage.ConvertAll(x => (float)x);

                // Fits the axes to the power readings before the curve is made visible; both
                // changes are drawn by the AxisChange and Invalidate below.
                ScaleGraph(pwrAverageFloat, timeValues);

                tempLogGraph.GraphPane.CurveList["Power average"].IsVisible = true;

                chk_temp1.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature1"].IsVisible = false;

                chk_temp2.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature2"].IsVisible = false;

                chk_temp3.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature3"].IsVisible = false;

                chk_temp4.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Temperature4"].IsVisible = false;

                // Unchecked in code, so the voltage handler does not run; its curve is hidden on
                // the next line.
                chk_vltg.IsChecked = false;
                tempLogGraph.GraphPane.CurveList["Module Voltage"].IsVisible = false;

                tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Power (W)";

                tempLogGraph.AxisChange();
                tempLogGraph.Invalidate();
            }

            else
            {
                tempLogGraph.GraphPane.CurveList["Power average"].IsVisible = false;

                // Voltage takes over the axes and title; the temperature curves keep whatever
                // visibility they had.
                if (chk_vltg.IsChecked == true)
                {
                    List<float> modVoltSensFloat = modVoltSens.ConvertAll(x => (float)x);

                    ScaleGraph(modVoltSensFloat, timeValues);

                    tempLogGraph.GraphPane.CurveList["Module Voltage"].IsVisible = true;

                    chk_temp1.IsChecked = false;
                    chk_temp2.IsChecked = false;
                    chk_temp3.IsChecked = false;
                    chk_temp4.IsChecked = false;

                    tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Voltage (V)";
                }

                else
                {
                    // Restores the temperature range and title, as the voltage handler does in the
                    // same case.
                    ScaleGraph(tempValuesLog4, timeValues);

                    tempLogGraph.MasterPane.PaneList[0].YAxis.Title.Text = "Temperature (°C)";

                    tempLogGraph.AxisChange();
                    tempLogGraph.Invalidate();
                }  
            }
        }
    }
}
