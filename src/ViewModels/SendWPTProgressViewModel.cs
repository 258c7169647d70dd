/*
 * View model of the upload progress window (SendWPTProgress): bytes sent or checked out of the
 * route's size, the state text, and whether the window is open. ReSendWPT sends the route again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ViewModels
{
    public class SendWPTProgressViewModel : ViewModelBase
    {
        bool _IsBarViewShowing;
        public bool IsBarViewShowing { get { return _IsBarViewShowing; } set { Set(ref _IsBarViewShowing, value); } }
        int _MaxSizeToSendWPT, _CurrentSizeToSendWPT;
        public int MaxSizeToSendWPT { get { return _MaxSizeToSendWPT; } set { Set(ref _MaxSizeToSendWPT, value); } }
        public int CurrentSizeToSendWPT { get { return _CurrentSizeToSendWPT; } set { Set(ref _CurrentSizeToSendWPT, value); } }
        string _TheStateOfSendWPT;
        public string TheStateOfSendWPT { get { return _TheStateOfSendWPT; } set { Set(ref _TheStateOfSendWPT, value); } }

        public RelayCommand<object> ReSendWPTCommand { get; } = CommonViewModel.Token("ReSendWPT");
    }
}
