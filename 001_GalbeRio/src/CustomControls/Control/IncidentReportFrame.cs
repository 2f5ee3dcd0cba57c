using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Frame around each question of an incident report, so the platform can draw it with its own
    /// renderer.
    /// </summary>
    public class IncidentReportFrame : Frame
    {
    }
}
