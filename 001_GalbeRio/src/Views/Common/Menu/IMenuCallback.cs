namespace GalbeRio.Views.Common.Menu
{
    /// <summary>
    /// Menu call back.
    /// </summary>
    public interface IMenuCallback
    {
        /// <summary>
        /// Reload UI element.
        /// </summary>
        void Reload();
    }
}
