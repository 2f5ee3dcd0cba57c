using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    /// <summary>
    /// Frame around one chat message, so platform renderers can draw its border separately.
    /// </summary>
    public class ChatMessageBorderedFrame : Frame
    {
        public ChatMessageBorderedFrame()
        {
        }
    }
}
