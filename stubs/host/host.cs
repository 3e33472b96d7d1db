// 替身:宿主程序的主窗口(宿主程序无法获得),只做宿主对外挂的那部分工作。
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using renvofen;
using renvofen.micaps3;

namespace host
{
    public class MainForm : Form
    {
        C_Map map = new C_Map();
        SurfaceTestFormat surface = new SurfaceTestFormat();
        ArrayList tools = new ArrayList();

        public MainForm()
        {
            Text = "host";
            Width = 1000;
            Height = 700;
            Panel viewArea = new Panel();
            viewArea.Dock = DockStyle.Fill;
            map.Dock = DockStyle.Fill;
            viewArea.Controls.Add(map);
            ToolStrip ts = new ToolStrip();
            MenuStrip ms = new MenuStrip();
            ms.Items.Add("打开", null, delegate
            {
                OpenFileDialog dialog = new OpenFileDialog();
                if (dialog.ShowDialog() == DialogResult.OK)
                    OpenFile(dialog.FileName);
            });
            Controls.Add(viewArea);
            Controls.Add(ts);
            Controls.Add(ms);

            surface.InitializedUI(map, viewArea, ms, ts, ref tools);
            if (surface.CreateUIMessage)
            {
                surface.createdMessages += delegate(string type, object param)
                {
                    if (type == "DataReady")
                        OpenFile((string)param);
                };
                surface.FireUIMessage("DataReady", null);
            }
            map.MouseClick += delegate(object sender, MouseEventArgs e)
            {
                foreach (UserAddedToolButtons tool in tools)
                    if (tool.RegisteredName == GlobalRes.currentToolBarRegisterModualName)
                        tool.MessageHandler.MapMessageHandler(map, (int)e.Button, e.Clicks, (int)ModifierKeys,
                            e.Location, map.ScreenToLonLat(e.Location), new ArrayList());
            };
            viewArea.Resize += delegate { surface.Resize(viewArea.Width, viewArea.Height); };
        }

        void OpenFile(string path)
        {
            if (surface.TestFormatByFileName(path) == "yes")
                return;
            StreamReader sr = new StreamReader(path);
            string header = sr.ReadLine() ?? "";
            sr.Close();
            if (surface.TestFormatByHeader(header) != "yes")
                MessageBox.Show("无法识别的文件: " + path);
        }

        [STAThread]
        static void Main(string[] args)
        {
            MainForm form = new MainForm();
            if (args.Length > 0)
                form.OpenFile(args[0]);
            Application.Run(form);
        }
    }
}
