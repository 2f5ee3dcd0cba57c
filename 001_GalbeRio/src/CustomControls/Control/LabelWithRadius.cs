using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Label whose background the platform renderer draws with rounded corners.
    /// </summary>
    public class LabelWithRadius : Label
    {
    }
}
