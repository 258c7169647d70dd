/*
 * View model of the command dialog (ExecuteCommandNowView): the index of the chosen command, which
 * MainWindow sends as the request word; EmergencyPointSetup sends it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ViewModels
{
    public class ExecuteCommandNowViewModel : ViewModelBase
    {
        int _SelectedIndex;
        public int SelectedIndex { get { return _SelectedIndex; } set { Set(ref _SelectedIndex, value); } }

        public RelayCommand<object> EmergencyPointSetupCommand { get; } = CommonViewModel.Token("EmergencyPointSetup");
    }
}
