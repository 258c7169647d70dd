/*
 * View model of the main window. Its properties carry what MainWindow shows: the port button and
 * state light, the telemetry (OSD) values, the link quality, the map readouts and calibration
 * offsets, the polling settings that Send_Request packs, and the replay position. Its commands
 * send the Messenger tokens that MainWindow registers. The static members are shared with the
 * markers and the route editor: the editable and the committed route, and the waypoint under the
 * pointer (ID, 10000 for none) with whether it is being dragged (MarkerCaptured).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GCS.Models.GCSProtocol;

namespace ViewModels
{
    /// <summary>
    /// Instance properties notify through Set. The static fields below belong to the type and are
    /// shared by every instance and every window. They raise no notifications, so a view bound to
    /// them won't refresh on its own.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// ObservableCollection raises CollectionChanged on add, remove, move and replace, so a
        /// grid bound to it follows those changes. Changing a field inside an element raises
        /// nothing from the collection.
        /// </summary>
        public static ObservableCollection<GCSProtocol.gcsprotocol_wp> modify_current_wpt = new ObservableCollection<GCSProtocol.gcsprotocol_wp>();
        /// <summary>
        /// LinkedList raises no notifications at all. It is also a separate object from
        /// modify_current_wpt, so an edit to one is not seen in the other unless elements are
        /// copied across.
        /// </summary>
        public static LinkedList<GCSProtocol.gcsprotocol_wp> current_wpt = new LinkedList<GCSProtocol.gcsprotocol_wp>();
        /// <summary>
        /// Because 10000 means no waypoint, a waypoint whose index equals 10000 could not be told
        /// apart from none.
        /// </summary>
        public static int ID = 10000;
        /// <summary>
        /// This is a plain static bool with no notification, and nothing here resets it. Whatever
        /// sets it must clear it when the drag ends.
        /// </summary>
        public static bool MarkerCaptured = false;
        /// <summary>
        /// Set while the route editor is open, so a second one is not opened.
        /// </summary>
        public static bool wp_ModifyView_Flag = false;

        /// <summary>
        /// All these strings start as null, so bound text shows nothing until it is first assigned.
        /// </summary>
        string _BtnStateBackground, _BtnCurrentState, _TrackState, _MapCalibrateState, _SNOffsetState, _SNOffsetState_UIText, _EWOffsetState, _EWOffsetState_UIText, _MapType, _MapType_UIText, _CurrentLanguage, _OSDNumSV_String, _RSSIBackground;
        public string BtnStateBackground { get { return _BtnStateBackground; } set { Set(ref _BtnStateBackground, value); } }
        public string BtnCurrentState { get { return _BtnCurrentState; } set { Set(ref _BtnCurrentState, value); } }
        public string TrackState { get { return _TrackState; } set { Set(ref _TrackState, value); } }
        public string MapCalibrateState { get { return _MapCalibrateState; } set { Set(ref _MapCalibrateState, value); } }
        public string SNOffsetState { get { return _SNOffsetState; } set { Set(ref _SNOffsetState, value); } }
        public string SNOffsetState_UIText { get { return _SNOffsetState_UIText; } set { Set(ref _SNOffsetState_UIText, value); } }
        public string EWOffsetState { get { return _EWOffsetState; } set { Set(ref _EWOffsetState, value); } }
        public string EWOffsetState_UIText { get { return _EWOffsetState_UIText; } set { Set(ref _EWOffsetState_UIText, value); } }
        public string MapType { get { return _MapType; } set { Set(ref _MapType, value); } }
        public string MapType_UIText { get { return _MapType_UIText; } set { Set(ref _MapType_UIText, value); } }
        public string CurrentLanguage { get { return _CurrentLanguage; } set { Set(ref _CurrentLanguage, value); } }
        public string OSDNumSV_String { get { return _OSDNumSV_String; } set { Set(ref _OSDNumSV_String, value); } }
        public string RSSIBackground { get { return _RSSIBackground; } set { Set(ref _RSSIBackground, value); } }

        /// <summary>
        /// A byte holds only 0 to 255. These start at 0 here, whereas Update_FrequenceViewModel
        /// starts Request_CNT at 5, so the two models differ until a value is copied between them.
        /// </summary>
        byte _Request_CNT, _Request_Free_Time;
        public byte Request_CNT { get { return _Request_CNT; } set { Set(ref _Request_CNT, value); } }
        public byte Request_Free_Time { get { return _Request_Free_Time; } set { Set(ref _Request_Free_Time, value); } }

        /// <summary>
        /// Holds 0 to 65535. It starts at 0 here, against 150 in the polling dialog's model.
        /// </summary>
        ushort _Request_Time;
        public ushort Request_Time { get { return _Request_Time; } set { Set(ref _Request_Time, value); } }

        /// <summary>
        /// Starts at 0 here; the dialog's model starts at 1000.
        /// </summary>
        int _SendRequest_Frequence;
        public int SendRequest_Frequence { get { return _SendRequest_Frequence; } set { Set(ref _SendRequest_Frequence, value); } }

        /// <summary>
        /// Starts false, whereas the dialog's model starts true.
        /// </summary>
        bool _AutoSendState;
        public bool AutoSendState { get { return _AutoSendState; } set { Set(ref _AutoSendState, value); } }

        /// <summary>
        /// All start at 0.0, so the map readouts and offsets read zero before the first update.
        /// </summary>
        double _LngOffset, _LatOffset, _SNOffset, _EWOffset, _MapLat, _MapLng, _Lat, _Lng, _OSDAltitude, _OSDAirSpeed, _OSDSpeed, _OSDPitch, _OSDRoll, _DistHome, _PowFlt, _OSDFlt, _Current, _Curmah, _GPSPlus1, _GPSPlus2, _RSSIWidth;
        public double LngOffset { get { return _LngOffset; } set { Set(ref _LngOffset, value); } }
        public double LatOffset { get { return _LatOffset; } set { Set(ref _LatOffset, value); } }
        public double SNOffset { get { return _SNOffset; } set { Set(ref _SNOffset, value); } }
        public double EWOffset { get { return _EWOffset; } set { Set(ref _EWOffset, value); } }
        public double MapLat { get { return _MapLat; } set { Set(ref _MapLat, value); } }
        public double MapLng { get { return _MapLng; } set { Set(ref _MapLng, value); } }
        public double Lat { get { return _Lat; } set { Set(ref _Lat, value); } }
        public double Lng { get { return _Lng; } set { Set(ref _Lng, value); } }
        /// <summary>
        /// These telemetry values are stored separately from CommonViewModel.OSDFrame and use
        /// different names (OSDAltitude against Altitude, PowFlt against POWflt). Setting one side
        /// leaves the other unchanged.
        /// </summary>
        public double OSDAltitude { get { return _OSDAltitude; } set { Set(ref _OSDAltitude, value); } }
        public double OSDAirSpeed { get { return _OSDAirSpeed; } set { Set(ref _OSDAirSpeed, value); } }
        public double OSDSpeed { get { return _OSDSpeed; } set { Set(ref _OSDSpeed, value); } }
        public double OSDPitch { get { return _OSDPitch; } set { Set(ref _OSDPitch, value); } }
        public double OSDRoll { get { return _OSDRoll; } set { Set(ref _OSDRoll, value); } }
        public double DistHome { get { return _DistHome; } set { Set(ref _DistHome, value); } }
        public double PowFlt { get { return _PowFlt; } set { Set(ref _PowFlt, value); } }
        public double OSDFlt { get { return _OSDFlt; } set { Set(ref _OSDFlt, value); } }
        public double Current { get { return _Current; } set { Set(ref _Current, value); } }
        public double Curmah { get { return _Curmah; } set { Set(ref _Curmah, value); } }
        public double GPSPlus1 { get { return _GPSPlus1; } set { Set(ref _GPSPlus1, value); } }
        public double GPSPlus2 { get { return _GPSPlus2; } set { Set(ref _GPSPlus2, value); } }
        /// <summary>
        /// RSSIWidth is a double, independent of the int RSSI and the string RSSIBackground.
        /// Nothing here derives one from another, so each must be set in its own right.
        /// </summary>
        public double RSSIWidth { get { return _RSSIWidth; } set { Set(ref _RSSIWidth, value); } }

        int _TrackCount, _FlyTime, _OSDNumSV, _OSDMoldFilter, _FlyMode, _ThroTimeCnt, _WPID, _ThroOSD, _WPTime, _RSSI, _PacketNum, _Recv_Packet_Count;
        public int TrackCount { get { return _TrackCount; } set { Set(ref _TrackCount, value); } }
        public int FlyTime { get { return _FlyTime; } set { Set(ref _FlyTime, value); } }
        /// <summary>
        /// OSDNumSV and OSDNumSV_String are likewise independent, so updating the number does not
        /// refresh the text.
        /// </summary>
        public int OSDNumSV { get { return _OSDNumSV; } set { Set(ref _OSDNumSV, value); } }
        public int OSDMoldFilter { get { return _OSDMoldFilter; } set { Set(ref _OSDMoldFilter, value); } }
        public int FlyMode { get { return _FlyMode; } set { Set(ref _FlyMode, value); } }
        public int ThroTimeCnt { get { return _ThroTimeCnt; } set { Set(ref _ThroTimeCnt, value); } }
        public int WPID { get { return _WPID; } set { Set(ref _WPID, value); } }
        public int ThroOSD { get { return _ThroOSD; } set { Set(ref _ThroOSD, value); } }
        public int WPTime { get { return _WPTime; } set { Set(ref _WPTime, value); } }
        public int RSSI { get { return _RSSI; } set { Set(ref _RSSI, value); } }
        /// <summary>
        /// Set raises no notification when an unchanged count is written again.
        /// </summary>
        public int PacketNum { get { return _PacketNum; } set { Set(ref _PacketNum, value); } }
        public int Recv_Packet_Count { get { return _Recv_Packet_Count; } set { Set(ref _Recv_Packet_Count, value); } }

        /// <summary>
        /// Each command is built once, when the instance is constructed, by CommonViewModel.Token.
        /// Executing it sends its parameter under the token string, so WPDesignCommand.Execute(x)
        /// sends x under "WPDesign". The token strings must match MainWindow's registrations
        /// exactly, case included.
        /// </summary>
        public RelayCommand<object> WPDesignCommand { get; } = CommonViewModel.Token("WPDesign");
        public RelayCommand<object> WPPlottingCommand { get; } = CommonViewModel.Token("WPPlotting");
        public RelayCommand<object> WPModifyCommand { get; } = CommonViewModel.Token("WPModify");
        public RelayCommand<object> WPTClearCommand { get; } = CommonViewModel.Token("WPTClear");
        public RelayCommand<object> ExportWPTCommand { get; } = CommonViewModel.Token("ExportWPT");
        public RelayCommand<object> ImportWPTCommand { get; } = CommonViewModel.Token("ImportWPT");
        /// <summary>
        /// None of these commands has a CanExecute test, so bound buttons stay enabled whether or
        /// not a port is open or a route exists. Any guard has to sit in the handler.
        /// </summary>
        public RelayCommand<object> WPTUploadCommand { get; } = CommonViewModel.Token("WPTUpload");
        public RelayCommand<object> SaveTrackCommand { get; } = CommonViewModel.Token("SaveTrack");
        public RelayCommand<object> LoadTrackCommand { get; } = CommonViewModel.Token("LoadTrack");
        public RelayCommand<object> TrackRePlayCommand { get; } = CommonViewModel.Token("TrackRePlay");
        public RelayCommand<object> TrackDisplaySwitchCommand { get; } = CommonViewModel.Token("TrackDisplaySwitch");
        public RelayCommand<object> SerialPortHandlerCommand { get; } = CommonViewModel.Token("SerialPortHandler");
        public RelayCommand<object> Update_FrequenceCommand { get; } = CommonViewModel.Token("Update_Frequence");
        public RelayCommand<object> Command_SetupAndSendCommand { get; } = CommonViewModel.Token("Command_SetupAndSend");
        public RelayCommand<object> TestCommand { get; } = CommonViewModel.Token("Test");
        public RelayCommand<object> MapCalibrateCommand { get; } = CommonViewModel.Token("MapCalibrate");
        public RelayCommand<object> Command_CalibrateClearCommand { get; } = CommonViewModel.Token("Command_CalibrateClear");
        /// <summary>
        /// Each map source has its own token, so adding a source needs both a new command here and
        /// a matching registration.
        /// </summary>
        public RelayCommand<object> LoadGoogleMapCommand { get; } = CommonViewModel.Token("LoadGoogleMap");
        public RelayCommand<object> LoadBingMapCommand { get; } = CommonViewModel.Token("LoadBingMap");
        public RelayCommand<object> LoadAMapCommand { get; } = CommonViewModel.Token("LoadAMap");
        public RelayCommand<object> LoadBaiduMapCommand { get; } = CommonViewModel.Token("LoadBaiduMap");
        public RelayCommand<object> SaveMapCommand { get; } = CommonViewModel.Token("SaveMap");
        public RelayCommand<object> LoadMapCommand { get; } = CommonViewModel.Token("LoadMap");
        public RelayCommand<object> MapZoomInCommand { get; } = CommonViewModel.Token("MapZoomIn");
        public RelayCommand<object> MapZoomOutCommand { get; } = CommonViewModel.Token("MapZoomOut");
        public RelayCommand<object> Map_MeasurementCommand { get; } = CommonViewModel.Token("Map_Measurement");
        public RelayCommand<object> LanguageChangeCommand { get; } = CommonViewModel.Token("LanguageChange");
        /// <summary>
        /// Two commands on different view models built with the same token string would reach the
        /// same handler, since Token keeps nothing but the string.
        /// </summary>
        public RelayCommand<object> AboutCommand { get; } = CommonViewModel.Token("About");
    }
}
