namespace Thorlabs.MotionControl.DataLogger.Graphing.Views.GDI
{
    /// <summary>
    /// Options for how the x and y axes are to be drawn
    /// </summary>
    [System.Flags]
    public enum ShowAxisOptions
    {
        /// <summary>
        /// axis title is drawn
        /// </summary>
        ShowTitle  = 0x001,
        /// <summary>
        /// axes will contain 2 labels
        /// </summary>
        ShowLabel2 = 0x010,
        /// <summary>
        /// axes will contain 5 labels
        /// </summary>
        ShowLabel5 = 0x020,
        /// <summary>
        /// Alias for option
        /// </summary>
        TitleOnly  = ShowTitle,
        /// <summary>
        /// Alias for option
        /// </summary>
        Label2Only = ShowLabel2,
        /// <summary>
        /// Alias for option
        /// </summary>
        Label5Only = ShowLabel5,
        /// <summary>
        /// Alias for option
        /// </summary>
        Label2AndTitle = ShowTitle | ShowLabel2,
        /// <summary>
        /// Alias for option
        /// </summary>
        Label5AndTitle = ShowTitle | ShowLabel5
    };
}
