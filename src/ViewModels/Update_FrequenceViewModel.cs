/*
 * View model of the polling settings dialog (Update_FrequenceView): frames per request, idle time,
 * request time, the request timer's period in ms and continuous mode. It starts at MainWindow's
 * defaults, since a command burst restores the period and frame count from it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ViewModels
{
    public class Update_FrequenceViewModel : ViewModelBase
    {
        byte _Request_CNT = 5, _Request_Free_Time;
        public byte Request_CNT { get { return _Request_CNT; } set { Set(ref _Request_CNT, value); } }
        public byte Request_Free_Time { get { return _Request_Free_Time; } set { Set(ref _Request_Free_Time, value); } }
        ushort _Request_Time = 150;
        public ushort Request_Time { get { return _Request_Time; } set { Set(ref _Request_Time, value); } }
        int _SendRequest_Frequence = 1000;
        public int SendRequest_Frequence { get { return _SendRequest_Frequence; } set { Set(ref _SendRequest_Frequence, value); } }
        bool _AutoSendState = true;
        public bool AutoSendState { get { return _AutoSendState; } set { Set(ref _AutoSendState, value); } }

        public RelayCommand<object> UpdateRequest_ConfirmChangeCommand { get; } = CommonViewModel.Token("UpdateRequest_ConfirmChange");
        public RelayCommand<object> UpdateRequest_CancelChangeCommand { get; } = CommonViewModel.Token("UpdateRequest_CancelChange");
    }
}
