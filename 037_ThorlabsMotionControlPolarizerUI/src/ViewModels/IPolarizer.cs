/*
 * Declares batch moves and homing by paddle, position and paddle-count queries, and a busy flag
 * with a change event.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.PolarizerCLI;
using Thorlabs.MotionControl.PolarizerUI.Model;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{
    public interface IPolarizer
    {

        void MoveToPositions(Dictionary<PolarizerPaddles, decimal> positions);

        void HomeAll(List<PolarizerPaddles> paddles);

        decimal Position(PolarizerPaddles paddle);

        int GetPaddleCount();
        bool IsModelBusy { get; }

        /// <summary>
        /// The handler receives a PolarizerModel, matching PolarizerModel.IsModelBusyChanged.
        /// </summary>
        event System.Action<PolarizerModel> IsModelBusyChanged;
    }
}
