namespace GalbeRio.Interfaces
{
    /// <summary>
    /// Keyboard helper.
    /// </summary>
    public interface IKeyboardHelper
    {
        /// <summary>
        /// Hides the keyboard.
        /// </summary>
        void HideKeyboard();
    }
}
