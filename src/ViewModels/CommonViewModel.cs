/*
 * Holds the latest decoded frames for the window: osdFrame (telemetry) and menuFrame (the OSD menu
 * settings). StructureToFrame copies a record decoded by GCSProtocol.Unpack into them, raising
 * change notifications so bound views follow. Token makes the commands of the view models: each
 * sends its Messenger token, with the command parameter as the message, to MainWindow.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GCS.Models.GCSProtocol;

namespace ViewModels
{
    /// <summary>
    /// Each instance owns one osdFrame and one menuFrame. StructureToFrame is static and writes
    /// into whichever instance it is passed, so a view bound to a different instance's frames never
    /// sees the update.
    /// </summary>
    public class CommonViewModel : ViewModelBase
    {
        /// <summary>
        /// This is a public field, not a property, so replacing the object would raise no change
        /// notification. Bindings follow it only through OSDFrame's own properties, so the frame
        /// has to be updated in place.
        /// </summary>
        public OSDFrame osdFrame = new OSDFrame();
        /// <summary>
        /// The same rule as osdFrame holds: only MENUFrame's own properties notify, so this object
        /// is updated in place.
        /// </summary>
        public MENUFrame menuFrame = new MENUFrame();

        /// <summary>
        /// Copies a STATE or MENU record into the matching frame and clears res, so each record is
        /// copied once.
        /// </summary>
        public static void StructureToFrame(CommonViewModel cvm, ref object res)
        {
            // A null res, or a record of any other type, matches neither branch and is simply
            // discarded by the reset below.
            if (res is GCSProtocol.gcsprotocol_state_t)
            {
                GCSProtocol.gcsprotocol_state_t s = (GCSProtocol.gcsprotocol_state_t)res;
                // f refers to the same OSDFrame object as cvm.osdFrame, so each assignment below
                // updates the bound frame directly.
                OSDFrame f = cvm.osdFrame;
                // Fields are copied one at a time and each setter raises PropertyChanged on its
                // own. A listener reacting to JD can therefore still read the previous frame's
                // values in the later fields.
                f.JD = s.JD; f.WD = s.WD; f.Altitude = s.Altitude; f.Heading = s.Heading; f.Agld1 = s.Agld1; f.Agld2 = s.Agld2;
                f.AirSpeed = s.AirSpeed; f.Speed = s.Speed; f.DistHome = s.DistHome; f.POWflt = s.POWflt; f.OSDflt = s.OSDflt;
                f.Current = s.Current; f.Curmah = s.Curmah; f.GPSplus1 = s.GPSplus1; f.GPSplus2 = s.GPSplus2; f.NumSV = s.NumSV;
                f.Mode = s.Mode; f.MoldFilter = s.MoldFilter; f.ThroOSD = s.ThroOSD; f.WPID = s.WPID; f.WPTime = s.WPTime;
                f.ThroTimeCnt = s.ThroTimeCnt;
            }
            else if (res is GCSProtocol.gcsprotocol_menu_t)
            {
                // Only these four fields are carried over; MENUFrame has no others.
                GCSProtocol.gcsprotocol_menu_t m = (GCSProtocol.gcsprotocol_menu_t)res;
                cvm.menuFrame.Version = m.Version;
                cvm.menuFrame.BatteryAlarm = m.BatteryAlarm;
                cvm.menuFrame.DistanceAlarm = m.DistanceAlarm;
                cvm.menuFrame.AltitudeAlarm = m.AltitudeAlarm;
            }
            // Because res is passed by ref, the caller's variable is cleared whether or not a
            // branch matched, so passing that variable again copies nothing.
            res = null;
        }

        /// <summary>
        /// A command that sends token with its parameter as the message.
        /// </summary>
        internal static RelayCommand<object> Token(string token)
        {
            // keepTargetAlive true holds the lambda strongly, so the closure over token is not
            // lost to the weak reference RelayCommand would otherwise keep. No CanExecute is
            // given, so the command is always enabled. Send reaches only recipients registered for
            // message type object under the same token; with none registered, the call does
            // nothing. Example: Token("About").Execute(null) sends null under "About".
            return new RelayCommand<object>(p => Messenger.Default.Send<object>(p, token), true);
        }

        /// <summary>
        /// Every setter goes through ObservableObject.Set, which stores the value and raises
        /// PropertyChanged with the property's name only when the new value differs from the old.
        /// </summary>
        public class OSDFrame : ObservableObject
        {
            double jd, wd, altitude, heading, agld1, agld2, airSpeed, speed, distHome, powFlt, osdFlt, current, curmah, gpsPlus1, gpsPlus2;
            int numSV, mode, moldFilter, throOSD, wpID, wpTime, throTimeCnt;

            /// <summary>
            /// Set compares with the type's default equality. For doubles, writing NaN over NaN
            /// counts as unchanged and raises nothing, and so does writing 0.0 over -0.0.
            /// </summary>
            public double JD { get { return jd; } set { Set(ref jd, value); } }
            public double WD { get { return wd; } set { Set(ref wd, value); } }
            public double Altitude { get { return altitude; } set { Set(ref altitude, value); } }
            public double Heading { get { return heading; } set { Set(ref heading, value); } }
            public double Agld1 { get { return agld1; } set { Set(ref agld1, value); } }
            public double Agld2 { get { return agld2; } set { Set(ref agld2, value); } }
            public double AirSpeed { get { return airSpeed; } set { Set(ref airSpeed, value); } }
            public double Speed { get { return speed; } set { Set(ref speed, value); } }
            public double DistHome { get { return distHome; } set { Set(ref distHome, value); } }
            public double POWflt { get { return powFlt; } set { Set(ref powFlt, value); } }
            public double OSDflt { get { return osdFlt; } set { Set(ref osdFlt, value); } }
            public double Current { get { return current; } set { Set(ref current, value); } }
            public double Curmah { get { return curmah; } set { Set(ref curmah, value); } }
            public double GPSplus1 { get { return gpsPlus1; } set { Set(ref gpsPlus1, value); } }
            public double GPSplus2 { get { return gpsPlus2; } set { Set(ref gpsPlus2, value); } }
            public int NumSV { get { return numSV; } set { Set(ref numSV, value); } }
            public int Mode { get { return mode; } set { Set(ref mode, value); } }
            public int MoldFilter { get { return moldFilter; } set { Set(ref moldFilter, value); } }
            public int ThroOSD { get { return throOSD; } set { Set(ref throOSD, value); } }
            public int WPID { get { return wpID; } set { Set(ref wpID, value); } }
            public int WPTime { get { return wpTime; } set { Set(ref wpTime, value); } }
            public int ThroTimeCnt { get { return throTimeCnt; } set { Set(ref throTimeCnt, value); } }
        }

        public class MENUFrame : ObservableObject
        {
            int version;
            double batteryAlarm, distanceAlarm, altitudeAlarm;

            public int Version { get { return version; } set { Set(ref version, value); } }
            public double BatteryAlarm { get { return batteryAlarm; } set { Set(ref batteryAlarm, value); } }
            public double DistanceAlarm { get { return distanceAlarm; } set { Set(ref distanceAlarm, value); } }
            public double AltitudeAlarm { get { return altitudeAlarm; } set { Set(ref altitudeAlarm, value); } }
        }
    }
}
