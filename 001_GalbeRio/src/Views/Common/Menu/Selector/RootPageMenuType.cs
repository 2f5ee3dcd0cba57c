namespace GalbeRio.Views.Common.Menu.Selector
{
    /// <summary>
    /// Root page menu type.
    /// </summary>
    public enum RootPageMenuType
    {
        /// <summary>
        /// Grid is 0 and is the template kind for an unset value.
        /// </summary>
        Grid,
        MenuItem,
        Separator,
		NotAvailable
    }
}
