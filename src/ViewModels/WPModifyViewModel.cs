/*
 * View model of the route editor (WPModifyView): the emergency point's fields, and the altitude
 * (Alt) and action (Act) that newly placed waypoints take. EmergencyMarkerCaptured is raised while
 * the emergency marker is dragged. Confirm and cancel send WPT_ConfirmChange and WPT_CancelChange.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ViewModels
{
    public class WPModifyViewModel : ViewModelBase
    {
        public static bool EmergencyMarkerCaptured = false;

        int _EmergencyPoint_ID, _EmergencyPoint_Act, _Act;
        public int EmergencyPoint_ID { get { return _EmergencyPoint_ID; } set { Set(ref _EmergencyPoint_ID, value); } }
        public int EmergencyPoint_Act { get { return _EmergencyPoint_Act; } set { Set(ref _EmergencyPoint_Act, value); } }
        public int Act { get { return _Act; } set { Set(ref _Act, value); } }
        double _EmergencyPoint_Lat, _EmergencyPoint_Lng, _EmergencyPoint_Altitude;
        public double EmergencyPoint_Lat { get { return _EmergencyPoint_Lat; } set { Set(ref _EmergencyPoint_Lat, value); } }
        public double EmergencyPoint_Lng { get { return _EmergencyPoint_Lng; } set { Set(ref _EmergencyPoint_Lng, value); } }
        public double EmergencyPoint_Altitude { get { return _EmergencyPoint_Altitude; } set { Set(ref _EmergencyPoint_Altitude, value); } }
        double _Alt = 100;
        public double Alt { get { return _Alt; } set { Set(ref _Alt, value); } }

        public RelayCommand<object> WPT_ConfirmChangeCommand { get; } = CommonViewModel.Token("WPT_ConfirmChange");
        public RelayCommand<object> WPT_CancelChangeCommand { get; } = CommonViewModel.Token("WPT_CancelChange");
    }
}
