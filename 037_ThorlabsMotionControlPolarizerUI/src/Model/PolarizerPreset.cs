/*
 * Holds one named set of paddle positions, with -1 marking a paddle as not set. It reads and
 * writes them as Paddle1 and Paddle2 attributes of an XML element, plus Paddle3 only when
 * PaddleCount is 3. CanApply and PositionsStr treat any negative position as unset.
 */
using System.Xml;
using Thorlabs.MotionControl.Tools.Common;

namespace Thorlabs.MotionControl.PolarizerUI.Model
{
    public class PolarizerPreset
    {
        /// <summary>
        /// All three positions stay at the unset value.
        /// </summary>
        public PolarizerPreset(int presetId, string name, int paddleCount)
        {
            this.PresetId = presetId;
            this.PaddleCount = paddleCount;
            this.PresetName = name;
        }

        public PolarizerPreset(int presetId, string name, int paddleCount, decimal pos1, decimal pos2, decimal pos3)
        {
            this.PresetId = presetId;
            this.PaddleCount = paddleCount;
            this.PresetName = name;
            this.Paddle1 = pos1;
            this.Paddle2 = pos2;
            this.Paddle3 = pos3;
        }

        /// <summary>
        /// Copies the one position to all three paddles.
        /// </summary>
        public PolarizerPreset(int presetId, string name, int paddleCount, decimal pos)
        {
            this.PresetId = presetId;
            this.PaddleCount = paddleCount;
            this.PresetName = name;
            this.Paddle1 = pos;
            this.Paddle2 = pos;
            this.Paddle3 = pos;
        }

        private const decimal PaddlePositionUnset = decimal.MinusOne;

        public decimal Paddle1 { get; set; } = PaddlePositionUnset;
        public decimal Paddle2 { get; set; } = PaddlePositionUnset;
        public decimal Paddle3 { get; set; } = PaddlePositionUnset;

        /// <summary>
        /// With PaddleCount 2, Paddle3 is ignored: positions 10, 20 and -1 give true, while with
        /// PaddleCount 3 the same positions give false. Any other count needs all three set.
        /// </summary>
        public bool CanApply => (Paddle1 >= 0) && (Paddle2 >= 0) && (PaddleCount == 2 || Paddle3 >= 0);

        public int PresetId { get; private set; }
        public int PaddleCount { get; private set; }

        /// <summary>
        /// N1 gives one decimal place in the current culture, so two paddles at 45 and 12.34 show
        /// as "45.0, 12.3".
        /// </summary>
        public string PositionsStr => CanApply ? 
            (PaddleCount == 2 ? 
                              $"{Paddle1:N1}, {Paddle2:N1}" : 
                              $"{Paddle1:N1}, {Paddle2:N1}, {Paddle3:N1}") : 
            "Not set";
        public string PresetName { get; private set; }

        /// <summary>
        /// An untouched preset named Preset1 prints as "Preset1 - Not set".
        /// </summary>
        public override string ToString()
        {
            return PresetName + " - " + PositionsStr;
        }

        #region XML Content
        /// <summary>
        /// A missing attribute resets that paddle to unset rather than keeping the old value.
        /// Paddle3 is left as it was unless PaddleCount is 3, and a null element changes nothing.
        /// </summary>
        public void Load(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                if (XmlUtilities.ReadAttribute(xmlElement, "Paddle1", out decimal pos))
                {
                    Paddle1 = pos;
                }
                else
                {
                    Paddle1 = PaddlePositionUnset;
                }

                if (XmlUtilities.ReadAttribute(xmlElement, "Paddle2", out pos))
                {
                    Paddle2 = pos;
                }
                else
                {
                    Paddle2 = PaddlePositionUnset;
                }

                if (PaddleCount == 3)
                {
                    if (XmlUtilities.ReadAttribute(xmlElement, "Paddle3", out pos))
                    {
                        Paddle3 = pos;
                    }
                    else
                    {
                        Paddle3 = PaddlePositionUnset;
                    }
                }
            }
        }

        /// <summary>
        /// Values are written with culture-dependent decimal.ToString(), and unset paddles are
        /// written as -1.
        /// </summary>
        public void Save(XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                XmlUtilities.WriteAttribute(xmlElement, "Paddle1", Paddle1.ToString());
                XmlUtilities.WriteAttribute(xmlElement, "Paddle2", Paddle2.ToString());

                if (PaddleCount == 3)
                {
                    XmlUtilities.WriteAttribute(xmlElement, "Paddle3", Paddle3.ToString());
                }
            }
        }
        #endregion
    }
}
