namespace GalbeRio.Interfaces
{
    using System;

    /// <summary>
    /// Keyboard notification provider.
    /// </summary>
    public interface IKeyboardNotificationProvider
    {
        /// <summary>
        /// Occurs when keyboard opening is triggered.
        /// </summary>
        event EventHandler KeyboardStateReceived;

        /// <summary>
        /// Initialize the provider.
        /// </summary>
        void Initialize();
    }
}
