// 替身:宿主程序的外挂接口(宿主程序无法获得),只含外挂用到的成员。
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace renvofen
{
    public delegate void UIMessage(string type, object param);

    public interface IUserMessageHandler
    {
        void MapMessageHandler(C_Map map0, int mouseId, int actionId, int KEYStatus,
            Point scrPos, PointF lonlat, ArrayList objectsOnGraphic);
    }

    public abstract class TestFormatClass
    {
        protected string deployPath;
        protected string registeredName;

        public string DeployPath
        {
            get { return deployPath; }
        }

        public abstract string TestFormatByFileName(string filename);
        public abstract string TestFormatByHeader(string header);
        public abstract string TestFormatByXmlFlag(string xmlFlag);
    }

    /// <summary>
    /// 宿主的地图:线性铺开东经70-140度、北纬15-55度的普通面板
    /// </summary>
    public class C_Map : Panel
    {
        public PointF ScreenToLonLat(Point scrPos)
        {
            return new PointF(70f + 70f * scrPos.X / Width, 55f - 40f * scrPos.Y / Height);
        }
    }

    public class UserAddedToolButtons
    {
        public string RegisteredName;
        public ToolStripButton[] AddedButtons;
        public UserControl[] AddedControls;
        public IUserMessageHandler MessageHandler;
    }

    public static class GlobalRes
    {
        public static bool noMessageBox;
        public static string currentToolBarRegisterModualName = "RENVOFEN_MICAPS3_MAIN";
    }
}
