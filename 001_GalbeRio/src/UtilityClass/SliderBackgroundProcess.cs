namespace GalbeRio.UtilityClass
{
    /// <summary>
    /// Background process for shift slider and admin pin slider.
    /// </summary>
    public enum SliderBackgroundProcess
    {
        /// <summary>
        /// Members take the implicit values 0 to 5 in this order, so add new ones at the end.
        /// </summary>
        Patrols,
        TimeClock,
        FreshChat,
        PolicyDocument,
        WageAdvancement,
        OnBoarding,
    }
}
