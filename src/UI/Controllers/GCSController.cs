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
