/*
 * View model of the survey dialog (MappingView): altitude, line spacing (AirLine_Distance), photo
 * and guide distances, direction (0: lines north-south, 1: east-west), and the angle and offsets
 * that turn and shift the route. A change of angle or offset sends its token at once, so the
 * route is regenerated; the flags enable those fields once a route exists.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ViewModels
{
    public class MappingViewModel : ViewModelBase
    {
        double _Altitude, _AirLine_Distance, _TakePhoto_Distance, _GuidePointDistance, _Angle, _HDistance, _VDistance;
        public double Altitude { get { return _Altitude; } set { Set(ref _Altitude, value); } }
        public double AirLine_Distance { get { return _AirLine_Distance; } set { Set(ref _AirLine_Distance, value); } }
        public double TakePhoto_Distance { get { return _TakePhoto_Distance; } set { Set(ref _TakePhoto_Distance, value); } }
        public double GuidePointDistance { get { return _GuidePointDistance; } set { Set(ref _GuidePointDistance, value); } }
        /// <summary>
        /// Set returns true only when the value actually changed, and only after PropertyChanged
        /// has been raised, so the AngleChanged handler already reads the new Angle. Example:
        /// moving the slider from 10 to 15 sends one AngleChanged with a null message, and a second
        /// write of 15 sends none.
        /// </summary>
        public double Angle { get { return _Angle; } set { if (Set(ref _Angle, value)) AngleChangedCommand.Execute(null); } }
        /// <summary>
        /// The horizontal offset follows the same pattern. A slider that moves through several
        /// values sends one HDistanceChanged per distinct value, and each one regenerates the
        /// route.
        /// </summary>
        public double HDistance { get { return _HDistance; } set { if (Set(ref _HDistance, value)) HDistanceChangedCommand.Execute(null); } }
        /// <summary>
        /// The same pattern applies to the vertical offset, with VDistanceChanged.
        /// </summary>
        public double VDistance { get { return _VDistance; } set { if (Set(ref _VDistance, value)) VDistanceChangedCommand.Execute(null); } }
        int _Direction;
        /// <summary>
        /// Changing Direction sends nothing by itself; only the three setters above trigger a
        /// token.
        /// </summary>
        public int Direction { get { return _Direction; } set { Set(ref _Direction, value); } }
        /// <summary>
        /// All six flags start false, so the angle and offset controls stay disabled until they are
        /// set.
        /// </summary>
        bool _Flag_EnableSliderAngle, _Flag_EnableSliderHDistance, _Flag_EnableSliderVDistance, _Flag_EnableTextBoxAngle, _Flag_EnableTextBoxHDistance, _Flag_EnableTextBoxVDistance;
        public bool Flag_EnableSliderAngle { get { return _Flag_EnableSliderAngle; } set { Set(ref _Flag_EnableSliderAngle, value); } }
        public bool Flag_EnableSliderHDistance { get { return _Flag_EnableSliderHDistance; } set { Set(ref _Flag_EnableSliderHDistance, value); } }
        public bool Flag_EnableSliderVDistance { get { return _Flag_EnableSliderVDistance; } set { Set(ref _Flag_EnableSliderVDistance, value); } }
        public bool Flag_EnableTextBoxAngle { get { return _Flag_EnableTextBoxAngle; } set { Set(ref _Flag_EnableTextBoxAngle, value); } }
        public bool Flag_EnableTextBoxHDistance { get { return _Flag_EnableTextBoxHDistance; } set { Set(ref _Flag_EnableTextBoxHDistance, value); } }
        public bool Flag_EnableTextBoxVDistance { get { return _Flag_EnableTextBoxVDistance; } set { Set(ref _Flag_EnableTextBoxVDistance, value); } }

        public RelayCommand<object> GenerateAirLineCommand { get; } = CommonViewModel.Token("GenerateAirLine");
        public RelayCommand<object> CancelGenerateAirLineCommand { get; } = CommonViewModel.Token("CancelGenerateAirLine");
        public RelayCommand<object> Mapping_WPTGenCommand { get; } = CommonViewModel.Token("Mapping_WPTGen");
        /// <summary>
        /// These three commands are also executed from the setters above with a null parameter. The
        /// auto-property initializers run before any setter can be called, so the commands are
        /// never null there.
        /// </summary>
        public RelayCommand<object> AngleChangedCommand { get; } = CommonViewModel.Token("AngleChanged");
        public RelayCommand<object> HDistanceChangedCommand { get; } = CommonViewModel.Token("HDistanceChanged");
        public RelayCommand<object> VDistanceChangedCommand { get; } = CommonViewModel.Token("VDistanceChanged");
    }
}
