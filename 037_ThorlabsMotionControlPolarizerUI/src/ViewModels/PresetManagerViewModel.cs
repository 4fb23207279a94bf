/*
 * Builds and keeps the list of presets offered for a polarizer: four fixed entries, then one entry
 * per saved preset. The fixed entries are the last used position, Home, Loading and Mid Point, in
 * that order. The Update methods find these entries by their fixed type and pass new values to
 * them. The list is built once in the constructor; calling BuildPresetList again rebuilds it,
 * replacing Presets and raising its change event.
 */
using System.Collections.Generic;
using Thorlabs.MotionControl.PolarizerUI.Model;
using Thorlabs.MotionControl.Tools.Common;
using Thorlabs.MotionControl.Tools.WPF;

namespace Thorlabs.MotionControl.PolarizerUI.ViewModels
{

    /// <summary> A preset manager view model. </summary>
    public class PresetManagerViewModel : ObservableObject
    {
        #region Instance Variables

        private bool _isOpen;

        /// <summary> The Polarizer model. </summary>
        private IPolarizer _polarizerModel;

        /// <summary> List of presets. </summary>
        private List<PresetBaseViewModel> _presetBaseViewModels;

        /// <summary> Information describing the presets. </summary>
        private PolarizerPresets _presetsData;
        #endregion

        #region Constructor

        /// <summary> Initializes a new instance of the PresetManagerViewModel class. </summary>
        /// <param name="polarizerModel">   The Polarizer model. </param>
        /// <param name="presetsData">      Information describing the presets. </param>
        public PresetManagerViewModel(IPolarizer polarizerModel, PolarizerPresets presetsData)
        {
            _polarizerModel = polarizerModel;

            _presetsData = presetsData;
            // The list is built at once, so the model and presets data must be non-null when the
            // object is created.
            BuildPresetList();
        }

        #endregion

        #region IControlViewModel

        /// <summary> Gets or sets a value indicating whether this object is open. </summary>
        /// <value> true if this object is open, false if not. </value>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(() => IsOpen);
            }
        }
        #endregion

        #region Preset List

        /// <summary> Gets the presets. </summary>
        /// <value> The presets. </value>
        public List<PresetBaseViewModel> Presets
        {
            get { return _presetBaseViewModels; }
            set
            {
                // Bindings are notified only when the whole list is replaced, since a List raises
                // no events for changes to its contents.
                _presetBaseViewModels = value;
                RaisePropertyChanged(() => Presets);
            }
        }

        /// <summary> Builds the preset list. </summary>
        public void BuildPresetList()
        {
            // Each new fixed preset gets the paddle count read here. Home and Loading are created
            // with 0 as the last constructor argument, and Mid Point with 85.
            int paddleCount = _polarizerModel.GetPaddleCount();

            var list = new List<PresetBaseViewModel>();

            list.Add(new FixedPresetViewModel(_polarizerModel, _presetsData.LastPosition, FixedPresetViewModel.FixedPositionTypes.LastUsedPosition));
            list.Add(new FixedPresetViewModel(_polarizerModel, new PolarizerPreset(0, "Home", paddleCount, 0), FixedPresetViewModel.FixedPositionTypes.HomePositions));
            list.Add(new FixedPresetViewModel(_polarizerModel, new PolarizerPreset(0, "Loading", paddleCount, 0), FixedPresetViewModel.FixedPositionTypes.ZeroPositions));
            list.Add(new FixedPresetViewModel(_polarizerModel, new PolarizerPreset(0, "Mid Point", paddleCount, (decimal)85), FixedPresetViewModel.FixedPositionTypes.MidPointPositions));

            // Example: three saved presets give seven entries, with the saved ones after the fixed
            // ones in their stored order.
            foreach (var item in _presetsData.Presets)
            {
                list.Add(new PresetViewModel(_polarizerModel, item));
            }

            Presets = list;
        }

        public void UpdateHomePositions(decimal homePosition)
        {
            // Each Update method scans every entry and skips those that are not fixed presets or
            // are of another fixed type. BuildPresetList creates exactly one fixed entry per type,
            // so each call updates one entry.
            foreach (var preset in Presets)
            {
                var fixedPreset = preset as FixedPresetViewModel;
                if (fixedPreset != null && fixedPreset.FixedPositionType == FixedPresetViewModel.FixedPositionTypes.HomePositions)
                {
                    fixedPreset.UpdatePositions(homePosition);
                }
            }
        }

        internal void UpdateMidPoint(decimal position)
        {
            foreach (var preset in Presets)
            {
                var fixedPreset = preset as FixedPresetViewModel;
                if (fixedPreset != null && fixedPreset.FixedPositionType == FixedPresetViewModel.FixedPositionTypes.MidPointPositions)
                {
                    fixedPreset.UpdatePositions(position);
                }
            }
        }

        /// <summary>
        /// Passes one position for each of the three paddles to the last-used entry, while the
        /// overload below changes only the named paddle.
        /// </summary>
        public void UpdateLastPositions(decimal pos1, decimal pos2, decimal pos3)
        {
            foreach (var preset in Presets)
            {
                var fixedPreset = preset as FixedPresetViewModel;
                if (fixedPreset != null && fixedPreset.FixedPositionType == FixedPresetViewModel.FixedPositionTypes.LastUsedPosition)
                {
                    fixedPreset.UpdatePositions(pos1, pos2, pos3);
                }
            }
        }

        public void UpdateLastPositions(PolarizerCLI.PolarizerPaddles paddle, decimal position)
        {
            foreach (var preset in Presets)
            {
                var fixedPreset = preset as FixedPresetViewModel;
                if (fixedPreset != null && fixedPreset.FixedPositionType == FixedPresetViewModel.FixedPositionTypes.LastUsedPosition)
                {
                    fixedPreset.UpdatePositions(paddle, position);
                }
            }
        }

        #endregion
    }
}
