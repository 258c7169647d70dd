using GCS.GCSBase;
using GCS.GCS;
using GCS.InputData;

namespace GCS.UI.Controllers
{
    /// <summary>
    /// The handler receives the controller whose state changed, so one handler can serve several
    /// controllers.
    /// </summary>
    public delegate void ChangedEventHandler(GCSController gcsController);
}

namespace GCS.UI.Controllers
{
    /// <summary>
    /// Holds a learner for the views and tells them when its grammar changed.
    /// </summary>
    public class GCSController
    {
        private global::GCS.GCS.GCSBase gcs;

        public event ChangedEventHandler OnChanged;

        public GCSController(global::GCS.GCS.GCSBase gcs)
        {
            this.gcs = gcs;
        }

        public global::GCS.GCS.GCSBase getGCS()
        {
            return gcs;
        }

        /// <summary>
        /// The learner's own settings; updateWorkingSettings copies them into its working copy.
        /// </summary>
        public Settings getSettings()
        {
            return gcs.getMySettings();
        }

        public void grammarModified()
        {
            if (OnChanged != null)
                OnChanged(this);
        }
    }
}
