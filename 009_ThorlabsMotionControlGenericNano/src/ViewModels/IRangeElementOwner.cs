namespace Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels
{
    using Thorlabs.MotionControl.GenericNanoTrakUI.ViewModels.Graphics;

    using static Thorlabs.MotionControl.GenericNanoTrakCLI.TIARangeParameters;

    /// <summary>
    /// This indicates it is an object can recive range change notifications.
    /// </summary>
    public interface IRangeElementOwner
    {
        /// <summary>
        /// This method is called by an association RangeElementViewModel object.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="setValue">If true, the STATE of the current selected item in the view is changed to reflect the state reported by the controller.
        /// Otherwise the selected item will not change state.
        /// </param>
        void SetSelectedItem(TIARange range, bool setValue);
    }
}
