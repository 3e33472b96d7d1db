/*
 * Adds a surface-chart module to the host program: it accepts a data file by its header, puts a
 * toolbar button in place that shows or hides a SURP chart panel, and reloads that chart for the
 * station nearest a map click. TestFormatByFileName stores the candidate path in pathtmp, and
 * TestFormatByHeader copies that path into filename1 only when it accepts the header, so the
 * filename test must come first for filename1 to name the right file. The button handler and
 * MapMessageHandler both read filename1 and the static surp panel. InitializedUI creates that
 * panel, so it must run before Resize, the button or map messages. A mouse-down and mouse-up pair
 * on the chart drags the panel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

#region nmcnamespce
using renvofen;
#endregion 

namespace renvofen.micaps3
{
    /// <summary>
    /// 地面图数据格式测试及单站图表显示
    /// </summary>
    public class SurfaceTestFormat : TestFormatClass,IUserMessageHandler
    {
        //需要用到的全局变量
        #region 

        double latyy;
        /// <summary>
        /// lonxx and latyy hold the coordinates of the row last read by MapMessageHandler; each map
        /// message first resets them to -9999.
        /// </summary>
        double lonxx;
        string filename1;
        string choice;
        /// <summary>
        /// lastpoint and currpoint hold the mouse positions that the chart control reports at the
        /// start and end of a drag.
        /// </summary>
        public Point lastpoint;
        public Point currpoint;
        int lengthx;
        int lengthy;
       
        /// <summary>
        /// Static, so all instances share one panel; the constructor sets it back to null until
        /// InitializedUI builds a new one.
        /// </summary>
        public static SURP surp;
        private int chartheight;
        private string stationhao
        ="54511";
        /// <summary>
        /// True between a mouse-down and the next mouse-up on the chart control.
        /// </summary>
        bool moveState;
        #endregion

        //构造函数和公共和私有变量定义
        #region 构造函数和公共和私有变量定义

        public SurfaceTestFormat()
        {
            surp = null;
            // The module folder under the application base; InitializedUI loads tlnp.bmp and
            // mn.jpg from here, and FireUIMessage names testdata.tlp in DeployPath.
            deployPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "/modual/surface";
            registeredName = "RENVOFEN_MICAPS3_SURFACE";
            this.createUIMessage = true;
        }
        #endregion

        //实现UI创建时通知UiMessage
        #region


        private string pathtmp;

        public event UIMessage createdMessages;


        /// <summary>
        /// Ignores type and param; when a handler is attached it always sends "DataReady" with the
        /// testdata.tlp path.
        /// </summary>
        public void FireUIMessage(string type, object param)
        {
            //告诉上层有数据调入

            if (createdMessages != null)
            {
                createdMessages("DataReady", DeployPath + "\\testdata.tlp");
            }
        }

        public bool CreateUIMessage
        {
            get
            {
                return this.createUIMessage;
            }
        }

        public bool createUIMessage;

        #endregion

        //地图指向
        #region 地图指向

        protected C_Map map;
        public C_Map Map
        {
            get { return this.map; }
            set { this.map = value; }
        }

        #endregion

        //实现UIClass的定义从TestFormatClass继承的UIClass的接口内容
        #region 从TestFormatClass继承的UIClass的接口内容

        /// <summary>
        /// UI的start函数,在初始启动UI时运行
        /// </summary>
        /// <param name="map0">地图命名</param>
        /// <param name="viewArea">显示区域的panel命名</param>
        /// <param name="ms">菜单项命名</param>
        /// <param name="ts">工具条命名</param>
        /// <param name="userAddedTool">用户添加工具名称</param>

        public void InitializedUI(C_Map map0, Panel viewArea, MenuStrip ms, ToolStrip ts, ref ArrayList userAddedTool)
        {
            // Builds the hidden 740x480 panel with a fully transparent white back color, adds a
            // separator and the button to the toolbar, and registers both with this object as
            // their message handler.
            this.map = map0;
            //初始化全局变量
            surp = new SURP();
            surp.Width = 740;
            surp.Height = 480;
            surp.Location = new System.Drawing.Point(0, 0);
            viewArea.Controls.Add(surp);
            surp.Visible = false;
            surp.BackColor = System.Drawing.Color.FromArgb(0, System.Drawing.Color.White);
            surp.AutoSize = false;
            surp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;

            //增加工具条内容
            ToolStripSeparator ts1 = new ToolStripSeparator();

            ToolStripButton ts0 = new ToolStripButton();
            // Image.FromFile throws FileNotFoundException if the bitmap is not in the module
            // folder.
            ts0.Image = Image.FromFile(deployPath + "/tlnp.bmp");
            ts0.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ts0.ImageTransparentColor = System.Drawing.Color.Magenta;
            ts0.Name = "tlnpToolStripButton";
            ts0.Size = new System.Drawing.Size(23, 22);
            ts0.Text = "&SurP";
            ts0.Click += new System.EventHandler(ts0Clicked);

            surp.BackgroundImage = Image.FromFile(deployPath + "/mn.jpg");
            
            ts.Items.AddRange(new ToolStripItem[] { ts1,ts0 });

            // The record ties the button and panel to this handler under the same name that
            // TestFormatByXmlFlag accepts.
            UserAddedToolButtons userAddedTool1 = new UserAddedToolButtons();
            userAddedTool1.RegisteredName = "RENVOFEN_MICAPS3_SURFACE";
            userAddedTool1.AddedButtons = new ToolStripButton[] { ts0 };
            userAddedTool1.AddedControls = new UserControl[] { surp };
            userAddedTool1.MessageHandler = this;
            userAddedTool.Add(userAddedTool1);
        }

        public void Resize(int width, int height)
        {
            // Width and height are not applied to the panel; it is always put back at the origin
            // at 740x480.
            chartheight = height;
            surp.Location = new System.Drawing.Point(0, 0);
            surp.Width = 740;
            surp.Height = 480;
            surp.AutoSize = false;

        }

        #endregion

        //自有的方法名称与函数定义
        #region


        #region button event handler
        /// <summary>
        /// 点击工具栏按钮 显示外挂内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ts0Clicked(object sender, System.EventArgs e)
        {
            
            // filename1 stays null until TestFormatByHeader accepts a header, so the panel cannot
            // be shown before that.
            if (filename1 == null)
            {
                if (!GlobalRes.noMessageBox)
                    MessageBox.Show("您尚未打开地面图文件");
                return;
            }
          
             surp.Visible = !surp.Visible;
        
            if (surp.Visible)
            {
                surp.Location = new System.Drawing.Point(0, 0);
                surp.Width = 740;
                surp.Height = 480;
                surp.AutoSize = false;
                surp.BringToFront();
                // This module's name marks its toolbar as current while the panel shows; hiding
                // the panel hands control back to the main module.
                GlobalRes.currentToolBarRegisterModualName = "RENVOFEN_MICAPS3_SURFACE";
                surp.m_ChartControl.MouseDown += new MouseEventHandler(this.OnMouseDown);
                surp.m_ChartControl.MouseUp += new MouseEventHandler(this.OnMouseUp);

                // On show, the chart reloads for the last station, which starts as "54511" and is
                // then the last station a map click found; a click that misses every station keeps it.
                surp.Initializebegin(filename1, stationhao);
            }
            else
            {
                GlobalRes.currentToolBarRegisterModualName = "RENVOFEN_MICAPS3_MAIN";
            }
             
        }


        public void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A second mouse-down before any mouse-up keeps the first starting point.
            if (!moveState)
            {
                moveState = true;
                lastpoint.X = e.X;
                lastpoint.Y = e.Y;
            }
        }

        public void OnMouseUp(object sender, MouseEventArgs e)
        {
              // A mouse-up with no recorded mouse-down is ignored.
              if (!moveState)
                  return;
                //与上次鼠标的位置比较得到移动长度，赋值给surp的location
                currpoint.X = e.X;
                currpoint.Y = e.Y;
                // Each drag moves the panel from where it stands, also after a show or Resize has
                // put it back at the origin. The clamps keep at least 10 pixels of the panel on
                // screen at the left and top. Right and bottom are not limited.
                lengthx = surp.Location.X + currpoint.X - lastpoint.X;
                lengthy = surp.Location.Y + currpoint.Y - lastpoint.Y;
                if (lengthx < -surp.Width + 10)
                    lengthx = -surp.Width + 10;
                if(lengthy<-surp.Height + 10)
                    lengthy = -surp.Height + 10;
               
                surp.Location = new System.Drawing.Point(lengthx, lengthy);
                moveState = false;
        }

      #endregion


        //对鼠标消息的响应
        #region
        /// <summary>
        /// 地图消息的响应函数(最主要的消息响应函数)
        /// </summary>
        /// <param name="map0"></param>
        /// <param name="mouseId"></param>
        /// <param name="actionId"></param>
        /// <param name="KEYStatus"></param>
        /// <param name="scrPos"></param>
        /// <param name="lonlat"></param>
        /// <param name="objectsOnGraphic"></param>
        public void MapMessageHandler(C_Map map0, int mouseId, int actionId, int KEYStatus,
            Point scrPos, PointF lonlat, ArrayList objectsOnGraphic)
        {
            // Of the parameters, only lonlat is read here.
            surp.Refresh();
            latyy = -9999;
            lonxx = -9999;
            // The sentinel "-9999" marks that no station was hit, so a click away from every
            // station leaves the chart and the last station as they are.
            string newhao = "-9999";
            // choice is only ever set to "1" by TestFormatByHeader, so this block runs once a file
            // has been accepted.
            if (choice == "1")
            {//实况格式
                if (File.Exists(filename1))
                {
                    StreamReader sr = new StreamReader(filename1);
                    // The first two lines are skipped as header; in each data row, token 1 is the
                    // station number, token 2 longitude and token 3 latitude (token 0 is the
                    // count).
                    string line = sr.ReadLine();
                    line = sr.ReadLine();
                    while ((line = sr.ReadLine()) != null)
                    {
                        string[] tmp = ToStringArray(line);
                        lonxx = Convert.ToDouble(tmp[2]);  //经度
                        latyy = Convert.ToDouble(tmp[3]);  //纬度
                        // Plain distance in degrees; the first row within 0.1 wins. Example: click
                        // at (116.40,39.90) and station at (116.47,39.95) give sqrt(0.0049+0.0025)
                        // ≈ 0.086, a hit.
                        if (Math.Sqrt((lonlat.X - lonxx) * (lonlat.X - lonxx) + (lonlat.Y - latyy) * (lonlat.Y - latyy)) <= 0.1)//判断与站点的距离
                        {
                            newhao = tmp[1];
                            break;
                        }
                    }
                    sr.Close();
                }

                if (newhao != "-9999")
                {
                    stationhao = newhao;
                    surp.Initializebegin(filename1, stationhao);
                }
            }
        }

        #endregion


        /// <summary>
        /// 通过文件名测试数据格式
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public override string TestFormatByFileName(string filename)
        {
            // Only stores the path for TestFormatByHeader; the answer is always "no".
            pathtmp = filename;

            return "no";
        }


        /// <summary>
        /// 通过XML标记测试数据格式
        /// </summary>
        /// <param name="xmlFlag"></param>
        /// <returns></returns>
        public override string TestFormatByXmlFlag(string xmlFlag)
        {

            // Only the exact registered name is accepted.
            if (xmlFlag == "RENVOFEN_MICAPS3_SURFACE") return "yes"; else return "no";
        }

        /// <summary>
        /// Splits a line into tokens made of digits, ASCII letters, '.', '-' or characters above
        /// code 128; any other character ends a token. Slot 0 holds the token count as a string and
        /// the tokens start at slot 1. Only the first 100 characters are scanned. Example: "  54511
        /// 116.47 39.95" gives "3", "54511", "116.47", "39.95", and the remaining slots are null.
        /// </summary>
        public static string[] ToStringArray(string line)
        {
            string[] array = new string[100];
            int begin = -1;
            bool flag = false;
            int count = 1;
            int length = line.Length;
            if (length > 100) length = 100;
            for (int i = 0; i < length; i++)
            {
                if ((line[i] >= '0' && line[i] <= '9') || line[i] == '.' || line[i] == '-' || (line[i] >= 'a' && line[i] <= 'z') || (line[i] >= 'A' && line[i] <= 'Z') || (line[i] > 128))
                {
                    if (flag == false)
                    {
                        flag = true;
                        begin = i;
                    }
                }
                else
                {
                    if (flag == true)
                    {
                        flag = false;
                        array[count] = line.Substring(begin, i - begin);
                        count++;
                    }
                }
            }

            // A token that reaches the scanned length has no separator after it, so it is closed
            // here.
            if (flag == true)
            {
                array[count] = line.Substring(begin, length - begin);
                count++;
            }
            array[0] = Convert.ToString(count - 1);
            return array;
        }


        /// <summary>
        /// 通过文件头判断是否为地面图数据格式
        /// </summary>
        /// <param name="header"></param>
        /// <returns></returns>
        public override string TestFormatByHeader(string header)
        {
            string result = "no";
            string[] header1 = ToStringArray(header);
            if (header1.Length <2) result = "no";
            // A header with no tokens is rejected here.
            if (header1[0] == "0") return result;
            // Example: "diamond 1 ..." is accepted because token 1 compares case-insensitively to
            // DIAMOND and token 2 is "1"; any header that contains "自动" is rejected.
            if ((header1[1].Trim().ToUpper() == "DIAMOND") && header1[2].Trim() == "1" && header.IndexOf("自动") < 0)
            {
                result = "yes";
                // The accepted type token and the path stored by TestFormatByFileName become the
                // state that the button and map handlers use.
                choice = header1[2].Trim();
                filename1 = pathtmp;
            }
            return result;

        }


        #endregion




    }
}
