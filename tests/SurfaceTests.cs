/*
 * Exercises the SurfaceTestFormat plugin the way the host would. Start adds a map, a view area and
 * a toolbar to a form and calls InitializedUI. Open subscribes to createdMessages and fires
 * DataReady, and the handler passes the path it receives to the two format checks, which loads the
 * file. Values reads back the charted bar heights, and Mouse raises mouse events on the chart. The
 * facts cover registration, format claims, the tokenizer, toggling, picking a station on the map,
 * dragging and resizing.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using renvofen;
using renvofen.micaps3;
using Xunit;
using ZedGraph;

// 面板和GlobalRes是静态的,所以全部测试放在一个类中依次运行
public class SurfaceTests
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so these controls and the plugin are fresh each
    /// time, while SurfaceTestFormat.surp and GlobalRes carry over.
    /// </summary>
    ToolStrip ts = new ToolStrip();
    Panel viewArea = new Panel();
    C_Map map = new C_Map();
    ArrayList tools = new ArrayList();
    SurfaceTestFormat plugin = new SurfaceTestFormat();

    //像宿主一样装入外挂;open为真时按DataReady消息打开testdata.tlp
    Form Start(bool open)
    {
        Form form = new Form();
        viewArea.Dock = DockStyle.Fill;
        map.Dock = DockStyle.Fill;
        viewArea.Controls.Add(map);
        form.Controls.Add(viewArea);
        form.Controls.Add(ts);
        plugin.InitializedUI(map, viewArea, new MenuStrip(), ts, ref tools);
        if (open)
            Open();
        form.Show();
        return form;
    }

    void Open()
    {
        plugin.createdMessages += delegate(string type, object param)
        {
            // Fires with a null param; the handler receives the deployed testdata.tlp path (see
            // the check after FireUIMessage("other")).
            plugin.TestFormatByFileName((string)param);
            plugin.TestFormatByHeader(File.ReadAllLines((string)param)[0]);
        };
        plugin.FireUIMessage("DataReady", null);
    }

    static double[] Values()
    {
        // SURP draws a single bar set, and its Y values are the six elements in label order.
        IPointList points = ((ZedGraphControl)SurfaceTestFormat.surp.m_ChartControl).GraphPane.CurveList[0].Points;
        double[] values = new double[points.Count];
        for (int i = 0; i < values.Length; i++)
            values[i] = points[i].Y;
        return values;
    }

    static void Mouse(string name, int x, int y)
    {
        // OnMouseDown and OnMouseUp are protected on Control, so they are invoked through
        // reflection. This raises the same events that the drag handlers listen to.
        typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(SurfaceTestFormat.surp.m_ChartControl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    [Fact]
    public void StartAddsPanelButtonAndTool()
    {
        using (Start(false))
        {
            Assert.True(viewArea.Controls.Contains(SurfaceTestFormat.surp));
            Assert.False(SurfaceTestFormat.surp.Visible);
            UserAddedToolButtons tool = (UserAddedToolButtons)Assert.Single(tools);
            Assert.Equal("RENVOFEN_MICAPS3_SURFACE", tool.RegisteredName);
            Assert.Same(plugin, tool.MessageHandler);
            // The plugin's button is expected at toolbar index 1.
            Assert.Same(ts.Items[1], tool.AddedButtons[0]);
            string type = null;
            object param = null;
            plugin.createdMessages += delegate(string t, object p) { type = t; param = p; };
            // Even with type "other" and a null param, subscribers get "DataReady" and the
            // testdata.tlp path.
            plugin.FireUIMessage("other", null);
            Assert.Equal("DataReady", type);
            Assert.EndsWith("testdata.tlp", (string)param);
            Assert.True(File.Exists((string)param));
        }
    }

    [Fact]
    public void FormatIsClaimedByDiamond1HeaderAndRegisteredFlag()
    {
        // A file name alone never claims the file. Of these headers, only "diamond 1" with 地面填图 is
        // claimed.
        Assert.Equal("no", plugin.TestFormatByFileName("08010108.000"));
        Assert.Equal("yes", plugin.TestFormatByHeader("diamond 1 08年01月01日08时地面填图"));
        Assert.Equal("no", plugin.TestFormatByHeader("diamond 3 08年01月01日08时降水"));
        Assert.Equal("no", plugin.TestFormatByHeader("diamond 1 08年01月01日08时自动站"));
        Assert.Equal("no", plugin.TestFormatByHeader(""));
        Assert.Equal("yes", plugin.TestFormatByXmlFlag("RENVOFEN_MICAPS3_SURFACE"));
        Assert.Equal("no", plugin.TestFormatByXmlFlag("RENVOFEN_MICAPS3_MAIN"));
    }

    [Fact]
    public void TokenizerKeepsTrailingTokenWithinScan()
    {
        string[] tokens = SurfaceTestFormat.ToStringArray("diamond 1 x");
        // Element 0 holds the token count ("3"), and the tokens themselves start at index 1.
        Assert.Equal("3", tokens[0]);
        Assert.Equal("x", tokens[3]);
        Assert.Equal("3", SurfaceTestFormat.ToStringArray("diamond 1 08年01月01日08时地面填图")[0]);
        tokens = SurfaceTestFormat.ToStringArray(new string('a', 99) + " 7 8");
        // For a 103-character line, only the first token is counted and index 2 stays null, so
        // tokens past the scan are dropped.
        Assert.Equal("1", tokens[0]);
        Assert.Null(tokens[2]);
    }

    [Fact]
    public void ButtonTogglesChartOnceFileIsOpen()
    {
        GlobalRes.noMessageBox = true;
        using (Start(false))
        {
            // With no file open, clicking leaves the panel hidden.
            ts.Items[1].PerformClick();
            Assert.False(SurfaceTestFormat.surp.Visible);
            Open();
            ts.Items[1].PerformClick();
            Assert.True(SurfaceTestFormat.surp.Visible);
            // These are station 54511's fields from testdata.tlp, in the order 总云量 through 温度.
            Assert.Equal(new double[] { 8, 4, 0.5, -8.2, 10, -2.4 }, Values());
            Assert.StartsWith("54511", ((ZedGraphControl)SurfaceTestFormat.surp.m_ChartControl).GraphPane.Title.Text);
            // While the panel is shown, the plugin's module name is current; hiding it restores
            // RENVOFEN_MICAPS3_MAIN.
            Assert.Equal("RENVOFEN_MICAPS3_SURFACE", GlobalRes.currentToolBarRegisterModualName);
            ts.Items[1].PerformClick();
            Assert.False(SurfaceTestFormat.surp.Visible);
            Assert.Equal("RENVOFEN_MICAPS3_MAIN", GlobalRes.currentToolBarRegisterModualName);
        }
    }

    [Fact]
    public void MapClickChartsNearestStationAndMissLeavesChart()
    {
        using (Start(true))
        {
            ts.Items[1].PerformClick();
            IUserMessageHandler handler = ((UserAddedToolButtons)tools[0]).MessageHandler;
            // Clicking at 117.1°E, 39.1°N charts the nearest station, 54527, whose 6-hour
            // precipitation is missing.
            handler.MapMessageHandler(map, 1, 1, 0, Point.Empty, new PointF(117.1f, 39.1f), new ArrayList());
            double[] tianjin = { 6, 3, PointPairBase.Missing, -9.5, 8, -1.8 };
            Assert.Equal(tianjin, Values());
            // 80°E, 50°N picks no station, so the chart keeps 54527.
            handler.MapMessageHandler(map, 1, 1, 0, Point.Empty, new PointF(80f, 50f), new ArrayList());
            Assert.Equal(tianjin, Values());
            //没点中站点后仍记得54527:换文件再显示时画新文件中该站
            ts.Items[1].PerformClick();
            string other = Path.GetTempFileName();
            // The replacement changes 54527's first charted value, total cloud, from 6 to 1.
            File.WriteAllText(other, File.ReadAllText(plugin.DeployPath + "/testdata.tlp").Replace("39.08 2 32 6", "39.08 2 32 1"));
            plugin.TestFormatByFileName(other);
            // Feeding the path and then a "diamond 1" header loads the new file, as Open's handler
            // does.
            plugin.TestFormatByHeader("diamond 1");
            ts.Items[1].PerformClick();
            File.Delete(other);
            Assert.Equal(new double[] { 1, 3, PointPairBase.Missing, -9.5, 8, -1.8 }, Values());
        }
    }

    [Fact]
    public void DragMovesPanelAndKeepsTenPixels()
    {
        using (Start(true))
        {
            ts.Items[1].PerformClick();
            Mouse("OnMouseDown", 100, 100);
            Mouse("OnMouseUp", 130, 150);
            // The panel moves by the drag distance: (130-100, 150-100).
            Assert.Equal(new Point(30, 50), SurfaceTestFormat.surp.Location);
            Mouse("OnMouseDown", 0, 0);
            Mouse("OnMouseUp", -2000, -2000);
            // The panel is 740 by 480 (see the resize fact), so -730 and -470 leave 10 pixels of
            // it inside the view area.
            Assert.Equal(new Point(-730, -470), SurfaceTestFormat.surp.Location);
            //重新显示把面板放回原点后,拖动从原点算起
            ts.Items[1].PerformClick();
            ts.Items[1].PerformClick();
            Mouse("OnMouseDown", 0, 0);
            Mouse("OnMouseUp", 10, 20);
            Assert.Equal(new Point(10, 20), SurfaceTestFormat.surp.Location);
        }
    }

    [Fact]
    public void ResizeKeepsPanelAtOrigin()
    {
        using (Start(false))
        {
            SurfaceTestFormat.surp.Location = new Point(5, 5);
            plugin.Resize(300, 200);
            // Resize neither fits the panel to 300 by 200 nor keeps the moved location: it goes
            // back to the origin at 740 by 480.
            Assert.Equal(new Rectangle(0, 0, 740, 480), SurfaceTestFormat.surp.Bounds);
        }
    }
}
