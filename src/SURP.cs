/*
 * Shows one station's six surface elements as a ZedGraph bar chart. The constructor fixes the x
 * axis to six text labels and turns zoom off. Initializebegin reads a surface file: the first line
 * is skipped and the second gives the time for the title. It then scans the records for the
 * station, turns six fields into bar heights and replaces any earlier bars. m_ChartControl is
 * typed as Control so that outside code can hook its mouse events without referring to ZedGraph.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZedGraph;

namespace renvofen.micaps3
{
    /// <summary>
    /// 单站图表面板
    /// </summary>
    public class SURP : UserControl
    {
        //图表控件,类型取Control,使外挂的拖动处理挂在会触发的鼠标事件上
        public Control m_ChartControl;

        //要素名称及其在站点记录中的位置
        static readonly string[] elementnames = { "总云量", "风速", "6小时降水", "露点", "能见度", "温度" };
        /// <summary>
        /// Parallel to elementnames: the i-th label shows field elementindex[i] of a tokenized
        /// record, so both arrays must keep the same length and order.
        /// </summary>
        static readonly int[] elementindex = { 6, 8, 13, 17, 18, 20 };

        public SURP()
        {
            ZedGraphControl zg = new ZedGraphControl();
            zg.Dock = DockStyle.Fill;
            zg.IsEnableHZoom = false;
            zg.IsEnableVZoom = false;
            // With a text axis, bars sit at ordinals 1 to 6 under these labels, which is why
            // AddBar can be given null x values.
            zg.GraphPane.XAxis.Type = AxisType.Text;
            zg.GraphPane.XAxis.Scale.TextLabels = elementnames;
            m_ChartControl = zg;
            Controls.Add(zg);
        }

        /// <summary>
        /// 读入地面图文件,画出该站各要素的柱状图;文件中没有该站时图表不变
        /// </summary>
        /// <param name="filename">地面图文件</param>
        /// <param name="station">站号</param>
        public void Initializebegin(string filename, string station)
        {
            StreamReader sr = new StreamReader(filename);
            string line = sr.ReadLine();
            // time[1] to time[4] go into the title as year, month, day and hour.
            string[] time = SurfaceTestFormat.ToStringArray(sr.ReadLine());
            while ((line = sr.ReadLine()) != null)
            {
                string[] tmp = SurfaceTestFormat.ToStringArray(line);
                // When no record matches, the loop reaches the end of the file and the chart keeps
                // its earlier bars and title.
                if (tmp[1] != station)
                    continue;
                double[] values = new double[elementindex.Length];
                for (int i = 0; i < elementindex.Length; i++)
                {
                    values[i] = Convert.ToDouble(tmp[elementindex[i]]);
                    // 9999 marks a missing observation; PointPairBase.Missing makes ZedGraph leave
                    // that bar out.
                    if (values[i] == 9999)
                        values[i] = PointPairBase.Missing;  //缺测不画
                }
                ZedGraphControl zg = (ZedGraphControl)m_ChartControl;
                GraphPane pane = zg.GraphPane;
                pane.Title.Text = station + "站 " + time[1] + "年" + time[2] + "月" + time[3] + "日" + time[4] + "时";
                // Clearing first leaves a single bar set, the one that callers read back as
                // CurveList[0].
                pane.CurveList.Clear();
                pane.AddBar(station, null, values, Color.SteelBlue);
                // AxisChange rescales the axes to the new values, and Invalidate repaints.
                zg.AxisChange();
                zg.Invalidate();
                // Only the first matching record is charted.
                break;
            }
            sr.Close();
        }
    }
}
