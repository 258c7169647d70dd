/*
 * Runs the main window of a ground station. View-model commands arrive as MVVM Light Messenger
 * tokens registered in the constructor and are routed to handlers that edit the map, files and the
 * serial link. Incoming serial bytes pass from DataReceivedHandler into recBuffer.
 * GCSProtocolHandle unpacks them on a background thread into cvm, and DrawCurrentMarker copies
 * that frame onto the view model and map every 20 ms through the dispatcher. Send_Request polls
 * the aircraft on a timer, while Send_Emergency_CMD and ReSendWPT briefly take over the link for
 * command bursts and route uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.MapProviders;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.IO.Ports;
using System.Collections.ObjectModel;
using System.Collections;

using System.Threading;
using System.Xml;
using Microsoft.Win32;
using System.Timers;

using DistanceInMeter = System.Double;
using GCS.Models;
using HXX;
using GCS.Models.GCSProtocol;
using GCS.Viwes;
using ViewModels;

namespace GCS
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow:Window
    {
        #region 日志
        /// <summary>
        /// Logger keyed to the declaring type through reflection, so no class name is written out
        /// here.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region 国际化变量初始化

        /// <summary>
        /// 语言包变量
        /// </summary>
        private ResourceDictionary langRd = null;
        

        #endregion

        #region 一些控件的声明
        WPModifyView wpModifyView;
        MappingView mpView;
        Update_FrequenceView ufView;
        SendWPTProgress barView;
        AboutView aboutView;
        ExecuteCommandNowView  execmdView;
        /// <summary>
        /// Windows that LanguageLoad re-themes and Window_Closed closes. The main window is added
        /// first in the constructor; each dialog is added when it is opened.
        /// </summary>
        List<Window> viewList = new List<Window>();
        #endregion


        #region  模型，视图模型实例化
        /// <summary>
        /// 主程序窗体视图模型
        /// </summary>
        MainWindowViewModel mwvm = new MainWindowViewModel();
        /// <summary>
        /// 任务进度条视图模型
        /// </summary>
        SendWPTProgressViewModel barViewModel = new SendWPTProgressViewModel();
        /// <summary>
        /// 任务设计时修改航点窗体视图模型
        /// </summary>
        WPModifyViewModel wpModifyViewModel = new WPModifyViewModel();
        /// <summary>
        /// 任务轨迹规划与测绘路线窗体视图模型
        /// </summary>
        MappingViewModel mpViewModel = new MappingViewModel();
        /// <summary>
        /// 自定义请求频率窗体视图模型
        /// </summary>
        Update_FrequenceViewModel ufViewModel = new Update_FrequenceViewModel();
        /// <summary>
        /// 立即执行命令窗体视图模型
        /// </summary>
        ExecuteCommandNowViewModel execmdViewModel = new ExecuteCommandNowViewModel();
        /// <summary>
        /// 测绘路线规划模型
        /// </summary>
        MappingModel mpModel = new MappingModel();

        /// <summary>
        /// Committed route used for export and upload. ModifyWPT_To_WPT rebuilds it from the
        /// editable MainWindowViewModel.modify_current_wpt with fresh waypoint objects. During
        /// ExportWPT and ReSendWPT the emergency point sits at its head.
        /// </summary>
        LinkedList<GCSProtocol.gcsprotocol_wp> current_wpt = new LinkedList<GCSProtocol.gcsprotocol_wp>();
        /// <summary>
        /// Emergency point kept apart from the route. Its ID is written as 0 before use, and it is
        /// put at the front of current_wpt only for export and upload.
        /// </summary>
        GCSProtocol.gcsprotocol_wp emergencyPoint = new GCSProtocol.gcsprotocol_wp();

        /// <summary>
        /// Route coordinates in waypoint order. Index i matches modify_current_wpt[i] and the
        /// marker numbered i + 1, which the drag and delete handlers rely on when they turn an ID
        /// into an index.
        /// </summary>
        List<PointLatLng> l_path = new List<PointLatLng>();
        /// <summary>
        /// Flown or loaded track points and their headings, kept as parallel lists so DrawTrack can
        /// take point n and heading n together. l_track holds the full records that SaveTrack
        /// writes and LoadTrack reads back.
        /// </summary>
        List<PointLatLng> track_array = new List<PointLatLng>();
        List<double> track_heading_array = new List<double>();
        List<PathFly.track_node> l_track = new List<PathFly.track_node>();
        
        #endregion 

        
        #region 数传相关设置
        string[] ports = null;


        string last_selected_Port = null;

        MySerialPort mySerialPort = new MySerialPort();
        SerialPort comPort;

        System.Timers.Timer tmr_SendRequest = new System.Timers.Timer();
        System.Timers.Timer tmr_SendWPTTimeout = new System.Timers.Timer();
        System.Timers.Timer tmr_Calculate_RSSI = new System.Timers.Timer();
        System.Timers.Timer tmr_SendRequestTimeout = new System.Timers.Timer();

        Queue recQueue = new Queue();

        /// <summary>
        /// Set false while DataReceivedHandler reads, and true once the bytes are in recBuffer.
        /// GCSProtocolHandle unpacks only while it is true. Nothing in the parser clears it, so
        /// after the first data it stays true between reads.
        /// </summary>
        bool canParse = false;
        bool isComOpen = false;
        bool canTrackReplay = false;
        bool canShowTrack = true;
        bool isMapCalibrated = false;

        /// <summary>
        /// Set by the settings dialog's confirm handler and consumed by GCSProtocolHandle. That
        /// loop restarts polling once the command burst ends and Close_Download_State_Flag is true
        /// again.
        /// </summary>
        bool UpdateRequest_ConfirmChange_Flag = false;
        bool UpdateRequest_CancelChange_Flag = false;

        CommonViewModel cvm = new CommonViewModel();

        String TheStateOfSendWPT = "";


        /// <summary>
        /// recBuffer feeds GCSProtocol.Unpack with normal traffic. recBuffer2 only collects the
        /// echo of an uploaded route while RecvWPT_Flag is set, for the byte-by-byte check.
        /// </summary>
        List<byte> recBuffer = new List<byte>();
        List<byte> recBuffer2 = new List<byte>();
        #endregion
        
       

        #region 地图相关变量声明

        /// <summary>
        /// Initial map center, used as the first position of the aircraft marker.
        /// </summary>
        PointLatLng node ;
        PointLatLng currentMarkerPosition = new PointLatLng();

        GMapMarker CurrentMarker;
        GMapMarker CalibrateMarker;
        GMapMarker EmergencyMarker;

        CustomMarker.CurrentMarker cm = new CustomMarker.CurrentMarker();

        GMapRoute wpd_Route;
        GMapRoute wpt_Route;
        GMapRoute track_Route;
        GMapRoute mapping_Route;
        GMapRoute map_Mearsument_Route;
        #endregion

        #region 标志位

        /// <summary>
        /// Choose what Send_Request puts in the request word. Task_Type 0 packs the polling
        /// settings, and 1 sends Task_CMD as is. EmergencyPointSetup sets 1, and
        /// Close_Download_State and the end of each command burst set it back to 0.
        /// </summary>
        int Task_Type = 0;
        int Task_CMD = -1;

        /// <summary>
        /// Mode flags read by the mouse handlers. WPDesign_Flag is 1 while waypoints are being
        /// placed, and WPModify_Flag is set while the editor is open. WPPlotting_Flag is set while
        /// a survey rectangle is drawn. EMERGENCYPOINT_FLAG is set once an emergency marker exists
        /// and must survive MainMapMarkersClear.
        /// </summary>
        int WPDesign_Flag = 0;
        bool WPModify_Flag = false;
        bool WPPlotting_Flag = false;
        bool EMERGENCYPOINT_FLAG = false;

        bool Send_WPT_Timeout_Flag = false;

        /// <summary>
        /// Record which map mouse handlers are attached, so each += runs only once and each -= runs
        /// only when the handler is attached. A second subscription would make the handler run
        /// twice per event.
        /// </summary>
        bool MainMap_MouseLeftButtonUp_Flag = false;
        bool MainMap_MouseLeftButtonDown_Flag = false;
        bool MainMap_MouseRightButtonUp_Flag = false;
        bool MainMap_MouseRightButtonDown_Flag = false;
        bool MainMap_MouseMove_Flag = false;
        bool MainMap_MosueDoubleClick_Flag = false;

        /// <summary>
        /// False during a Send_Emergency_CMD burst and true otherwise. ReSendWPT waits on it, and
        /// GCSProtocolHandle starts pending actions only while it is true.
        /// </summary>
        bool Close_Download_State_Flag = true;

        /// <summary>
        /// isRecTheFirstGPS is raised by the parser on the first state packet and consumed by
        /// DrawCurrentMarker to zoom to the aircraft once. hasCurrentMarker and hasTrackMarker
        /// remember what MainMapMarkersClear found on the map.
        /// </summary>
        bool isRecTheFirstGPS = false;
        bool hasCurrentMarker = false;
        bool hasTrackMarker = false;
        #endregion 
        
        #region 线程初始化


        //GCS协议解析线程
        Thread _gcsProtocolHandle;

        //地图飞机标记刷新线程
        Thread _drawCurrentMarker;

        /// <summary>
        /// A Thread object can be started only once. The two worker threads are therefore started
        /// on the first successful port opening, and later openings only toggle the run flags
        /// below.
        /// </summary>
        bool thread_Start_Flag = false;

        //线程运行标志位
        bool thread_gcsProtocolHandle_Flag = false;
        /// <summary>
        /// Run flags polled by the worker loops. False pauses a loop without ending its thread.
        /// </summary>
        bool thread_drawCurrentMarker_Flag = false;

        /// <summary>
        /// RecvWPT_Flag switches DataReceivedHandler into echo-verification mode after the last
        /// piece of an upload has been written.
        /// </summary>
        bool RecvWPT_Flag = false;
        bool re_Send_Request_Flag = false;
        bool send_Request_Flag = false;
        /// <summary>
        /// Set by Send_Request in continuous mode. GCSProtocolHandle then stops the request timer
        /// once a state packet has been counted.
        /// </summary>
        bool always_Send_State_Flag = false;

        bool map_Measurement_Flag = false;

        bool WPTUpload_Flag = false;

        int send_request_cnt = 0;
        int re_send_request_cnt = 0;
        int time_To_ReSend_Request = 0;

        /// <summary>
        /// Snapshot of the polling settings that Send_Request takes on every tick. request_cnt is a
        /// byte, and in continuous mode its top bit is set, so a count of 5 becomes 133.
        /// </summary>
        ushort request_time = 0;
        byte request_free_time = 0;
        byte request_cnt = 0;

        /// <summary>
        /// packet_count_state counts state packets in single-request mode, and
        /// packet_count_state_always_send counts them in continuous mode. packet_count_all counts
        /// every state packet and triggers the first-fix zoom.
        /// </summary>
        int packet_count_state = 0;
        int packet_count_state_always_send = 0;
        int close_download_state_cnt = 0;

        int packet_count_state_last = 0;
        int packet_count_all = 0;

        /// <summary>
        /// Sliding window for Calculate_RSSI, holding one sample per 100 ms. A sample is 1 if an OK
        /// packet arrived since the last tick, otherwise 0. The window grows to 28 entries and then
        /// drops its oldest entry after each score.
        /// </summary>
        List<byte> isPacketOk = new List<byte>();
        #endregion

        #region 测绘相关数据
        PointLatLng mapping_Point_Start = new PointLatLng();
        PointLatLng mapping_Point_End = new PointLatLng();

        /// <summary>
        /// Corners of the survey rectangle. A is where the left button went down, and C is the
        /// opposite corner under the cursor. B takes C's latitude and A's longitude; D takes A's
        /// latitude and C's longitude.
        /// </summary>
        PointLatLng mapping_Point_A = new PointLatLng();
        PointLatLng mapping_Point_B = new PointLatLng();
        PointLatLng mapping_Point_C = new PointLatLng();
        PointLatLng mapping_Point_D = new PointLatLng();
        List<PointLatLng> mapping_array = new List<PointLatLng>();

        /// <summary>
        /// The two clicked points of a distance measurement. map_Measurement_Array holds the first
        /// click, and briefly the cursor position while the rubber line is drawn.
        /// </summary>
        PointLatLng map_Mearsuement_A = new PointLatLng();
        PointLatLng map_Mearsuement_B = new PointLatLng();
        List<PointLatLng> map_Measurement_Array = new List<PointLatLng>();
        /// <summary>
        /// Size of l_path seen by the last mouse move in design mode. A mismatch means a point was
        /// added since then, which changes how the rubber-band line is handled.
        /// </summary>
        static int l_pathCount = 0;
        #endregion



        /// <summary>
        /// Groups switches for the main functions; all of them default to false.
        /// </summary>
        public class LogicFuncStateFlag
        {
            /// <summary>
            /// 航点设计功能窗体功能
            /// </summary>
            public bool flag_enable_wpdesign = false;

            /// <summary>
            /// 轨迹规划功能
            /// </summary>
            public bool flag_enable_wpplotting = false;

            /// <summary>
            /// 航点路径清除功能
            /// </summary>
            public bool flag_enable_wptclear = false;


            /// <summary>
            /// 连接接数传数据校验提示窗口
            /// </summary>
            public bool flag_enable_datacheck = false;

            /// <summary>
            /// 航点修改窗口功能
            /// </summary>
            public bool flag_enable_wptmodify = false;

            /// <summary>
            /// 航点路线上传功能
            /// </summary>
            public bool flag_enable_wptupload = false;

            /// <summary>
            /// 航线回述功能
            /// </summary>
            public bool flag_enable_track_replay = false;

            /// <summary>
            /// 可以测量功能
            /// </summary>
            public bool flag_enable_measurement = false;
        }


        public MainWindow()
        {
            InitializeComponent();

            this.DataContext = mwvm;
            // Each token is sent by a view-model command, and the matching handler receives the
            // message payload. Token strings must match the sender's exactly, or the message
            // reaches no handler.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPDesign", WPDesign);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPPlotting", WPPlotting);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "SaveMap", SaveMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadMap", LoadMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "SaveTrack", SaveTrack);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadTrack", LoadTrack);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ExportWPT", ExportWPT);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ImportWPT", ImportWPT);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "SerialPortHandler", SerialPortHandler);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadGoogleMap", LoadGoogleMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadBingMap", LoadBingMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadAMap", LoadAMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LoadBaiduMap", LoadBaiduMap);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPTUpload", WPTUpload);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "TrackRePlay", TrackRePlay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPTClear", WPTClear);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "About", About);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Test", Test);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "ReSendWPT", ReSendWPT);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "MapZoomIn", MapZoomIn);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "MapZoomOut", MapZoomOut);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "TrackDisplaySwitch", TrackDisplaySwitch);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "MapCalibrate", MapCalibrate);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPModify", WPModify);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "GenerateAirLine", GenerateAirLine);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "CancelGenerateAirLine", CancelGenerateAirLine); 
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Mapping_WPTGen", Mapping_WPTGen);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Map_Measurement", Map_Measurement);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPT_ConfirmChange", WPT_ConfirmChange); 
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WPT_CancelChange", WPT_CancelChange);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Update_Frequence", Update_Frequence);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "UpdateRequest_ConfirmChange", UpdateRequest_ConfirmChange);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "UpdateRequest_CancelChange", UpdateRequest_CancelChange); 

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "LanguageChange", LanguageChange);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Command_SetupAndSend", Command_SetupAndSend);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "Command_CalibrateClear", Command_CalibrateClear);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "EmergencyPointSetup", EmergencyPointSetup);

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "VDistanceChanged", VDistanceChanged); 
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "HDistanceChanged", HDistanceChanged);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "AngleChanged", AngleChanged);

            
            // The map, aircraft marker, worker threads and timers are set up in Window_Loaded.
            // Closing the window also closes every dialog in viewList and the serial port.
            this.Loaded += new RoutedEventHandler(delegate { Window_Loaded(); });
            this.Closed += new EventHandler(delegate { Window_Closed(); });
            
            viewList.Add(this);

            // Loads the system-culture language before the langRd lookups below. With a null code,
            // LanguageLoad falls back to the culture's two-letter code and then to English.
            LanguageLoad(null, viewList);

            mwvm.BtnStateBackground = "Red";

            mwvm.TrackState = langRd["UIText_TrackClose"].ToString();
            mwvm.MapCalibrateState = langRd["UIText_TakeOffCalibrate"].ToString();
            mwvm.SNOffsetState = langRd["UIText_NSOffset"].ToString();
            mwvm.SNOffsetState_UIText = "UIText_NSOffset";
            mwvm.EWOffsetState = langRd["UIText_WEOffset"].ToString();
            mwvm.EWOffsetState_UIText = "UIText_WEOffset";

            // Default polling settings: 5 frames per request, no idle time, request time 150, a
            // 1000 ms timer period and continuous mode on. With these values Send_Request builds
            // 150<<16 | 0<<8 | (5|0x80) = 9830533.
            mwvm.Request_CNT = 5;
            mwvm.Request_Free_Time = 0;
            mwvm.Request_Time = 150;
            mwvm.SendRequest_Frequence = 1000;
            mwvm.AutoSendState = true;

            mwvm.BtnCurrentState = langRd["UIText_OpenPort"].ToString();
          
        }

        #region 窗口加载及卸载

        private void Window_Loaded()
        {
            // Fills the port and baud lists, then shows the AMap satellite layer at zoom 4.
            SerialCom_Load();
            LoadMap(GMapProviders.AMapStatelite, 4, new PointLatLng(32.064, 118.704));

            node = MainMap.Position;

             // This aircraft marker is created but not added to the map. SerialPortHandler
             // replaces it with a new marker when the port opens.
             CurrentMarker = new GMapMarker(node);
             cm = new CustomMarker.CurrentMarker(this, CurrentMarker, "");

            CurrentMarker.Shape = cm ;
            CurrentMarker.Offset = new System.Windows.Point(0, 0);
            CurrentMarker.ZIndex = Int32.MaxValue;
            
            // The worker threads are only created here; SerialPortHandler starts them on the first
            // successful opening. As background threads they do not keep the process alive after
            // the window closes.
            _gcsProtocolHandle = new Thread(new ThreadStart(GCSProtocolHandle));
            _gcsProtocolHandle.IsBackground = true;

            _drawCurrentMarker = new Thread(DrawCurrentMarker);
            _drawCurrentMarker.IsBackground = true;
            _drawCurrentMarker.SetApartmentState(ApartmentState.STA);
            _drawCurrentMarker.IsBackground = true;
            
            // System.Timers.Timer raises Elapsed on thread-pool threads, so these handlers run off
            // the UI thread. Send_Request uses Dispatcher.Invoke for its UI work. The request
            // period starts at mwvm.SendRequest_Frequence (1000 ms), and Send_Request updates it
            // on every tick.
            tmr_SendRequest.Interval = mwvm.SendRequest_Frequence;
            tmr_SendRequest.Elapsed += new ElapsedEventHandler(Send_Request);
            
            // Ten-second verification timeout after an upload. Send_WPT_Timeout stops it when it
            // fires with Send_WPT_Timeout_Flag set, and the verification paths stop it on success
            // or mismatch.
            tmr_SendWPTTimeout.Interval = 10000;
            tmr_SendWPTTimeout.Elapsed += new ElapsedEventHandler(Send_WPT_Timeout);

            // Calculate_RSSI samples every 100 ms, so its 28-sample window covers 2.8 s.
            tmr_Calculate_RSSI.Interval =  100;
            tmr_Calculate_RSSI.Elapsed += new ElapsedEventHandler(Calculate_RSSI);

            tmr_SendRequestTimeout.Interval = 100;
            tmr_SendRequestTimeout.Elapsed += new ElapsedEventHandler(Re_Send_Request);

           
        }
        private void Window_Closed()
        {
            // Closes every window in viewList, then releases the serial port through MySerialPort.
            foreach (Window win in viewList)
            {
                win.Close();
            }
            mySerialPort.SerialPort_Close(comPort);
        }
        #endregion 

        #region 串口事件及地图响应

        /// <summary>
        /// Rescans ports each time the mouse enters the combo box, so newly plugged adapters
        /// appear. The previous selection is saved first and restored after the list is rebuilt.
        /// When no port exists, a localized placeholder is added and selected.
        /// </summary>
        private void UpdateSerialPort(object sender, MouseEventArgs e)
        {
            MySerialPort mySerialPort = new MySerialPort();

           
            if (cbo_SerialPort.SelectedValue != null)
                last_selected_Port = cbo_SerialPort.SelectedValue.ToString();
            
            ports = null;
            ports = mySerialPort.SerialPort_Scan();
            cbo_SerialPort.Items.Clear();

            if (ports.Length != 0 )
            {
                Array.Sort(ports);
                for (int i = 0; i < ports.Length;i++)
                {
                    cbo_SerialPort.Items.Add(ports[i]);
                }
                cbo_SerialPort.SelectedValue = last_selected_Port;
            }
            else
            {
                String no_com = langRd["UIText_NoCOM"].ToString();
                cbo_SerialPort.Items.Add(no_com);
                cbo_SerialPort.SelectedValue = no_com;
            }
        }

        /// <summary>
        /// Switches provider, zoom and center while loading tiles in ServerAndCache mode. Zoom is
        /// limited to 3–20, and the map pans with the right button, leaving the left button to the
        /// placement handlers. The coordinate readout handler is attached once, guarded by
        /// MainMap_MouseMove_Flag.
        /// </summary>
        public void LoadMap(GMapProvider Map,double Zoom,PointLatLng CenterPosition)
        {
            MainMap.Manager.Mode = AccessMode.ServerAndCache;
            MainMap.MapProvider = Map;
            MainMap.MinZoom = 3; //最小缩放级别
            MainMap.MaxZoom = 20;//最大缩放级别
            MainMap.Zoom = Zoom;
            MainMap.ShowCenter = false;//中心红色十字
            this.MainMap.DragButton = MouseButton.Right;//右键拖拽
            MainMap.Position = CenterPosition;

            // 在地图上显示当前鼠标的坐标
            if (!MainMap_MouseMove_Flag)
            {
                MainMap.MouseMove += new MouseEventHandler(MainMap_MouseMove);
                MainMap_MouseMove_Flag = true;
            }
            // MapType_UIText stores the resource key next to the text, so LanguageChange can
            // re-read the label in the new language. Providers other than these three leave both
            // unchanged.
            if (Map == GMapProviders.AMapStatelite)
            {
                mwvm.MapType_UIText = "UIText_AMap";
                mwvm.MapType = langRd["UIText_AMap"].ToString();
            }
            if (Map == GMapProviders.BingHybridMap)
            {
                mwvm.MapType_UIText = "UIText_BingMap";
                mwvm.MapType = langRd["UIText_BingMap"].ToString();
            }
            if (Map == GMapProviders.GoogleChinaHybridMap)
            {
                mwvm.MapType_UIText = "UIText_GoogleMap";
                mwvm.MapType = langRd["UIText_GoogleMap"].ToString();
            }

        }
        /// <summary>
        /// Provider switches keep the current zoom and center. LoadMap then overwrites the label
        /// and its key according to the provider it actually receives.
        /// </summary>
        private void LoadGoogleMap(object obj)
        {
            MessageBox.Show("Google");
            mwvm.MapType = langRd["UIText_GoogleMap"].ToString();
            LoadMap(GMapProviders.GoogleChinaHybridMap, MainMap.Zoom, MainMap.Position);
        }
        private void LoadAMap(object obj)
        {
            MessageBox.Show("AMap");
            mwvm.MapType = langRd["UIText_AMap"].ToString();
            LoadMap(GMapProviders.AMapStatelite, MainMap.Zoom, MainMap.Position);
        }
        private void LoadBingMap(object obj)
        {
            MessageBox.Show("Bing");
            mwvm.MapType = langRd["UIText_BingMap"].ToString();
            LoadMap(GMapProviders.BingHybridMap, MainMap.Zoom, MainMap.Position);
        }
        private void LoadBaiduMap(object obj)
        {
            MessageBox.Show("Baidu");
            mwvm.MapType = langRd["UIText_BaiduMap"].ToString();
            LoadMap(GMapProviders.AMapStatelite, MainMap.Zoom, MainMap.Position);
        }

        /// <summary>
        /// Enters waypoint placement. WPDesign_Flag 1 makes left-button-up add points, and
        /// right-button-up ends the session. Handlers are attached only where their flags show them
        /// missing. Plotting is switched off so the two modes do not both react to the same clicks.
        /// </summary>
        private void WPDesign(object obj)
        {
            WPDesign_Flag = 1;
            WPPlotting_Flag = false;
            FuncLock();
            if (!MainMap_MouseLeftButtonUp_Flag)
            {
                MainMap.MouseLeftButtonUp += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonUp);
                MainMap_MouseLeftButtonUp_Flag = true;
            }
            if (!MainMap_MouseLeftButtonDown_Flag)
            {
                MainMap.MouseLeftButtonDown += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonDown);
                MainMap_MouseLeftButtonDown_Flag = true;
            }
            if (!MainMap_MouseRightButtonUp_Flag)
            {
                MainMap.MouseRightButtonUp += new MouseButtonEventHandler(MainMap_WPDesign_MouseRightButtonUp);
                MainMap_MouseRightButtonUp_Flag = true;
            }
            if (!MainMap_MouseRightButtonDown_Flag)
            {
                MainMap.MouseRightButtonDown += new MouseButtonEventHandler(MainMap_WPDesign_MouseRightButtonDown);
                MainMap_MouseRightButtonDown_Flag = true;
            }
        }


        /// <summary>
        /// Starts drawing a survey rectangle with a fresh MappingViewModel, so settings from an
        /// earlier plan are dropped. The sequence is: left-down fixes corner A, dragging with the
        /// left button sizes the rectangle in MainMap_MouseMove, and left-up shows the corners and
        /// the mapping dialog. A call while plotting is already active does nothing.
        /// </summary>
        private void WPPlotting(object obj)
        {
            if (!WPPlotting_Flag)
            {

                WPPlotting_Flag = true;
                WPDesign_Flag = 0;
                mpViewModel = new MappingViewModel(); 
                if (!MainMap_MouseLeftButtonDown_Flag)
                {
                    MainMap.MouseLeftButtonDown += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonDown);
                    MainMap_MouseLeftButtonDown_Flag = true;
                }
                if (!MainMap_MouseLeftButtonUp_Flag)
                {
                    MainMap.MouseLeftButtonUp += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonUp);
                    MainMap_MouseLeftButtonUp_Flag = true;
                }
                if (!MainMap_MouseMove_Flag)
                {
                    MainMap.MouseMove += new MouseEventHandler(MainMap_MouseMove);
                    MainMap_MouseMove_Flag = true;
                }
            }
        }


        /// <summary>
        /// Slider and text changes in the mapping dialog regenerate the whole route from the same
        /// four corners.
        /// </summary>
        private void VDistanceChanged(object obj) 
        { 
            GenerateAirLine(obj);
        }
        private void HDistanceChanged(object obj) 
        {
            GenerateAirLine(obj);
        }
        private void AngleChanged(object obj) 
        {
            GenerateAirLine(obj);
        }


        /// <summary>
        /// Turns the current survey rectangle into a numbered route. The corners go to
        /// mpModel.GetMappingWPT in the order A, B, C, D, with the altitude, spacing, photo, guide,
        /// angle, offset and direction values from mpViewModel. The returned nodes become waypoints
        /// numbered from 1, are copied into current_wpt, and replace the markers and route on the
        /// map. WPPlotting_Flag is then cleared, so mouse moves stop resizing the rectangle.
        /// </summary>
        private void GenerateAirLine(object obj)
        {
            double Dis_AB = 0.0;
            double Dis_AD = 0.0;

            // Limit on both sides, in the units GPSCoordinateModel.GetDistance returns. For
            // example, an A–B distance of 60000 shows the warning and leaves the map and route
            // unchanged.
            double MaxSideLen = 50000;
            double MaxDis = 50000;

            List<MappingModel.WPNode> WPTNodeList = new List<MappingModel.WPNode>();

            PointLatLng node = new PointLatLng();

            MappingModel.WPNode ANode = new MappingModel.WPNode();
            MappingModel.WPNode BNode = new MappingModel.WPNode();
            MappingModel.WPNode CNode = new MappingModel.WPNode();
            MappingModel.WPNode DNode = new MappingModel.WPNode();

            ANode.Lat = mapping_Point_A.Lat;
            ANode.Lng = mapping_Point_A.Lng;
            WPTNodeList.Add(ANode);

            BNode.Lat = mapping_Point_B.Lat;
            BNode.Lng = mapping_Point_B.Lng;
            WPTNodeList.Add(BNode);

            CNode.Lat = mapping_Point_C.Lat;
            CNode.Lng = mapping_Point_C.Lng;
            WPTNodeList.Add(CNode);

            DNode.Lat = mapping_Point_D.Lat;
            DNode.Lng = mapping_Point_D.Lng;
            WPTNodeList.Add(DNode);

            Dis_AB = GPSCoordinateModel.GetDistance(mapping_Point_A.Lat, mapping_Point_A.Lng, mapping_Point_B.Lat, mapping_Point_B.Lng);
            Dis_AD = GPSCoordinateModel.GetDistance(mapping_Point_A.Lat, mapping_Point_A.Lng, mapping_Point_D.Lat, mapping_Point_D.Lng);

            if (Dis_AB > MaxSideLen || Dis_AD > MaxDis)
            {
                MessageBox.Show ("The Area Of Selection Is Too Big, ReSelection Please!");
            }
            else
            {
                List<MappingModel.WPTNode> mappingWPT = mpModel.GetMappingWPT(WPTNodeList, mpViewModel.Altitude, mpViewModel.AirLine_Distance, mpViewModel.TakePhoto_Distance, mpViewModel.GuidePointDistance, mpViewModel.Angle, mpViewModel.HDistance, mpViewModel.VDistance, mpViewModel.Direction, 5);
                
                // The editable list is cleared and refilled, so any hand-placed route is replaced
                // by the survey route.
                ViewModels.MainWindowViewModel.modify_current_wpt.Clear();

                for (int i = 0; i < mappingWPT.Count; i++)
                {
                    GCSProtocol.gcsprotocol_wp wp = new GCSProtocol.gcsprotocol_wp();
                    wp.ID = i + 1;
                    wp.Lat = mappingWPT[i].Lat;
                    wp.Lng = mappingWPT[i].Lng;
                    wp.Altitude = mappingWPT[i].Altitude;
                    wp.Act = mappingWPT[i].Act;
                    ViewModels.MainWindowViewModel.modify_current_wpt.Add(wp);
                    ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, current_wpt);
                }

                // Clearing keeps the aircraft, track and emergency markers. l_path is then rebuilt
                // from current_wpt, so its indices match the waypoint IDs.
                MainMapMarkersClear();

                l_path.Clear();

                foreach (GCSProtocol.gcsprotocol_wp wp in current_wpt)
                {
                    node.Lat = wp.Lat;
                    node.Lng = wp.Lng;
                    l_path.Add(node);

                    GMapMarker Marker = new GMapMarker(node);
                    Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", wp.ID);
                    Marker.Offset = new System.Windows.Point(-15, -15);
                    Marker.ZIndex = Int32.MaxValue;
                    MainMap.Markers.Add(Marker);
                }
                wpt_Route = new GMapRoute(l_path);
                MainMap.Markers.Add(wpt_Route);

                // The angle and distance controls are enabled only after a route has been produced
                // from a valid rectangle.
                mpViewModel.Flag_EnableSliderAngle = true;
                mpViewModel.Flag_EnableSliderHDistance = true;
                mpViewModel.Flag_EnableSliderVDistance = true;

                mpViewModel.Flag_EnableTextBoxAngle = true;
                mpViewModel.Flag_EnableTextBoxHDistance = true;
                mpViewModel.Flag_EnableTextBoxVDistance = true;

                WPPlotting_Flag = false;
            }
        }
        /// <summary>
        /// Closes the mapping dialog and removes the route and corner markers. mpView exists once a
        /// rectangle has been finished with left-up.
        /// </summary>
        private void CancelGenerateAirLine(object obj)
        {
            mpView.Close();
            MainMapMarkersClear();
            WPPlotting_Flag = false;
        }
       
        
        /// <summary>
        /// Saving a survey plan goes through the normal route export, which writes current_wpt as
        /// built by GenerateAirLine.
        /// </summary>
        private void Mapping_WPTGen(object obj)
        {
            ExportWPT(obj);
        }

        /// <summary>
        /// Arms a two-click distance measurement. The left-down handler collects the points, and
        /// MainMap_MouseMove draws the line to the cursor until the second click.
        /// </summary>
        private void Map_Measurement(object obj)
        {
            if (!MainMap_MouseLeftButtonDown_Flag)
            {
                MainMap.MouseLeftButtonDown += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonDown);
                MainMap_MouseLeftButtonDown_Flag = true;
            }
            map_Measurement_Flag = true;
        }


        /// <summary>
        /// Rebuilds the committed list from the editable one, copying each field into a new
        /// waypoint so later grid edits do not reach current_wpt. An empty source leaves the target
        /// empty.
        /// </summary>
        private void ModifyWPT_To_WPT(ObservableCollection<GCSProtocol.gcsprotocol_wp> modify_wpt, LinkedList<GCSProtocol.gcsprotocol_wp> wpt)
        {
            wpt.Clear();

            for (int i = 0; i < modify_wpt.Count; i++)
            {
                GCSProtocol.gcsprotocol_wp wp = new GCSProtocol.gcsprotocol_wp();
                wp.ID = modify_wpt[i].ID;
                wp.Lat = modify_wpt[i].Lat;
                wp.Lng = modify_wpt[i].Lng;
                wp.Altitude = modify_wpt[i].Altitude;
                wp.Act = modify_wpt[i].Act;
                wpt.AddLast(wp);
            }
        }

        /// <summary>
        /// Reverse copy, walking the linked list node by node. The editable collection is cleared
        /// first, so bindings see a reset followed by one add per waypoint.
        /// </summary>
        private void WPT_To_ModifyWPT(LinkedList<GCSProtocol.gcsprotocol_wp> wpt, ObservableCollection<GCSProtocol.gcsprotocol_wp> modify_wpt)
        {
            modify_wpt.Clear();

            LinkedListNode<GCSProtocol.gcsprotocol_wp> node = wpt.First;

            for (int i = 0; i < wpt.Count; i++)
            {
                GCSProtocol.gcsprotocol_wp wp = new GCSProtocol.gcsprotocol_wp();
                wp.ID = node.Value.ID;
                wp.Lat = node.Value.Lat;
                wp.Lng = node.Value.Lng;
                wp.Altitude = node.Value.Altitude;
                wp.Act = node.Value.Act;
                modify_wpt.Add(wp);
               
                node = node.Next;
            }
        }

        /// <summary>
        /// Commits grid edits. The static MainWindowViewModel.current_wpt is rebuilt, and this
        /// window's current_wpt is pointed at the same list object, so both names share one list
        /// afterwards. Markers are redrawn in editable form, numbered 1..n from the edited
        /// coordinates.
        /// </summary>
        private void WPT_ConfirmChange(object obj)
        {
            MessageBox.Show(langRd["UIText_ChangeSaved"].ToString());

            ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, ViewModels.MainWindowViewModel.current_wpt);

            current_wpt = ViewModels.MainWindowViewModel.current_wpt;
            l_path.Clear();

            for (int i = 0; i < ViewModels.MainWindowViewModel.modify_current_wpt.Count; i++)
            {
                PointLatLng node = new PointLatLng();
                node.Lat = ViewModels.MainWindowViewModel.modify_current_wpt[i].Lat;
                node.Lng = ViewModels.MainWindowViewModel.modify_current_wpt[i].Lng;

                l_path.Add(node);
            }

            MainMapMarkersClear();
            
            Int32 cnt = 1;
            foreach (PointLatLng node in l_path)
            {
                GMapMarker Marker = new GMapMarker(node);

                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, true);
                Marker.Offset = new System.Windows.Point(-15, -15);
                Marker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker);
            }
            wpt_Route = new GMapRoute(l_path);
            MainMap.Markers.Add(wpt_Route);

        }

        /// <summary>
        /// Discards grid edits by refilling the editable list from current_wpt, then redraws the
        /// map from the restored coordinates.
        /// </summary>
        private void WPT_CancelChange(object obj)
        {
            MessageBox.Show(langRd["UIText_ChangeCanceled"].ToString());

            WPT_To_ModifyWPT(current_wpt, ViewModels.MainWindowViewModel.modify_current_wpt);

            l_path.Clear();
            
            for (int i = 0; i < ViewModels.MainWindowViewModel.modify_current_wpt.Count; i++)
            {
                PointLatLng node = new PointLatLng();
                node.Lat = ViewModels.MainWindowViewModel.modify_current_wpt[i].Lat;
                node.Lng = ViewModels.MainWindowViewModel.modify_current_wpt[i].Lng;
                l_path.Add(node);
            }

            MainMapMarkersClear();
            
            Int32 cnt = 1;
            foreach (PointLatLng node in l_path)
            {
                GMapMarker Marker = new GMapMarker(node);
                
                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, true);
                Marker.Offset = new System.Windows.Point(-15, -15);
                Marker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker);
            }
            wpt_Route = new GMapRoute(l_path);
            MainMap.Markers.Add(wpt_Route);
        }

        /// <summary>
        /// Opens the polling settings dialog pre-filled from the live values. Nothing changes until
        /// UpdateRequest_ConfirmChange runs.
        /// </summary>
        private void Update_Frequence(object obj)
        {
            ufView = new Update_FrequenceView();

            ufViewModel.Request_CNT = mwvm.Request_CNT;
            ufViewModel.Request_Free_Time = mwvm.Request_Free_Time;
            ufViewModel.Request_Time = mwvm.Request_Time;
            ufViewModel.SendRequest_Frequence = mwvm.SendRequest_Frequence;
            
            
            ufView.DataContext = ufViewModel;

            ufView.Resources.MergedDictionaries.Clear();
            ufView.Resources.MergedDictionaries.Add(langRd);
            viewList.Remove(ufView);
            viewList.Add(ufView);
           
            ufView.Show();
        }

        /// <summary>
        /// Applies new polling settings only while the port is open. Close_Download_State starts a
        /// one-second burst and returns at once, so the assignments below land while the burst is
        /// still running. When it ends, GCSProtocolHandle sees UpdateRequest_ConfirmChange_Flag and
        /// restarts tmr_SendRequest with the new values.
        /// </summary>
        private void UpdateRequest_ConfirmChange(object obj)
        {
            if (isComOpen)
            {
                Close_Download_State();
                mwvm.AutoSendState = ufViewModel.AutoSendState;
                mwvm.SendRequest_Frequence = ufViewModel.SendRequest_Frequence;
                mwvm.Request_CNT = ufViewModel.Request_CNT;
                mwvm.Request_Free_Time = ufViewModel.Request_Free_Time;
                mwvm.Request_Time = ufViewModel.Request_Time;
                UpdateRequest_ConfirmChange_Flag = true;
            }
            else
            {
                MessageBox.Show(langRd["UIText_SerialPortNotConnected"].ToString());
            }
        }

        private void UpdateRequest_CancelChange(object obj)
        {
            ufView.Close();
        }

        /// <summary>
        /// Maps the language name from the menu to a resource file code; unknown names use English.
        /// The view-model texts were set as plain strings, so after loading they are re-read
        /// through their stored resource keys.
        /// </summary>
        private void LanguageChange(object obj)
        {

            string currentLang = obj as string;
            switch (currentLang)
            {
                case "Chinese":          
                    LanguageLoad("zh",viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "English":          
                    LanguageLoad("en", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "Russian":
                    LanguageLoad("ru", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "Arabic":          
                    LanguageLoad("ar", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "France":          
                    LanguageLoad("fr", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "Spanish":          
                    LanguageLoad("es", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                case "Portuguese":        
                    LanguageLoad("pt", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
                default:            
                    LanguageLoad("en", viewList);
                    mwvm.EWOffsetState = langRd[mwvm.EWOffsetState_UIText].ToString();
                    mwvm.SNOffsetState = langRd[mwvm.SNOffsetState_UIText].ToString();
                    mwvm.MapType = langRd[mwvm.MapType_UIText].ToString();
                    break;
            }
        }

        /// <summary>
        /// Replaces any open command dialog with a new one bound to the shared execmdViewModel, so
        /// the chosen command survives reopening.
        /// </summary>
        private void Command_SetupAndSend(object obj)
        {
            if (execmdView != null)
            {
                execmdView.Close();
            }
            
            execmdView = new ExecuteCommandNowView();

            execmdView.Resources.MergedDictionaries.Clear();
            execmdView.Resources.MergedDictionaries.Add(langRd);
            viewList.Remove(execmdView);
            viewList.Add(execmdView);
            execmdView.DataContext = execmdViewModel;
            execmdView.Show();
        }

        /// <summary>
        /// Resets the calibration, so the aircraft is drawn at its raw position again, and the
        /// offset labels return to their neutral texts and keys.
        /// </summary>
        private void Command_CalibrateClear(object obj)
        {
            mwvm.LngOffset = 0;
            mwvm.LatOffset = 0;
            mwvm.SNOffset = 0;
            mwvm.EWOffset = 0;
            mwvm.SNOffsetState = langRd["UIText_NSOffset"].ToString();
            mwvm.SNOffsetState_UIText = "UIText_NSOffset";
            mwvm.EWOffsetState = langRd["UIText_WEOffset"].ToString();
            mwvm.EWOffsetState_UIText = "UIText_WEOffset";
        }

        /// <summary>
        /// Sends the command chosen in the command dialog. Task_Type 1 makes Send_Request send
        /// Task_CMD instead of the polling settings. Indices 0 to 11 map to the same number; any
        /// other index, such as -1 when nothing is selected, sends 0. An open port is required
        /// because Send_Emergency_CMD works on comPort.
        /// </summary>
        private void EmergencyPointSetup(object obj)
        {

            if (!isComOpen)
            {
                MessageBox.Show(langRd["UIText_SerialPortNotConnected"].ToString());
            }
            else
            {
                Task_Type = 1;
                switch (execmdViewModel.SelectedIndex)
                {
                    case 0: Task_CMD = 0; break;
                    case 1: Task_CMD = 1; break;
                    case 2: Task_CMD = 2; break;
                    case 3: Task_CMD = 3; break;
                    case 4: Task_CMD = 4; break;
                    case 5: Task_CMD = 5; break;
                    case 6: Task_CMD = 6; break;
                    case 7: Task_CMD = 7; break;
                    case 8: Task_CMD = 8; break;
                    case 9: Task_CMD = 9; break;
                    case 10: Task_CMD = 10; break;
                    case 11: Task_CMD = 11; break;
                    default: Task_CMD = 0; break;
                }
                Send_Emergency_CMD();
            }
        }

        /// <summary>
        /// Loads Resources/Languages/&lt;code&gt;.xaml. It tries the given code (or, when none is
        /// given, the full culture name), then the culture's two-letter code, then English. For
        /// example, a null argument on a zh-CN system tries zh-CN.xaml, then zh.xaml, then en.xaml.
        /// A given code that fails falls back to the system's two-letter code, not straight to
        /// English. Only if all three fail does it show the last path and return false, leaving
        /// langRd unchanged.
        /// </summary>
        private bool LanguageLoad(string currentLang, List<Window> viewList)
        {
            System.Globalization.CultureInfo sysCulture = System.Globalization.CultureInfo.CurrentCulture;
            if (currentLang == null)
            {
                currentLang = sysCulture.Name;
            }
            string currentPath = System.Environment.CurrentDirectory + "\\";
            string filePath = "Resources/Languages/" + currentLang + ".xaml";
            string defaultFilePath = "Resources/Languages/en.xaml";
            try
            {
                langRd = Application.LoadComponent(new Uri(filePath, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            }
            catch
            {
                try
                {
                    currentLang = sysCulture.TwoLetterISOLanguageName;
                    filePath = "Resources/Languages/" + currentLang + ".xaml";
                    langRd = Application.LoadComponent(new Uri(filePath, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                }
                catch
                {
                    try
                    {
                        langRd = Application.LoadComponent(new Uri(defaultFilePath, UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                    }
                    catch
                    {
                        MessageBox.Show(filePath);
                        return false;
                    }
                }
            }
            // Each window's merged dictionaries are replaced, not appended, so only one language
            // is active per window.
            if (langRd != null && viewList != null)
            {
                foreach (Window win in viewList)
                {

                    if (win.Resources.MergedDictionaries.Count>0)
                    {
                        win.Resources.MergedDictionaries.Clear();
                    }
                    win.Resources.MergedDictionaries.Add(langRd);
                }
            }

            // Button and state texts set in code are not resource lookups, so they are refreshed
            // here from the flags they depend on.
            if (!canShowTrack)
                mwvm.TrackState = langRd["UIText_TrackShow"].ToString();
            else
                mwvm.TrackState = langRd["UIText_TrackClose"].ToString();

            if (!isMapCalibrated)
                mwvm.MapCalibrateState = langRd["UIText_TakeOffCalibrate"].ToString();
            else
                mwvm.MapCalibrateState = langRd["UIText_SaveCalibrate"].ToString();

            if(isComOpen)
                mwvm.BtnCurrentState = langRd["UIText_ClosePort"].ToString();
            else
                mwvm.BtnCurrentState = langRd["UIText_OpenPort"].ToString();

            // CurrentLanguage receives the last code tried in the chain above.
            mwvm.CurrentLanguage = currentLang;
            return true;
        }

        /// <summary>
        /// Writes the recorded track together with the current view. The provider becomes 0 for the
        /// Google layer, 1 for Bing and 2 for AMap, and PathFly.SaveTrack receives it along with
        /// the center and zoom. LoadTrack reads this view back from the last node. Cancelling the
        /// dialog discards the document.
        /// </summary>
        private void SaveTrack(object obj)
        {
            XmlDocument xmlDoct = new XmlDocument();
            byte mapProvider = 0;
            if (MainMap.MapProvider == GMapProviders.GoogleChinaHybridMap)
                mapProvider = 0;
            if (MainMap.MapProvider == GMapProviders.BingHybridMap)
                mapProvider = 1;
            if (MainMap.MapProvider == GMapProviders.AMapStatelite)
                mapProvider = 2;

            xmlDoct = PathFly.SaveTrack(l_track, MainMap.Position.Lng, MainMap.Position.Lat, MainMap.Zoom, mapProvider);
            


            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = langRd["UIText_FlyTrack"].ToString();
            saveFileDialog.Filter = "XML" + langRd["UIText_File"].ToString() + "(*.xml)|*.xml|Excel" + langRd["UIText_File"].ToString() + "(*.xls)|*.xls";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FilterIndex = 1;
            if (saveFileDialog.ShowDialog() == true)
            {
                xmlDoct.Save(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Reads a track file, restores the map view stored in its last node, then rebuilds the
        /// replay arrays without that node. The last node's ID holds the zoom and its Heading the
        /// provider code; for example, ID 14 with Heading 1 reopens Bing at zoom 14. A file that
        /// fails to load is reported, and the previous l_track and view are kept, as on cancel.
        /// </summary>
        private void LoadTrack(object obj)
        {
            XmlDocument xmlDoct = new XmlDocument();

            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "XML" + langRd["UIText_File"].ToString() + "(*.xml)|*.xml|Excel" + langRd["UIText_File"].ToString() + "(*.xls)|*.xls";
            dlg.RestoreDirectory = true;
            dlg.FilterIndex = 1;
          

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    xmlDoct.Load(dlg.FileName);

                    l_track = PathFly.LoadTrack(xmlDoct); 
                }
                catch (Exception ex)
                {
                    MessageBox.Show(dlg.FileName + "  " + ex.Message);
                    return;
                }

                
            }
            else
                return;

            //地图移动到轨迹最后到的那个地方
            l_path.Clear();
            if (l_track == null || l_track.Count == 0)
                return;
            PointLatLng Mapposition = new PointLatLng(l_track[l_track.Count - 1].Lat, l_track[l_track.Count - 1].Lng);
            Double Mapzoom = l_track[l_track.Count - 1].ID;
            switch ((int)l_track[l_track.Count - 1].Heading)
            {
                case 0: LoadMap(GMapProviders.GoogleChinaHybridMap, Mapzoom, Mapposition); break;
                case 1: LoadMap(GMapProviders.BingHybridMap, Mapzoom, Mapposition); break;
                case 2: LoadMap(GMapProviders.AMapStatelite, Mapzoom, Mapposition); break;
                default: LoadMap(GMapProviders.GoogleChinaHybridMap, Mapzoom, Mapposition); break;
            }


            //启用一个轨迹回顾功能
            if (l_track != null)
            {
                track_array.Clear();
                track_heading_array.Clear();
                
                // Drops the view record so only flown points remain. track_array and
                // track_heading_array stay index-aligned for DrawTrack.
                l_track.RemoveAt(l_track.Count - 1);

                for (int i = 0; i < l_track.Count; i++)
                {
                    PointLatLng node = new PointLatLng(l_track[i].Lat, l_track[i].Lng);
                    track_heading_array.Add(l_track[i].Heading);
                    track_array.Add(node);
                }
                
                this.canShowTrack = true;
                if (this.canShowTrack)
                {
                    MainMap.Markers.Remove(track_Route);
                    // Shows the whole loaded track and puts the aircraft marker on its first point
                    // with that point's heading, ready for replay from index 0.
                    track_Route = new GMapRoute(track_array, true, Brushes.MidnightBlue, 4, PenLineJoin.Round, PenLineCap.Triangle, PenLineCap.Square, 0.8, false);
                    MainMap.Markers.Add(track_Route);
                    cm.Heading = track_heading_array[0];
                    CurrentMarker.Shape = cm;
                    CurrentMarker.Position = track_array[0];
                }
                else
                {
                    MainMap.Markers.Remove(track_Route);
                }
            }
        }

        /// <summary>
        /// Exports the route with the emergency point in front, passing the current center, zoom
        /// and provider code to GCSProtocol.WPT.ExprotWPT. ImportWPT reads that view back from the
        /// last entry. The emergency point is taken off current_wpt again once the document is
        /// built, so an upload counts only the waypoints.
        /// </summary>
        private void ExportWPT(object obj)
        {

            XmlDocument xmlDoct = new XmlDocument();

            byte mapProvider = 0;
            if (MainMap.MapProvider == GMapProviders.GoogleChinaHybridMap)
                mapProvider = 0;
            if (MainMap.MapProvider == GMapProviders.BingHybridMap)
                mapProvider = 1;
            if (MainMap.MapProvider == GMapProviders.AMapStatelite)
                mapProvider = 2;

            ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, current_wpt);

            emergencyPoint.ID = 0;
            emergencyPoint.Lat = wpModifyViewModel.EmergencyPoint_Lat;
            emergencyPoint.Lng = wpModifyViewModel.EmergencyPoint_Lng;
            emergencyPoint.Altitude = wpModifyViewModel.EmergencyPoint_Altitude;
            // The photo distance is packed into the upper bits of the emergency Act.
            // TakePhoto_Distance 100 gives 1000 << 16 = 65536000, and OR'd with an act of 3 this
            // makes 65536003. ImportWPT masks it back to 3 with & 0xFF.
            emergencyPoint.Act = wpModifyViewModel.EmergencyPoint_Act | (Convert.ToInt32(mpViewModel.TakePhoto_Distance * 10) << 16);


            current_wpt.AddFirst(emergencyPoint);
            xmlDoct = GCSProtocol.WPT.ExprotWPT(current_wpt, MainMap.Position.Lng, MainMap.Position.Lat, MainMap.Zoom, mapProvider);
            current_wpt.Remove(emergencyPoint);


            

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = langRd["UIText_WPT"].ToString();
            saveFileDialog.Filter = "XML" + langRd["UIText_File"].ToString() + "(*.xml)|*.xml|Excel" + langRd["UIText_File"].ToString() + "(*.xls)|*.xls";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.FilterIndex = 1;
            if (saveFileDialog.ShowDialog() == true)
            {
                xmlDoct.Save(saveFileDialog.FileName);
            }
        }
        /// <summary>
        /// Loads a route file in the layout ExportWPT writes: emergency point first, then the
        /// waypoints, then a view record. In the view record, Lat and Lng are the center, Altitude
        /// is the zoom, and Act is the provider code: 0 Google, 1 Bing, 2 AMap, anything else
        /// Google. The emergency marker is rebuilt from the first entry, both records are stripped,
        /// and the remaining waypoints become both the committed and the editable list. Cancelling
        /// the dialog, or a file that fails to load, leaves the route and view as they were.
        /// </summary>
        private void ImportWPT(object obj)
        {

            XmlDocument xmlDoct = new XmlDocument();

            PointLatLng node = new PointLatLng();
           
            // Configure open file dialog box 
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "XML" + langRd["UIText_File"].ToString() + "(*.xml)|*.xml|Excel" + langRd["UIText_File"].ToString() + "(*.xls)|*.xls";
            dlg.RestoreDirectory = true;
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    xmlDoct.Load(dlg.FileName);

                    current_wpt = GCSProtocol.WPT.ImportWPT(xmlDoct);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(dlg.FileName + "  " + ex.Message);
                    return;
                }

               
            }
            else
                return;

            
            //地图移动到航路点的地方
            l_path.Clear();
            if (current_wpt == null || current_wpt.Count == 0)
                return;
            PointLatLng MapPosition = new PointLatLng();
            MapPosition.Lat = current_wpt.Last.Value.Lat;
            MapPosition.Lng = current_wpt.Last.Value.Lng;
            Double MapZoom = current_wpt.Last.Value.Altitude;
            switch (current_wpt.Last.Value.Act)
            {
                case 0: LoadMap(GMapProviders.GoogleChinaHybridMap, MapZoom, MapPosition); break;
                case 1: LoadMap(GMapProviders.BingHybridMap, MapZoom, MapPosition); break;
                case 2: LoadMap(GMapProviders.AMapStatelite, MapZoom, MapPosition); break;
                default: LoadMap(GMapProviders.GoogleChinaHybridMap, MapZoom, MapPosition); break;
            }



            //启用一个航点列表
            if (current_wpt != null)
            {
                emergencyPoint = current_wpt.First();
                wpModifyViewModel.EmergencyPoint_ID = emergencyPoint.ID;
                wpModifyViewModel.EmergencyPoint_Lat = emergencyPoint.Lat;
                wpModifyViewModel.EmergencyPoint_Lng = emergencyPoint.Lng;
                wpModifyViewModel.EmergencyPoint_Altitude = emergencyPoint.Altitude;
                // Act is masked to its low byte so the packed photo distance does not appear in
                // the editor.
                wpModifyViewModel.EmergencyPoint_Act = emergencyPoint.Act & 0xFF;

                node.Lat = emergencyPoint.Lat;
                node.Lng = emergencyPoint.Lng;
                
                // EMERGENCYPOINT_FLAG is cleared around MainMapMarkersClear so any old emergency
                // marker is dropped rather than kept. It is then set again for the new marker,
                // which later clears keep.
                EMERGENCYPOINT_FLAG = false;
                MainMapMarkersClear();
                
                EmergencyMarker = new GMapMarker(node);
                EmergencyMarker.Shape = new CustomMarker.EmergencyPointMarker(this, EmergencyMarker, "custom position marker", false);
                EmergencyMarker.Offset = new System.Windows.Point(0, 0);
                EmergencyMarker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(EmergencyMarker);
                current_wpt.RemoveFirst();
                EMERGENCYPOINT_FLAG = true;
            }

            current_wpt.RemoveLast();



            // The committed list is shared with the view model by reference, and the grid copy is
            // built from it.
            ViewModels.MainWindowViewModel.current_wpt = current_wpt;
            WPT_To_ModifyWPT(current_wpt, ViewModels.MainWindowViewModel.modify_current_wpt);

            MainMapMarkersClear();
            l_path.Clear();
            

            foreach (GCSProtocol.gcsprotocol_wp wp in current_wpt)
            {
                node.Lat = wp.Lat;
                node.Lng = wp.Lng;
                l_path.Add(node);

                GMapMarker Marker = new GMapMarker(node);
                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", wp.ID);
                Marker.Offset = new System.Windows.Point(-15, -15);
                Marker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker);
            }
            wpt_Route = new GMapRoute(l_path);
            MainMap.Markers.Add(wpt_Route);
        }

        /// <summary>
        /// Runs on a timer thread 10 s after an upload finished sending. If Send_WPT_Timeout_Flag
        /// is still set, no verification result arrived. Echo collection then stops, polling stays
        /// off, the progress window shows an error, and the emergency point is taken back off
        /// current_wpt. The success and mismatch paths clear the flag and stop this timer first.
        /// </summary>
        private void Send_WPT_Timeout(object sender, ElapsedEventArgs e)
        {
            MessageBox.Show("Send WPT Timeout");

            if (Send_WPT_Timeout_Flag )
            {
                RecvWPT_Flag = false;
                tmr_SendWPTTimeout.Stop();
                
                tmr_SendRequest.Stop();
                tmr_SendRequestTimeout.Interval = 10000;

                recBuffer2.Clear();
                barViewModel.TheStateOfSendWPT = langRd["UIText_WPTUpload Error"].ToString();
                current_wpt.Remove(emergencyPoint);
            }
        }
        /// <summary>
        /// Replay is armed only while the port is closed. TrackCount gets the last valid index (100
        /// points give 99), and FlyTime restarts at 0.
        /// </summary>
        private void TrackRePlay(object obj)
        {
            if (!isComOpen)
            {
                mwvm.TrackCount = (track_array.Count - 1);
                mwvm.FlyTime = 0;
                canTrackReplay = true;
            }
            else
            {
                MessageBox.Show(langRd["UIText_CantTrackRePaly"].ToString());
            }
        }

        /// <summary>
        /// Toggles track visibility and its button text. DrawCurrentMarker follows canShowTrack on
        /// its next tick, adding or removing the live track route.
        /// </summary>
        private void TrackDisplaySwitch(object obj)
        {
            if (!canShowTrack)
            {
                canShowTrack = true;
                MainMap.Markers.Add(track_Route);
                mwvm.TrackState = langRd["UIText_TrackClose"].ToString();
            }
            else
            {
                canShowTrack = false;
                MainMap.Markers.Remove(track_Route);
                mwvm.TrackState = langRd["UIText_TrackShow"].ToString();
            }
            
        }

        /// <summary>
        /// Replay slider handler. It draws the first FlyTime points and puts the aircraft on point
        /// FlyTime with that point's heading. For example, FlyTime 10 draws points 0–9 and places
        /// the marker on point 10. It reads mwvm.FlyTime rather than the event arguments, and
        /// out-of-range values leave the map untouched.
        /// </summary>
        private void DrawTrack(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            List<PointLatLng> track = new List<PointLatLng>();
            int count = mwvm.FlyTime;

            if (canTrackReplay)
            {
                MainMap.Markers.Remove(track_Route);

                if (count < track_array.Count && count >= 0) //小于定位数组长度时
                {
                    track_Route = new GMapRoute(track_array.GetRange(0, count), true, Brushes.MidnightBlue, 4, PenLineJoin.Round, PenLineCap.Triangle, PenLineCap.Square, 0.8, false);
                    MainMap.Markers.Add(track_Route);
                    cm.Heading = track_heading_array[count];
                    CurrentMarker.Shape = cm;
                    CurrentMarker.Position = track_array[count];
                }
            }
        }

        private void About(object obj)
        {
            aboutView = new AboutView();
            aboutView.Resources.MergedDictionaries.Clear();
            aboutView.Resources.MergedDictionaries.Add(langRd);
            viewList.Remove(aboutView);
            viewList.Add(aboutView);
            aboutView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            aboutView.Show();
        }

        /// <summary>
        /// Empties the map except for the aircraft marker, the flown track and, while
        /// EMERGENCYPOINT_FLAG is set, the emergency marker. The result of Remove tells whether
        /// each marker was on the map, so only markers that were shown come back. hasCurrentMarker
        /// and hasTrackMarker keep that answer for callers.
        /// </summary>
        private void MainMapMarkersClear()
        {
            if (MainMap.Markers.Remove(CurrentMarker))
            {
                hasCurrentMarker = true;
            }
            else
            {
                hasCurrentMarker = false;
            }
            if (MainMap.Markers.Remove(track_Route))
            {
                hasTrackMarker = true;
            }
            else
            {
                hasTrackMarker = false ;
            }
            MainMap.Markers.Clear();
            if (hasCurrentMarker)
            {
                MainMap.Markers.Add(CurrentMarker);
            }
            if (hasTrackMarker)
            {
                MainMap.Markers.Add(track_Route);
            }
            if (EMERGENCYPOINT_FLAG)
            {
                MainMap.Markers.Add(EmergencyMarker);
            }
            
        }
        /// <summary>
        /// Clears the route on screen and in the editable list. current_wpt stays as it was until
        /// the next copy from the editable list.
        /// </summary>
        private void WPTClear(object obj)
        {

            if (l_path != null)
                l_path.Clear();
            if (ViewModels.MainWindowViewModel.modify_current_wpt != null)
            {
                ViewModels.MainWindowViewModel.modify_current_wpt.Clear();
            }
            if (MainMap.Markers != null)
            {
                MainMapMarkersClear();
            }
        }


        /// <summary>
        /// Caches tiles for the selected area, asking at each zoom level from the current one up to
        /// 20. Yes prefetches that level, No skips it, and Cancel or closing the box stops the
        /// asking. Afterwards GMap's export dialog saves the cache. Without a selected area, only a
        /// hint is shown.
        /// </summary>
        private void SaveMap(object obj)
        {
            MainMap.Manager.UseGeocoderCache = true;
            MainMap.Manager.UsePlacemarkCache = MainMap.Manager.UseGeocoderCache;

            RectLatLng area = MainMap.SelectedArea;
            if (!area.IsEmpty)
            {
                for (int zoom = (int)MainMap.Zoom; zoom <= MainMap.MaxZoom; zoom++)
                {
                    MessageBoxResult res = MessageBox.Show("Ready ripp at Zoom = " + zoom + " ?", "GMap.NET", MessageBoxButton.YesNoCancel);

                    if (res == MessageBoxResult.Yes)
                    {
                        TilePrefetcher prefetcher = new TilePrefetcher();
                        prefetcher.Owner = this;
                        prefetcher.ShowCompleteMessage = true;
                        prefetcher.Start(area, zoom, MainMap.MapProvider, 100);
                    }
                    else if (res == MessageBoxResult.No)
                    {
                        continue;
                    }
                    else if (res == MessageBoxResult.Cancel)
                    {
                        break;
                    }
                }

                MainMap.ShowExportDialog();
            }
            else
            {
                MessageBox.Show(langRd["UIText_PressTheALTToSaveMap"].ToString(), "GMap.NET", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Switches to cache-only mode and opens GMap's import dialog for a saved tile cache. The
        /// map stays cache-only until the provider overload of LoadMap sets ServerAndCache again.
        /// </summary>
        private void LoadMap(object obj)
        {
            MainMap.Manager.Mode = AccessMode.CacheOnly;
            MainMap.ShowImportDialog();
        }

        private void PreMap(object sender, RoutedEventArgs e)
        {
           
            
        }

        //航路点生成为航路点队列
        private void Generate_WPT(List<PointLatLng> l_path)
        {
            // Commits the placed points. They are already in the editable list, one per click, so
            // it copies that list into current_wpt and shares it with the view model.
            if (ViewModels.MainWindowViewModel.modify_current_wpt != null)
            {
                ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, current_wpt);
                ViewModels.MainWindowViewModel.current_wpt = current_wpt;
            }
            else
            {
                MessageBox.Show("MainWindowViewModel.current_wpt is null");
            }
        }

        /// <summary>
        /// Same commit as the overload above: it copies the shared editable list into current_wpt
        /// and publishes it.
        /// </summary>
        private void Generate_WPT(ObservableCollection<GCSProtocol.gcsprotocol_wp> modify_wpt)
        {
            ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, current_wpt);
            ViewModels.MainWindowViewModel.current_wpt = current_wpt;
        }
     
        #region 规划航路点进行地图事件响应
        /// <summary>
        /// Handles left-button-down for plotting and measuring. In plotting mode the press clears
        /// the route and fixes corner A. In measuring mode it stores a point and, on the second
        /// point, reports the distance. It then detaches itself and makes sure left-up is attached;
        /// the left-up handler attaches it again, so each press is handled once per press–release
        /// pair.
        /// </summary>
        private void MainMap_WPDesign_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(MainMap);

            // The screen position is truncated to whole pixels before it is converted to
            // coordinates.
            PointLatLng node = MainMap.FromLocalToLatLng((int)point.X, (int)point.Y);

            if (WPPlotting_Flag)
            {
                WPTClear(null);
                l_path.Clear();
                mapping_Point_A = node;
            }
            if (map_Measurement_Flag)
            {
                map_Measurement_Array.Add(node);
                if (map_Measurement_Array.Count == 2)
                {
                    map_Measurement_Flag = false;
                    map_Mearsuement_A = map_Measurement_Array[0];
                    map_Mearsuement_B = map_Measurement_Array[1];

                    double Distance = GPSCoordinateModel.GetDistance(map_Mearsuement_A.Lat, map_Mearsuement_A.Lng, map_Mearsuement_B.Lat, map_Mearsuement_B.Lng);
                    // Distances of 10000 or more are divided by 1000 and shown with the km label;
                    // shorter ones are shown with the m label. For example, 12345.6 is shown as
                    // 12.3456 km and 850 as 850 m. Both cases also log the value with the two
                    // points.
                    if (Distance >= 10000)
                    {
                        Distance = Distance / 1000;
                        LogHelper.WriteLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, "距离:" + Distance.ToString() + "km   A Lat:" + map_Mearsuement_A.Lat.ToString() + " Lng:" + map_Mearsuement_A.Lng.ToString() + "   B Lat:" + map_Mearsuement_B.Lat.ToString() + " Lng:" + map_Mearsuement_B.Lng.ToString());

                        MessageBox.Show(langRd["UIText_DistanceBetweenPoint"].ToString() + " " + Distance.ToString() +" "+ langRd["UIText_Km"].ToString() + '\r' + "A Lat: " + map_Mearsuement_A.Lat.ToString() + " Lng: " + map_Mearsuement_A.Lng.ToString() + '\r' + "B Lat: " + map_Mearsuement_B.Lat.ToString() + " Lng: " + map_Mearsuement_B.Lng.ToString());
                    }
                    else
                    {
                        LogHelper.WriteLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, "距离:" + Distance.ToString() + "m   A Lat:" + map_Mearsuement_A.Lat.ToString() + " Lng:" + map_Mearsuement_A.Lng.ToString() + "  B Lat:" + map_Mearsuement_B.Lat.ToString() + " Lng:" + map_Mearsuement_B.Lng.ToString());
                        
                        MessageBox.Show(langRd["UIText_DistanceBetweenPoint"].ToString() + " " + Distance.ToString() + " " + langRd["UIText_M"].ToString() + '\r' + "A Lat: " + map_Mearsuement_A.Lat.ToString() + " Lng: " + map_Mearsuement_A.Lng.ToString() + '\r' + "B Lat: " + map_Mearsuement_B.Lat.ToString() + " Lng: " + map_Mearsuement_B.Lng.ToString());
                    }

                    // Removes the rubber line and empties the array so the next measurement starts
                    // fresh. Measuring stays off until Map_Measurement arms it again.
                    MainMap.Markers.Remove(map_Mearsument_Route);
                    map_Measurement_Array.Clear();
                }

                if (!MainMap_MouseMove_Flag)
                {
                    MainMap.MouseMove += new MouseEventHandler(MainMap_MouseMove);
                    MainMap_MouseMove_Flag = true;
                }
            }
                
            if (MainMap_MouseLeftButtonDown_Flag)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                MainMap.MouseLeftButtonDown -= new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonDown);
                MainMap_MouseLeftButtonDown_Flag = false;
            }
            if (!MainMap_MouseLeftButtonUp_Flag)
            {
                MainMap.MouseLeftButtonUp += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonUp);
                MainMap_MouseLeftButtonUp_Flag = true;
            }
        }

        /// <summary>
        /// Left-button-up adds points in design mode and finishes the rectangle in plotting mode.
        /// The first click of a design session, while no emergency point exists, places the
        /// draggable emergency marker and returns. Each later click appends a waypoint numbered
        /// l_path.Count, using the altitude and action currently set in wpModifyViewModel; the
        /// third waypoint click gets ID 3.
        /// </summary>
        private void MainMap_WPDesign_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(MainMap);
            PointLatLng node = MainMap.FromLocalToLatLng((int)point.X, (int)point.Y);
            // Releasing the button clears MarkerCaptured, so moves after the release no longer
            // drag a waypoint in MainMap_MouseMove.
            ViewModels.MainWindowViewModel.MarkerCaptured = false;

            //航点添加
            GCSProtocol.gcsprotocol_wp wayPoint = new GCSProtocol.gcsprotocol_wp();
            if (WPDesign_Flag == 1)
            {
               
                if (!EMERGENCYPOINT_FLAG)
                {
                    EMERGENCYPOINT_FLAG = true;
                    wpModifyViewModel.EmergencyPoint_ID = 0;
                    wpModifyViewModel.EmergencyPoint_Lat = node.Lat;
                    wpModifyViewModel.EmergencyPoint_Lng = node.Lng;
                    wpModifyViewModel.EmergencyPoint_Altitude = 0;
                    wpModifyViewModel.EmergencyPoint_Act = 0;

                    EmergencyMarker = new GMapMarker(node);
                    EmergencyMarker.Shape = new CustomMarker.EmergencyPointMarker(this, EmergencyMarker, "custom position marker", true);
                    EmergencyMarker.Offset = new System.Windows.Point(0, 0);
                    EmergencyMarker.ZIndex = Int32.MaxValue;
                    MainMap.Markers.Add(EmergencyMarker);

                    return;
                }
                

                l_path.Add(node);

                wayPoint.ID = l_path.Count;
                wayPoint.Lng = node.Lng;
                wayPoint.Lat = node.Lat;
                wayPoint.Altitude = wpModifyViewModel.Alt;
                wayPoint.Act = wpModifyViewModel.Act;

                ViewModels.MainWindowViewModel.modify_current_wpt.Add(wayPoint);

                GMapMarker Marker = new GMapMarker(node);
                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", l_path.Count);
                Marker.Offset = new System.Windows.Point(-15, -15);
                Marker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker);


            }
            // In plotting mode, the release shows markers for the four corners as last set while
            // dragging. It then opens a new mapping dialog with Altitude 400, AirLine_Distance
            // 200, TakePhoto_Distance 100 and GuidePointDistance 200, closing any dialog already
            // open.
            if (WPPlotting_Flag)
            {


                GMapMarker Marker_A = new GMapMarker(mapping_Point_A);
                Marker_A.Shape = new CustomMarker.WayPointMarker(this, Marker_A, "A", 1);
                Marker_A.Offset = new System.Windows.Point(-15, -15);
                Marker_A.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker_A);

                GMapMarker Marker_B = new GMapMarker(mapping_Point_B);
                Marker_B.Shape = new CustomMarker.WayPointMarker(this, Marker_B, "B", 2);
                Marker_B.Offset = new System.Windows.Point(-15, -15);
                Marker_B.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker_B);

                GMapMarker Marker_C = new GMapMarker(mapping_Point_C);
                Marker_C.Shape = new CustomMarker.WayPointMarker(this, Marker_C, "C", 3);
                Marker_C.Offset = new System.Windows.Point(-15, -15);
                Marker_C.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker_C);

                GMapMarker Marker_D = new GMapMarker(mapping_Point_D);
                Marker_D.Shape = new CustomMarker.WayPointMarker(this, Marker_D, "D", 4);
                Marker_D.Offset = new System.Windows.Point(-15, -40);
                Marker_D.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker_D);

                if (mpView != null)
                {
                    mpView.Close();
                }

                mpView = new MappingView();
                mpViewModel.Altitude = 400;
                mpViewModel.AirLine_Distance = 200;
                mpViewModel.TakePhoto_Distance = 100;
                mpViewModel.GuidePointDistance = 200;
                mpView.DataContext = mpViewModel;

                mpView.Resources.MergedDictionaries.Clear();
                mpView.Resources.MergedDictionaries.Add(langRd);
                viewList.Remove(mpView);
                viewList.Add(mpView);
                mpView.Show();
            }
            
            // Left-down is reattached here because its handler detaches itself on each press.
            if (!MainMap_MouseLeftButtonDown_Flag)
            {
                MainMap.MouseLeftButtonDown += new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonDown);
                MainMap_MouseLeftButtonDown_Flag = true;
            }
        }

        private void MainMap_WPDesign_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Ends design or editing. In design mode the clicks are first committed through
        /// Generate_WPT. The flags are then cleared and markers redrawn numbered 1..n with the full
        /// route. Left-up is detached so further clicks add nothing, and double-click is attached
        /// for deleting. WPModify then reopens the editor, which sets WPModify_Flag again.
        /// </summary>
        private void MainMap_WPDesign_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (WPDesign_Flag == 1 || WPModify_Flag)
            {
                if (WPDesign_Flag == 1)
                {
                    Generate_WPT(l_path); 
                }
                WPDesign_Flag = 0;
                WPModify_Flag = false;
                MainMapMarkersClear();
                Int32 cnt = 1;

                foreach (PointLatLng node in l_path)
                {
                    GMapMarker Marker = new GMapMarker(node);

                    Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, false);
                    Marker.Offset = new System.Windows.Point(-15, -15);
                    Marker.ZIndex = Int32.MaxValue;
                    MainMap.Markers.Add(Marker);
                }

                wpt_Route = new GMapRoute(l_path);
                MainMap.Markers.Add(wpt_Route);

                if (MainMap_MouseLeftButtonUp_Flag)
                {
                    MainMap.MouseLeftButtonUp -= new MouseButtonEventHandler(MainMap_WPDesign_MouseLeftButtonUp);
                    MainMap_MouseLeftButtonUp_Flag = false;
                }
                if (!MainMap_MosueDoubleClick_Flag)
                {
                    MainMap.MouseDoubleClick += new MouseButtonEventHandler(MainMap_WPDesign_MouseDoubleClick);
                    MainMap_MosueDoubleClick_Flag = true;
                }

                WPModify(null);
            }
        }

        /// <summary>
        /// Deletes, after confirmation, the waypoint whose ID the view model holds. This works
        /// while designing or editing a route of at least two points. The index is ID − 1 and must
        /// be above 0, so waypoint 1 is not deleted here. For example, deleting ID 3 of 5 removes
        /// index 2 from l_path and the grid, renumbers the grid 1..4 and redraws. The coordinate
        /// readout is detached first and attached again at the end of the deletion branch.
        /// </summary>
        private void MainMap_WPDesign_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MainMap_MouseMove_Flag)
            {
                MainMap.MouseMove -= new MouseEventHandler(MainMap_MouseMove);
                MainMap_MouseMove_Flag = false;
            }
            if(ViewModels.MainWindowViewModel.ID != 10000)
            {

                if ((WPDesign_Flag == 1 || WPModify_Flag) && l_path.Count > 1)
                {
                    MessageBoxResult Msgres = MessageBox.Show(langRd["UIText_ConfirmDeleteWP"].ToString() + ViewModels.MainWindowViewModel.ID.ToString(), langRd["UIText_Delete Way Point"].ToString(), MessageBoxButton.OKCancel);

                    if (Msgres == MessageBoxResult.OK)
                    {
                        Int32 iDeletedPoint = ViewModels.MainWindowViewModel.ID - 1;
                        if (iDeletedPoint <= l_path.Count && iDeletedPoint > 0)
                        {
                            Int32 cnt = 1;
                            l_path.RemoveAt(iDeletedPoint);
                            ViewModels.MainWindowViewModel.modify_current_wpt.RemoveAt(iDeletedPoint);
                            for (int i = 0; i < ViewModels.MainWindowViewModel.modify_current_wpt.Count; i++)
                            {
                                ViewModels.MainWindowViewModel.modify_current_wpt[i].ID = i + 1;
                            }

                            MainMapMarkersClear();

                            foreach (PointLatLng node in l_path)
                            {
                                GMapMarker Marker = new GMapMarker(node);
                                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, true);
                                Marker.Offset = new System.Windows.Point(-15, -15);
                                Marker.ZIndex = Int32.MaxValue;
                                MainMap.Markers.Add(Marker);
                            }
                            wpt_Route = new GMapRoute(l_path);
                            MainMap.Markers.Add(wpt_Route);
                        }
                        else
                        {
                            return;
                        }
                    }

                    ViewModels.MainWindowViewModel.MarkerCaptured = false;


                    if (!MainMap_MouseMove_Flag)
                    {
                        MainMap.MouseMove += new MouseEventHandler(MainMap_MouseMove);
                        MainMap_MouseMove_Flag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every mouse move. It updates the coordinate readout, then serves whichever modes
        /// are active: the rubber band while designing, emergency and waypoint drags while editing,
        /// rectangle sizing while plotting, and the measuring line. Each mode swaps only its own
        /// route object instead of clearing the map.
        /// </summary>
        private void MainMap_MouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(MainMap);
            PointLatLng node = MainMap.FromLocalToLatLng((int)point.X, (int)point.Y);
            List<PointLatLng> l_path_temp = new List<PointLatLng>();

            mwvm.MapLat = node.Lat;
            mwvm.MapLng = node.Lng;
            //路点规划状态下函数
            if (WPDesign_Flag == 1)
            {
                // Draws a line from the last placed point to the cursor. The previous line is
                // removed only if no point was added since the last move. After a click, the old
                // line, which ends at the last cursor position before the click, stays on the map
                // as the drawn leg, and l_pathCount catches up.
                if (l_path.Count >= 1)
                {
                    if (wpd_Route != null && l_path.Count == l_pathCount)
                        MainMap.Markers.Remove(wpd_Route);
                    l_path_temp.Add(l_path.Last());
                    l_path_temp.Add(node);

                    wpd_Route = new GMapRoute(l_path_temp);
                    MainMap.Markers.Add(wpd_Route);
                    l_path_temp.Clear();
                    if (l_pathCount != l_path.Count)
                        l_pathCount = l_path.Count;
                }
            }

            //规划航路点状态下，如果emergency被拽动,记录改变的点
            if (WPModifyViewModel.EmergencyMarkerCaptured && WPModify_Flag)
            {
                // Copies the dragged emergency marker's position into the editor fields once per
                // capture.
                WPModifyViewModel.EmergencyMarkerCaptured = false;
                wpModifyViewModel.EmergencyPoint_Lat = EmergencyMarker.Position.Lat;
                wpModifyViewModel.EmergencyPoint_Lng = EmergencyMarker.Position.Lng;
            }
            
            
            //规划航路点状态下，如果点有被拽动，记录改变的点
            if (ViewModels.MainWindowViewModel.MarkerCaptured && ViewModels.MainWindowViewModel.ID != 10000 && (WPDesign_Flag == 1 || WPModify_Flag) && !WPPlotting_Flag)
            {

              
                // While designing or editing, a captured marker moves its waypoint to the cursor.
                // l_path and the grid row at ID − 1 are updated together, and the route line is
                // redrawn. Plotting mode is excluded, so sizing a rectangle never moves waypoints.
                ViewModels.MainWindowViewModel.MarkerCaptured = false;
                Int32 curPoint = ViewModels.MainWindowViewModel.ID - 1;

                if (curPoint <= l_path.Count)
                {
                    l_path[curPoint] = node;
                    ViewModels.MainWindowViewModel.modify_current_wpt[curPoint].Lat = node.Lat;
                    ViewModels.MainWindowViewModel.modify_current_wpt[curPoint].Lng = node.Lng;
                    MainMap.Markers.Remove(wpt_Route);
                    wpt_Route = new GMapRoute(l_path);
                    MainMap.Markers.Add(wpt_Route);
                }
                else
                {
                    return;
                }
            }
            
            //轨迹规划状态下
            if (WPPlotting_Flag)
            {
                // Runs only while the left button is held, with the corners laid out as described
                // at the mapping fields. The outline is drawn A–B–C–D–A plus the diagonal A–C.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    mapping_Point_B.Lat = node.Lat;
                    mapping_Point_B.Lng = mapping_Point_A.Lng;

                    mapping_Point_C = node;

                    mapping_Point_D.Lat = mapping_Point_A.Lat;
                    mapping_Point_D.Lng = node.Lng;

                    mapping_array.Clear();
                    mapping_array.Add(mapping_Point_A);
                    mapping_array.Add(mapping_Point_B);
                    mapping_array.Add(mapping_Point_C);
                    mapping_array.Add(mapping_Point_D);
                    mapping_array.Add(mapping_Point_A);
                    mapping_array.Add(mapping_Point_C);

                    MainMap.Markers.Remove(mapping_Route);

                    mapping_Route = new GMapRoute(mapping_array, false, Brushes.Red, 3, PenLineJoin.Round, PenLineCap.Triangle, PenLineCap.Square, 1, false);
                    MainMap.Markers.Add(mapping_Route);
                }
            }

            //地图测量状态下
            if (map_Measurement_Flag)
            {

                // The cursor is appended only for drawing and removed again, so between moves the
                // array keeps just the clicked point.
                map_Measurement_Array.Add(node);

                MainMap.Markers.Remove(map_Mearsument_Route); 
                map_Mearsument_Route = new GMapRoute(map_Measurement_Array, false, Brushes.Red, 2, PenLineJoin.Round, PenLineCap.Triangle, PenLineCap.Square, 1, false);
                MainMap.Markers.Add(map_Mearsument_Route);

                map_Measurement_Array.Remove(node);
            }

        }

        /// <summary>
        /// Opens route editing. Markers are redrawn in their editable form, including the emergency
        /// marker when it exists. The grid window is opened, and double-click deletion is attached
        /// once.
        /// </summary>
        private void WPModify(object obj)
        {
            WPModify_Flag = true;
            MainMapMarkersClear();
            if (EmergencyMarker != null)
            {
                EmergencyMarker.Shape = new CustomMarker.EmergencyPointMarker(this, EmergencyMarker, "custom position marker", true);
            }

            Int32 cnt = 1;
            foreach (PointLatLng node in l_path)
            {
                GMapMarker Marker = new GMapMarker(node);
                Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, true);
                Marker.Offset = new System.Windows.Point(-15, -15);
                Marker.ZIndex = Int32.MaxValue;
                MainMap.Markers.Add(Marker);
            }
            wpt_Route = new GMapRoute(l_path);
            MainMap.Markers.Add(wpt_Route);
            
            WPModifyView();

            if (!MainMap_MosueDoubleClick_Flag)
            {
                MainMap.MouseDoubleClick += new MouseButtonEventHandler(MainMap_WPDesign_MouseDoubleClick);
                MainMap_MosueDoubleClick_Flag = true;
            }
        }

        /// <summary>
        /// Opens the editor unless MainWindowViewModel.wp_ModifyView_Flag is set. The editor is
        /// bound to wpModifyViewModel, and its grid shows the shared editable list. Map dragging is
        /// off while the editor is open. On closing with a non-empty current_wpt, the markers
        /// return to their fixed form, emergencyPoint takes the values edited in the dialog, and
        /// dragging is turned back on.
        /// </summary>
        private void WPModifyView()
        {

            if (!ViewModels.MainWindowViewModel.wp_ModifyView_Flag)
            {
                
                wpModifyView = new WPModifyView();
                wpModifyView.Resources.MergedDictionaries.Clear();
                wpModifyView.Resources.MergedDictionaries.Add(langRd);
                viewList.Remove(wpModifyView);
                viewList.Add(wpModifyView);
                
                wpModifyView.DataContext = wpModifyViewModel;
                wpModifyView.dataGrid1.ItemsSource = ViewModels.MainWindowViewModel.modify_current_wpt;
                wpModifyView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                wpModifyView.Closed += new EventHandler(delegate
                {
                    WPModify_Flag = false;
                    if (current_wpt.Count != 0)
                    {
                        MainMapMarkersClear();

                        if (EmergencyMarker != null)
                            EmergencyMarker.Shape = new CustomMarker.EmergencyPointMarker(this, EmergencyMarker, "custom position marker", false);
                        emergencyPoint.ID = 0;
                        emergencyPoint.Lat = wpModifyViewModel.EmergencyPoint_Lat;
                        emergencyPoint.Lng = wpModifyViewModel.EmergencyPoint_Lng;
                        emergencyPoint.Altitude = wpModifyViewModel.EmergencyPoint_Altitude;
                        emergencyPoint.Act = wpModifyViewModel.EmergencyPoint_Act;
                        
                        Int32 cnt = 1;
                        foreach (PointLatLng node in l_path)
                        {
                            GMapMarker Marker = new GMapMarker(node);
                            Marker.Shape = new CustomMarker.WayPointMarker(this, Marker, "custom position marker", cnt++, false);
                            Marker.Offset = new System.Windows.Point(-15, -15);
                            Marker.ZIndex = Int32.MaxValue;
                            MainMap.Markers.Add(Marker);
                        }
                        wpt_Route = new GMapRoute(l_path);
                        MainMap.Markers.Add(wpt_Route);
                        MainMap.CanDragMap = true;
                    }
                });
                wpModifyView.Show();
                MainMap.CanDragMap = false;

            }
        }
        #endregion



        #endregion

        #region 数传处理


        /// <summary>
        /// Fills the port list at startup, selecting the first port in sorted order, or a plain
        /// placeholder when none exist. It also offers eleven baud rates with 115200 preselected.
        /// </summary>
        void SerialCom_Load()
        {
            MySerialPort mySerialPort = new MySerialPort();
            ports = mySerialPort.SerialPort_Scan();
            if (ports.Length != 0)
            {
                Array.Sort(ports);
                for (int i = 0; i < ports.Length; i++)
                {
                    cbo_SerialPort.Items.Add(ports[i]);
                }
                cbo_SerialPort.SelectedValue = ports[0];
            }
            else
            {
                String no_com = "No COM";
                cbo_SerialPort.Items.Add(no_com);
                cbo_SerialPort.SelectedValue = no_com;
            }
            int[] baudRateList = { 600, 1200, 2400, 4800, 9600, 14400, 19200, 28800, 38400, 57600, 115200 };
            for (int i = 0; i < 11; i++)
            {
                cbo_BaudRate.Items.Add(baudRateList[i]);
            }
            cbo_BaudRate.SelectedValue = baudRateList[10];
        }

        /// <summary>
        /// Toggles the link. Opening configures the chosen port and baud rate with the extra
        /// settings 0, 8 and 1, subscribes DataReceivedHandler and locks both combo boxes. It then
        /// starts or resumes the worker loops, ends any waypoint design, adds a fresh aircraft
        /// marker, and starts polling and RSSI sampling. Closing stops reception, drops buffered
        /// bytes, stops polling, pauses the loops and then closes the port.
        /// </summary>
        private void SerialPortHandler(object obj)
        {
            if (!isComOpen)
            {
                comPort = new SerialPort();

                mySerialPort.SerialPort_Config(comPort, cbo_SerialPort.SelectedValue.ToString(), Convert.ToInt32(cbo_BaudRate.SelectedValue), 0, 8, 1);
                bool res = mySerialPort.SerialPort_Open(comPort);
                if (!res)
                {
                    MessageBox.Show(langRd["UIText_OpenPortFailure"].ToString());
                }
                else
                {
                    comPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);

                    
                    isComOpen = true;
                    cbo_SerialPort.IsEnabled = false;
                    cbo_BaudRate.IsEnabled = false;

                    thread_drawCurrentMarker_Flag = true;
                    thread_gcsProtocolHandle_Flag = true;


                    if (!thread_Start_Flag)
                    {
                        _gcsProtocolHandle.Start();
                        _drawCurrentMarker.Start();
                        thread_Start_Flag = true;
                    }
                    WPDesign_Flag = 0;
                    mwvm.BtnCurrentState = langRd["UIText_ClosePort"].ToString();
                    mwvm.BtnStateBackground = "Green";

                    // The marker from Window_Loaded is replaced by one at (0,0) with offset
                    // (-25,-25); DrawCurrentMarker moves it once frames arrive.
                    CurrentMarker = new GMapMarker(new PointLatLng());
      
                    CurrentMarker.Shape = cm;
                    CurrentMarker.Offset = new System.Windows.Point(-25, -25);
                    CurrentMarker.ZIndex = Int32.MaxValue;
                    MainMap.Markers.Add(CurrentMarker);
                    hasCurrentMarker = true;
                    
                    send_Request_Flag = true;
                    tmr_SendRequest.Start();
                    tmr_Calculate_RSSI.Start();
                }
            }
            else
            {
                // Unhooking first means no read starts while the buffers are discarded and the
                // port closes.
                comPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                comPort.DiscardInBuffer();
                comPort.DiscardOutBuffer();
                send_Request_Flag = false;
                tmr_SendRequest.Stop();
                isComOpen = false;
                cbo_SerialPort.IsEnabled = true;
                cbo_BaudRate.IsEnabled = true;
                thread_drawCurrentMarker_Flag = false;
                thread_gcsProtocolHandle_Flag = false;

                mySerialPort.SerialPort_Close(comPort);

                mwvm.BtnCurrentState = langRd["UIText_OpenPort"].ToString();
                mwvm.BtnStateBackground = "Red";
            }
        }

        /// <summary>
        /// Loop on its own STA thread that wakes every 20 ms and, while
        /// thread_drawCurrentMarker_Flag is set, runs one UI update through Dispatcher.Invoke. The
        /// update copies the latest cvm.osdFrame into the view model and horizon, and places the
        /// aircraft at the raw position plus the calibration offset. It appends a track point when
        /// the parser flagged a new state packet, redraws the track, and on the first fix zooms to
        /// 12 centered on the aircraft. Invoke blocks this thread until the UI has run the update.
        /// </summary>
        private void DrawCurrentMarker()
        {
            bool DEBUG = false;
            while (true)
            {
                Thread.Sleep(20);
                if (thread_drawCurrentMarker_Flag)
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        mwvm.OSDAirSpeed = cvm.osdFrame.AirSpeed;
                        mwvm.OSDSpeed = cvm.osdFrame.Speed;
                        mwvm.OSDMoldFilter = cvm.osdFrame.MoldFilter;
                        mwvm.OSDNumSV = cvm.osdFrame.NumSV;
                        // A satellite count of 255 selects the not-connected text; other counts
                        // leave OSDNumSV_String as it was.
                        if (mwvm.OSDNumSV == 255)
                        {
                            mwvm.OSDNumSV_String = langRd["UIText_OSDGPSNotConnected"].ToString();
                        }
                        mwvm.FlyMode = cvm.osdFrame.Mode;
                        mwvm.DistHome = cvm.osdFrame.DistHome;
                        mwvm.ThroTimeCnt = cvm.osdFrame.ThroTimeCnt;
                        mwvm.WPID = cvm.osdFrame.WPID;
                        mwvm.PowFlt = cvm.osdFrame.POWflt;
                        mwvm.OSDFlt = cvm.osdFrame.OSDflt;
                        mwvm.Current = cvm.osdFrame.Current;
                        mwvm.Curmah = cvm.osdFrame.Curmah;
                        mwvm.GPSPlus1 = cvm.osdFrame.GPSplus1;
                        mwvm.GPSPlus2 = cvm.osdFrame.GPSplus2;
                        mwvm.ThroOSD = cvm.osdFrame.ThroOSD;
                        mwvm.WPTime = cvm.osdFrame.WPTime;
                        mwvm.Lng = cvm.osdFrame.JD;
                        mwvm.Lat = cvm.osdFrame.WD;
                        // Pitch is scaled by 5 and roll has its sign flipped before reaching the
                        // horizon. For example, Agld2 3 and Agld1 10 give pitch 15 and roll −10.
                        mwvm.OSDPitch = cvm.osdFrame.Agld2 * 5;
                        mwvm.OSDRoll = -1 * cvm.osdFrame.Agld1;
                        mwvm.OSDAltitude = cvm.osdFrame.Altitude;

                        cm.Heading = cvm.osdFrame.Heading;

                        arthori.Pitch = mwvm.OSDPitch;
                        arthori.Roll = mwvm.OSDRoll;
                        
                        if (DEBUG)
                        {
                            currentMarkerPosition.Lat = mwvm.MapLat;
                            currentMarkerPosition.Lng = mwvm.MapLng;
                            track_array.Add(currentMarkerPosition);
                            track_heading_array.Add(cm.Heading);
                            PathFly.track_node track_node = new PathFly.track_node();
                            track_node.Lat = mwvm.MapLat;
                            track_node.Lng = mwvm.MapLng;
                            track_node.Pitch = mwvm.OSDPitch;
                            track_node.Roll = mwvm.OSDRoll;
                            track_node.Heading = cm.Heading;
                            track_node.time = DateTime.Now.ToString();
                            l_track.Add(track_node);
                        }
                        else
                        {
                            // Calibration offsets from MapCalibrate are added here. For example,
                            // raw latitude 32.0640 with LatOffset 0.0010 is drawn at 32.0650.
                            currentMarkerPosition.Lat = mwvm.Lat + mwvm.LatOffset;
                            currentMarkerPosition.Lng = mwvm.Lng + mwvm.LngOffset;
                            // hasRecv_STATE is cleared once a point is taken, so one track point
                            // is added per state packet rather than per 20 ms tick.
                            if (GCSProtocol.hasRecv_STATE)
                            {
                               
                                GCSProtocol.hasRecv_STATE = false;
                                track_array.Add(currentMarkerPosition);
                                track_heading_array.Add(cm.Heading);
                                PathFly.track_node track_node = new PathFly.track_node();
                                track_node.Lat = currentMarkerPosition.Lat;
                                track_node.Lng = currentMarkerPosition.Lng;
                                track_node.Altitude = mwvm.OSDAltitude;
                                track_node.Pitch = mwvm.OSDPitch;
                                track_node.Roll = mwvm.OSDRoll;
                                track_node.Heading = cm.Heading;
                                track_node.time = DateTime.Now.ToString();
                                l_track.Add(track_node);
                            }
                        }
                        
                        
                        
                        // The track route is rebuilt from the whole array on every tick, so its
                        // cost grows with the length of the track.
                        if (canShowTrack)
                        {
                            MainMap.Markers.Remove(track_Route);
                            track_Route = new GMapRoute(track_array, true, Brushes.MidnightBlue, 4, PenLineJoin.Round, PenLineCap.Triangle, PenLineCap.Square, 0.8, false);
                            MainMap.Markers.Add(track_Route);
                        }
                        else
                        {
                            MainMap.Markers.Remove(track_Route);
                            
                        }
                        CurrentMarker.Shape = cm;
                        CurrentMarker.Position = currentMarkerPosition;
                        // First-fix centering runs once. The parser raises the flag only on the
                        // very first state packet, and it is cleared here after use.
                        if (isRecTheFirstGPS)
                        {
                            isRecTheFirstGPS = false;
                            MainMap.Zoom = 12;
                            MainMap.Position =  currentMarkerPosition;
                        }

                    }));

                }
            }
        }

        // COMRecieve
        public void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            // Runs on the serial port's event thread and reads everything available. While an
            // upload is being verified, it adds the echoed bytes to recBuffer2 and counts them
            // against MaxSizeToSendWPT: fewer keeps waiting, exactly equal triggers a byte-by-byte
            // comparison, and more is reported as an error. Outside verification the bytes go to
            // recBuffer for GCSProtocolHandle, and canParse is raised. Exceptions raised while
            // reading are swallowed.
            try
            {
                if (isComOpen)
                {
                    canParse = false;
                    int length = comPort.BytesToRead;
                    byte[] rebuf = new byte[length];
                    comPort.Read(rebuf, 0, length); // Read form COM

                    if (RecvWPT_Flag)
                    {

                        barViewModel.CurrentSizeToSendWPT += length;
                        TheStateOfSendWPT = langRd["UIText_WPTDownload Checking"].ToString() + "....      " + barViewModel.CurrentSizeToSendWPT + "/" + barViewModel.MaxSizeToSendWPT + " bytes";
                        barViewModel.TheStateOfSendWPT = TheStateOfSendWPT;
                        recBuffer2.AddRange(rebuf);

                        // For example, with MaxSizeToSendWPT 203, reads of 100 and then 103 bytes
                        // reach the comparison on the second read.
                        if (barViewModel.CurrentSizeToSendWPT < barViewModel.MaxSizeToSendWPT)
                        {
                        }
                        else if (barViewModel.CurrentSizeToSendWPT == barViewModel.MaxSizeToSendWPT)
                        {
                            // The reference bytes pack current_wpt, which still holds the
                            // emergency point at its head, with the calibration offsets of the upload.
                            // Any differing byte ends verification with an error. A full match
                            // reports success, takes the emergency point off the list and restarts
                            // polling at 1000 ms.
                            byte[] buf = GCSProtocol.Parse.Pack_WPT(current_wpt,mwvm.LngOffset,mwvm.LatOffset);
                            if (recBuffer2.Count == buf.Length)
                            {
                                for (int i = 0; i < buf.Length; i++)
                                {
                                    if (recBuffer2[i] != buf[i])
                                    {
                                        barViewModel.TheStateOfSendWPT = langRd["UIText_WPTUpload Error"].ToString();
                                        current_wpt.Remove(emergencyPoint);
                                        RecvWPT_Flag = false;
                                        Send_WPT_Timeout_Flag = false;
                                        tmr_SendWPTTimeout.Stop();
                                        recBuffer2.Clear();
                                        return;
                                    }
                                }
                                barViewModel.TheStateOfSendWPT = langRd["UIText_WPTUpload Success"].ToString();
                                current_wpt.Remove(emergencyPoint);
                                Send_WPT_Timeout_Flag = false;
                                RecvWPT_Flag = false;
                                tmr_SendWPTTimeout.Stop();

                                mwvm.SendRequest_Frequence = 1000;
                                send_Request_Flag = true;
                                tmr_SendRequest.Start();
                                recBuffer2.Clear();
                                return;
                            }
                        }
                        else
                        {
                            barViewModel.TheStateOfSendWPT = langRd["UIText_WPTUpload Error"].ToString();
                            current_wpt.Remove(emergencyPoint);
                            recBuffer2.Clear();
                            RecvWPT_Flag = false;
                            Send_WPT_Timeout_Flag = false;
                            tmr_SendWPTTimeout.Stop();
                            return;
                        }


                    }

                    // Shared with the parser thread, which clears the queue once it has unpacked.
                    lock (recBuffer)
                    {
                        recBuffer.AddRange(rebuf);
                        recQueue.Enqueue(rebuf);
                    }
                    canParse = true;
                }
            }
            catch
            { }
        }

        //RSSI
        private void Calculate_RSSI(object sender, ElapsedEventArgs e)
        {
            // Every 100 ms, records whether an OK packet arrived. Once 28 samples exist, it turns
            // the success count into a 0–100 link score. In manual mode with frame count n the
            // divisor is 3n − 1, so 10 successes with n = 5 give 1000 / 14 = 71; in every other
            // case the final divisor is 14. The score is capped at 100, the bar width is score ×
            // 1.12, and the colour has three bands: 80 and up, 31 to 79, and 30 and below.
            int packet_ok_num = 0;
            int rssi = 0;

            if (GCSProtocol.hasRecv_OK)
            {
                isPacketOk.Add(1);
                GCSProtocol.hasRecv_OK = false;
            }
            else
                isPacketOk.Add(0);

            if (isPacketOk.Count == 28)
            {
                
                foreach (byte ok_Flag in isPacketOk)
                {
                    packet_ok_num += ok_Flag;
                }
                mwvm.PacketNum = packet_ok_num;
                
                if (mwvm.AutoSendState && (request_cnt & 0x7F) != 0)
                {
                    rssi = (packet_ok_num * 100) / (((request_cnt&0x7F))*3);   

                }
                if (!mwvm.AutoSendState && (request_cnt & 0x7F) != 0)
                {
                    rssi = (packet_ok_num * 100) / (((request_cnt) * 3)-1);
                }
                else
                {
                    rssi = (packet_ok_num * 100) / (14);
                }
                if (rssi > 100)
                {
                    mwvm.RSSI = 100;
                    mwvm.RSSIWidth = mwvm.RSSI * 1.12;
                }
                else
                {
                    mwvm.RSSI = rssi;
                    mwvm.RSSIWidth = mwvm.RSSI * 1.12;
                }
                
                if (mwvm.RSSI >= 80)
                {
                    mwvm.RSSIBackground = "#FF51FF00";
                   
                }


                if (mwvm.RSSI > 30 && mwvm.RSSI < 80)
                {
                    mwvm.RSSIBackground = "#FFE2F51C";
                    
                }

                if (mwvm.RSSI <= 30)
                {
                    mwvm.RSSIBackground = "Red";
                }
                // Dropping the oldest sample after each score keeps exactly 28 entries, so from
                // then on a score is produced on every tick.
                isPacketOk.RemoveAt(0);
            }
        }
        
     

        /// <summary>
        /// Parser loop on a background thread. While running, it unpacks recBuffer whenever
        /// canParse is set and reacts to the flags GCSProtocol raises. It copies a decoded result
        /// into cvm for DrawCurrentMarker. It also stops continuous polling after the first state
        /// packet. Once no burst is running, it starts pending work: restarting polling after new
        /// settings, or stopping polling and running ReSendWPT on this thread for an upload.
        /// </summary>
        public void GCSProtocolHandle()
        {
            Object res = null;

            while (true)
            {
                if (thread_gcsProtocolHandle_Flag)
                {
                
                    if (canParse)
                    {
                        lock (recBuffer)
                        {
                            GCSProtocol.Unpack(recBuffer, ref res);
                            recQueue.Clear();
                        }

                        //WPT上传成功判断和处理
                        if (GCSProtocol.hasRecv_WPT && GCSProtocol.WPT_Check)
                        {
                            // A confirmation decoded by the parser ends the upload as a success
                            // directly, independent of the echo check in DataReceivedHandler, takes
                            // the emergency point off current_wpt as that check does, and restarts
                            // polling.
                            tmr_SendWPTTimeout.Stop();
                            barViewModel.CurrentSizeToSendWPT = barViewModel.MaxSizeToSendWPT;
                            barViewModel.TheStateOfSendWPT = langRd["UIText_WPTUpload Success"].ToString();
                            RecvWPT_Flag = false;
                            current_wpt.Remove(emergencyPoint);
                            GCSProtocol.hasRecv_WPT = false;
                            GCSProtocol.WPT_Check = false;
                            send_Request_Flag = true;
                            tmr_SendRequest.Start();
                        }

                        //接收到状态数据则计次
                        if (GCSProtocol.hasRecv_STATE)
                        {
                            // Every state packet is counted. The first one ever raises
                            // isRecTheFirstGPS and any later one lowers it, and the mode-specific
                            // counter for the active polling mode grows.
                            re_Send_Request_Flag = false;

                            packet_count_all++;
                            mwvm.Recv_Packet_Count = packet_count_all;
                            if (packet_count_all == 1)
                            {
                                isRecTheFirstGPS = true;
                            }
                            else
                            {
                                isRecTheFirstGPS = false;
                            }
                            if (always_Send_State_Flag)
                            {
                                packet_count_state_always_send++;
                            }
                            else
                            {
                                packet_count_state++; //单次请求状态包计次
                            }
                        }

                        //解析结果写入数据帧
                        if (res != null)
                            CommonViewModel.StructureToFrame(cvm, ref res);
                    }

                    //连续请求接收到一个状态包，取消请求
                    if (always_Send_State_Flag && mwvm.AutoSendState)
                    {
                        // In continuous mode one state packet is enough: the request timer stops
                        // and the counter resets, so requests repeat only until the first reply.
                        if (packet_count_state_always_send > 0)
                        {
                            send_Request_Flag = false;
                            tmr_SendRequest.Stop();
                            always_Send_State_Flag = false;
                            packet_count_state_always_send = 0;
                        }
                    }


                    // Pending actions wait for Close_Download_State_Flag, that is, for no command
                    // burst to be running. Each action clears its own flag so it runs once.
                    if (Close_Download_State_Flag)
                    {
                        if (UpdateRequest_ConfirmChange_Flag)
                        {
                            UpdateRequest_ConfirmChange_Flag = false;
                            send_Request_Flag = true;
                            tmr_SendRequest.Start();
                        }
                        if (WPTUpload_Flag)
                        {
                            WPTUpload_Flag = false;
                            Close_Download_State_Flag = false;
                            send_Request_Flag = false;
                            tmr_SendRequest.Stop();
                            // ReSendWPT blocks this loop through its own burst and the 500 ms
                            // pause. Parsing resumes when it returns after starting the piece
                            // timer.
                            ReSendWPT(res);
                        }

                    }
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Runs the command burst with Task_Type 0, so the burst sends polling requests built from
        /// the current settings rather than a command.
        /// </summary>
        void Close_Download_State()
        {
            Task_Type = 0;
            Send_Emergency_CMD();
        }

        /// <summary>
        /// Takes over the link for one second to send a burst of requests. RSSI sampling, the
        /// parser and marker loops and reception are paused, and Close_Download_State_Flag goes
        /// false. tmr_SendRequest fires after 5 ms and then every 50 ms, once Send_Request applies
        /// SendRequest_Frequence 50, giving about twenty requests. A 1000 ms timer then stops
        /// polling, sets Task_Type back to 0 so later polls request state, restores the frequency
        /// and frame count from ufViewModel, resumes everything and raises
        /// Close_Download_State_Flag.
        /// </summary>
        void Send_Emergency_CMD()
        {
            tmr_Calculate_RSSI.Stop();
            tmr_SendRequestTimeout.Stop();
            //关掉前面线程
            thread_drawCurrentMarker_Flag = false;
            thread_gcsProtocolHandle_Flag = false;
            comPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);


            System.Timers.Timer tmr = new System.Timers.Timer();

            Close_Download_State_Flag = false;

            mwvm.Request_CNT = 0;
            mwvm.SendRequest_Frequence = 50;
            tmr_SendRequest.Interval = 5;
            tmr.Interval = 1000;
            // This timer stops itself on its first tick, so the restore runs once. The method
            // returns right after starting the timers, and callers that need the end wait on
            // Close_Download_State_Flag.
            tmr.Elapsed += new ElapsedEventHandler(delegate 
            {
                Console.WriteLine(DateTime.Now.ToString("hh:mm:ss fff " + send_Request_Flag.ToString()) + "---------------END\r\n");

                tmr.Stop();
                send_Request_Flag = false;
                tmr_SendRequest.Stop();
                Task_Type = 0;
                //执行完毕后恢复设置并重新打开前面线程
                Close_Download_State_Flag = true;
                mwvm.SendRequest_Frequence = ufViewModel.SendRequest_Frequence;
                mwvm.Request_CNT = ufViewModel.Request_CNT;
                tmr_Calculate_RSSI.Start();
                thread_drawCurrentMarker_Flag = true;
                thread_gcsProtocolHandle_Flag = true;
                comPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
            });

            send_Request_Flag = true;
            tmr_SendRequest.Start();

            tmr.Start();

            Console.WriteLine(DateTime.Now.ToString("hh:mm:ss fff " + send_Request_Flag.ToString()) + "---------------START");
           
        }


        /// <summary>
        /// Timer handler that builds and sends one request per tick while send_Request_Flag is set.
        /// It takes the timer period from SendRequest_Frequence when that is non-zero, and marks
        /// continuous mode by setting bit 7 of the frame count. It packs request time into bits 16
        /// and up, idle time into bits 8–15 and the count into bits 0–7; 150, 0 and 5 in continuous
        /// mode give 9830533. With Task_Type 1 the word is Task_CMD instead.
        /// </summary>
        private void Send_Request(object sender, ElapsedEventArgs e)
        {
            request_time = mwvm.Request_Time ;
            request_free_time = mwvm.Request_Free_Time;
            request_cnt = mwvm.Request_CNT;


            if (send_Request_Flag)
            {
                GCSProtocol.gcsprotocol_request_t req;

                System.DateTime currentTime = new System.DateTime();
                //redraw the request frequence according to the last and current setuping values
                if (mwvm.SendRequest_Frequence != 0)
                {
                    currentTime = System.DateTime.Now;
                    Console.WriteLine(currentTime.ToString("hh:mm:ss fff*****-" + tmr_SendRequest.Interval.ToString()));
                    tmr_SendRequest.Interval = mwvm.SendRequest_Frequence;
                }

                //判断是否为持续请求
                if (mwvm.AutoSendState)
                {
                    // Continuous mode zeroes the single-request counter and manual mode zeroes the
                    // continuous one, so only the active mode's count grows.
                    always_Send_State_Flag = true;
                    request_cnt |= 0x80;
                    packet_count_state = 0;
                }
                else
                {
                    always_Send_State_Flag = false;
                    packet_count_state_always_send = 0;
                }

                req.id = Task_Type;

                switch (Task_Type)
                {
                    case 0:
                        //请求时间（左移16位），空闲时间（左移8位），请求帧数（最低位）
                        req.request = request_time << 16 | request_free_time << 8 | request_cnt;
                        break;
                    case 1:
                        req.request = Task_CMD;
                        break;
                    default:
                        req.request = request_time << 16 | request_free_time << 8 | request_cnt;
                        break;
                }
                
                bool res = GCSProtocol.Send_Packet_REQUEST(this.comPort, req); 
                this.Dispatcher.Invoke(new Action(delegate 
                {
                    // On a failed write the port is unhooked, polling stops and both loops pause.
                    // The port name is saved to last_selected_Port, and the port is closed, or
                    // disposed if closing reports failure. The connector button then shows the
                    // closed text.
                    if (!res)
                    {
                        comPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceivedHandler);
                        tmr_SendRequest.Stop();
                        isComOpen = false;
                        thread_drawCurrentMarker_Flag = false;
                        thread_gcsProtocolHandle_Flag = false;

                        last_selected_Port = cbo_SerialPort.SelectedValue.ToString();
  
                        res = mySerialPort.SerialPort_Close(comPort);
                        if (!res)
                        {
                            comPort.Dispose();
                        }
                        btnConnector.Content = langRd["UIText_PortClosed"].ToString();
                    }
                }));
                re_Send_Request_Flag = false;
                time_To_ReSend_Request = 0;
                re_send_request_cnt = 0;
                // send_request_cnt counts requests and wraps to 0 on reaching 10000.
                send_request_cnt++;
                if (send_request_cnt < 10000)
                {
                }
                else
                {
                    send_request_cnt = 0;
                }

            }
        }

        private void Re_Send_Request(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Queues a route upload. It needs an open port and a non-empty current_wpt. It sets
        /// WPTUpload_Flag for GCSProtocolHandle to act on and opens the progress window. Closing
        /// that window restarts polling and resets the progress counters. While a progress window
        /// is already open, a new request only sets the flag.
        /// </summary>
        private void WPTUpload(object obj)
        {
            if (!isComOpen)
            {
                MessageBox.Show(langRd["UIText_SerialPortNotConnected"].ToString());
            }
            else if (current_wpt.Count == 0)
            {
                MessageBox.Show(langRd["UIText_Please Click WPDesign Or ImportWPT"].ToString());
            }
            else
            {
                WPTUpload_Flag = true;
                if (!barViewModel.IsBarViewShowing)
                {
                    barView = new SendWPTProgress();

                    // Expected echo size is (count + 1) × 32 + 11 bytes; for example, 5 waypoints
                    // give 6 × 32 + 11 = 203.
                    barViewModel.MaxSizeToSendWPT = (current_wpt.Count + 1) * 32 + 11;
                    TheStateOfSendWPT = langRd["UIText_WPTPreparing"].ToString();
                    barViewModel.TheStateOfSendWPT = TheStateOfSendWPT;


                    barView.DataContext = barViewModel;
                    barView.Resources.MergedDictionaries.Clear();
                    barView.Resources.MergedDictionaries.Add(langRd);
                    viewList.Remove(barView);
                    viewList.Add(barView);
                    barView.Closed += new EventHandler(delegate
                    {
                        send_Request_Flag = true;
                        tmr_SendRequest.Start();

                        barViewModel.IsBarViewShowing = false;
                        barViewModel.CurrentSizeToSendWPT = 0;
                        barViewModel.MaxSizeToSendWPT = 0;
                    });
                    barView.Show();
                    barViewModel.IsBarViewShowing = true;
                }
            }
        }

        

        
        /// <summary>
        /// Sends the route in 50-byte pieces. It runs a command burst and loops until
        /// Close_Download_State_Flag is true again, then pauses 500 ms. It rebuilds current_wpt
        /// from the editable list with the emergency point in front and packs it with the
        /// calibration offsets. A 100 ms timer then writes one piece per tick. After the last
        /// piece, the echo counter is reset, verification mode and its 10 s timeout start, and both
        /// port buffers are discarded.
        /// </summary>
        private void ReSendWPT(object obj)
        {
            int size;
            TheStateOfSendWPT = langRd["UIText_WPTPreparing"].ToString();
            barViewModel.TheStateOfSendWPT = TheStateOfSendWPT;
            Close_Download_State();
            do
            {

            } while (!Close_Download_State_Flag);
            Thread.Sleep(500);

            ModifyWPT_To_WPT(ViewModels.MainWindowViewModel.modify_current_wpt, current_wpt);

            current_wpt.AddFirst(emergencyPoint);
            byte[] buf = GCSProtocol.Parse.Pack_WPT(current_wpt, mwvm.LngOffset, mwvm.LatOffset); //把航线打在一起

            #region 分包发送
            int i = 0;
            size = 50;
            #endregion

            Int32 CycleTime = 100;

            System.Timers.Timer tmr_WPT_DownloadHandle = new System.Timers.Timer();
            tmr_WPT_DownloadHandle.Interval = CycleTime;
            tmr_WPT_DownloadHandle.Elapsed += new ElapsedEventHandler(delegate
            {
                // When the remainder no longer fits in another full piece, it is written in the
                // same tick. For a 203-byte buffer, the ticks write bytes 0–49, 50–99, 100–149,
                // then 150–199 plus the last 3. The fifth tick, with i at 250, ends the upload.
                if (i < buf.Length)
                {
                    comPort.Write(buf, i, size);
                    i += size;

                    barViewModel.CurrentSizeToSendWPT = i;
                    TheStateOfSendWPT = langRd["UIText_Uploading"].ToString() + "....      " + barViewModel.MaxSizeToSendWPT + "/" + barViewModel.CurrentSizeToSendWPT + " bytes";
                    barViewModel.TheStateOfSendWPT = TheStateOfSendWPT;
                    if (i + size > buf.Length)
                    {
                        comPort.Write(buf, i, buf.Length - i);
                        i += size;
                    }
                }
                else
                {

                    tmr_WPT_DownloadHandle.Stop();
                    tmr_WPT_DownloadHandle.Dispose();
                    barViewModel.CurrentSizeToSendWPT = 0;
                    RecvWPT_Flag = true;
                    tmr_SendRequestTimeout.Interval = 10000;

                    Send_WPT_Timeout_Flag = true;
                    tmr_SendWPTTimeout.Start();

                    comPort.DiscardOutBuffer();
                    comPort.DiscardInBuffer();
                }
            });

            tmr_WPT_DownloadHandle.Start();
        }


        private void WPTCalibrate(LinkedList<GCSProtocol.gcsprotocol_wp> wpt, double LngOffset, double LatOffset)
        {
        }
   
        #endregion





        #region 地图调整 调整大小，存图等操作

        /// <summary>
        /// Steps one zoom level in or out from the current one.
        /// </summary>
        private void MapZoomIn(Object obj)
        {
            MainMap.Zoom = MainMap.Zoom + 1;
        }
        private void MapZoomOut(Object obj)
        {
            MainMap.Zoom = MainMap.Zoom - 1;
        }

        /// <summary>
        /// Two-step calibration, available only with an open port. The first call freezes map
        /// dragging and drops a calibration marker on the aircraft's drawn position. The second
        /// call takes the marker position minus the raw position as the offset that
        /// DrawCurrentMarker and ReSendWPT apply, and shows its size and direction. For example, a
        /// latitude offset of 0.001 shows 110.94, and a longitude offset of 0.001 at latitude 32°
        /// shows 110.94 × cos 32° ≈ 94.08.
        /// </summary>
        private void MapCalibrate(Object obj)
        {
            Double LngOffset = 0;
            Double LatOffset =0 ;
            if (isComOpen)
            {
                if (!isMapCalibrated)
                {
                    mwvm.MapCalibrateState = langRd["UIText_SaveCalibrate"].ToString();
                    isMapCalibrated = true;
                    MainMap.CanDragMap = false;
                    CalibrateMarker = new GMapMarker(currentMarkerPosition);
                    CalibrateMarker.Shape = new CustomMarker.CalibrateMarker(this, CalibrateMarker, "custom position marker");
                    CalibrateMarker.Offset = new System.Windows.Point(0, 0);
                    CalibrateMarker.ZIndex = Int32.MaxValue;
                    MainMap.Markers.Add(CalibrateMarker);

                }
                else
                {
                    MainMap.CanDragMap = true;
                    // The marker started at the already-offset position, so the new offset
                    // replaces the old one rather than adding to it.
                    mwvm.LngOffset = CalibrateMarker.Position.Lng - mwvm.Lng;
                    mwvm.LatOffset = CalibrateMarker.Position.Lat- mwvm.Lat;
                    LatOffset = mwvm.LatOffset;
                    LngOffset = mwvm.LngOffset;


                    mwvm.SNOffset = Math.Round(Math.Abs(LatOffset*110940), 2);
                    mwvm.EWOffset = Math.Round(Math.Abs(LngOffset * 110940 * Math.Cos(CalibrateMarker.Position.Lat * Math.PI / 180)), 2);
                    // Negative offsets pick the south and west texts, and zero or positive offsets
                    // pick north and east. The resource keys are stored so a language change can
                    // re-read them.
                    if (LatOffset < 0)
                    {
                        mwvm.SNOffsetState = langRd["UIText_SouthWard"].ToString();
                        mwvm.SNOffsetState_UIText = "UIText_SouthWard";
                    }
                    else
                    {
                        mwvm.SNOffsetState = langRd["UIText_NorthWard"].ToString();
                        mwvm.SNOffsetState_UIText = "UIText_NorthWard";
                    }

                    if (LngOffset < 0)
                    {
                        mwvm.EWOffsetState = langRd["UIText_WestWard"].ToString();
                        mwvm.EWOffsetState_UIText = "UIText_WestWard";
                    }
                    else
                    {
                        mwvm.EWOffsetState = langRd["UIText_EastWard"].ToString();
                        mwvm.EWOffsetState_UIText = "UIText_EastWard";
                    }

                    MainMap.Markers.Remove(CalibrateMarker);

                    mwvm.MapCalibrateState = langRd["UIText_TakeOffCalibrate"].ToString();
                    isMapCalibrated = false;
                }
            }
            else
            {
                MessageBox.Show(langRd["UIText_CantCalibrate"].ToString());
            }
        }

        #endregion



        #region Func

        private void Test(object obj)
        {
            // Opens a diagnostic window whose OSD and MENU panels bind directly to the live frames
            // held in cvm.
            TestView tv = new TestView();
            tv.OSD.DataContext = cvm.osdFrame;
            tv.MENU.DataContext = cvm.menuFrame;
            tv.Resources.MergedDictionaries.Clear();
            tv.Resources.MergedDictionaries.Add(langRd);
            viewList.Remove(tv);
            viewList.Add(tv);
            tv.Show();
        }



        #endregion

        //封锁一些不合理的操作
        void FuncLock()
        {
        }
    }
}
