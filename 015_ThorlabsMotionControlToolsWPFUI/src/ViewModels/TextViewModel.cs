/*
 * A display line with its own font weight and foreground brush, both notifying bindings when set.
 * CommonEventLogDisplayViewModel builds its dialog lines from these.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class TextViewModel : EventLogViewModelItem
    {
        private FontWeight _fontWeight;
        private Brush _color;

        /// <summary>
        /// All arguments but the text are optional, so new TextViewModel("x") yields black text
        /// with a default weight.
        /// </summary>
        public TextViewModel(string text, FontWeight fontWeight = default(FontWeight), Color color = default(Color))
        {
            TextItem = text;
            FontWeightItem = fontWeight;
            // Each item gets its own brush. A default Color has alpha zero, so text created
            // without a color uses black instead.
            ForeColor = new SolidColorBrush(color == default(Color) ? Colors.Black : color);
        }
        
        /// <summary>
        /// Setting ForeColor later replaces the brush with no black fallback.
        /// </summary>
        public Brush ForeColor
        {
            get { return _color; }
            set
            {
                _color = value;
                RaisePropertyChanged(()=>ForeColor);
            }
        }

        public FontWeight FontWeightItem
        {
            get { return _fontWeight; }
            set
            {
                _fontWeight = value;
                RaisePropertyChanged(() => FontWeightItem);
            }
        }
    }
}
