/*
 * Shows Path in a TextBlock, shortening the directory part from its end and placing "...\" before
 * the file name until the measured text fits the parent's ActualWidth. The file name itself is
 * never shortened. Text is recomputed on Loaded, whenever the parent resizes, and when Path
 * changes after Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Controls
{
    public class TrimmedPathTextBlock : TextBlock, System.ComponentModel.INotifyPropertyChanged
    {       
        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string),
                typeof(TrimmedPathTextBlock), new UIPropertyMetadata("",
                     (sender, e) =>
                     {
                         var o = sender as TrimmedPathTextBlock;
                         if (o != null && o._container != null)
                         {
                             o.Text = o.GetTrimmedPath(o._container.ActualWidth);
                         }
                     }));

        /// <summary>
        /// The logical parent whose ActualWidth gives the available space; set in Loaded, and until
        /// then Path changes leave Text untouched.
        /// </summary>
        private FrameworkElement _container;

        public TrimmedPathTextBlock()
        {
            this.Loaded += TrimmedPathTextBlock_Loaded;
        }

        /// <summary>
        /// Throws when there is no logical parent, and the cast also requires that parent to be a
        /// FrameworkElement; then it follows the parent's size changes and sets the first trimmed
        /// text.
        /// </summary>
        void TrimmedPathTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Parent == null)
                throw new InvalidOperationException("TrimmedPathTextBlock must have a container such as a Grid.");

            _container = (FrameworkElement)this.Parent;
            _container.SizeChanged +=  new SizeChangedEventHandler(container_SizeChanged);
            this.Text = GetTrimmedPath(_container.ActualWidth);
        }

        void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
            this.Text = GetTrimmedPath(_container.ActualWidth);
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        private string GetTrimmedPath(double width)
        {
            try
            {
                string originalStr = System.IO.Path.GetFileName(Path);
                string directoryPath = System.IO.Path.GetDirectoryName(Path);
                bool fits = false;
                bool hasTrimmed = false;

                // Get a Typeface from the FontFamily.
                ICollection<Typeface> typefaces = this.FontFamily.GetTypefaces();

                // Select the typeface matching the font weight, or else the first one.
                Typeface typeface = typefaces.FirstOrDefault(f => f.Weight == this.FontWeight) ?? typefaces.First();

                // Each pass measures directory + "...\" + file name and, while that does not fit,
                // drops one trailing character of the directory. Example: C:\logs\run with a.txt
                // tries C:\logs\run...\a.txt, then C:\logs\ru...\a.txt; an emptied directory gives
                // ...\a.txt.
                do
                {
                    FormattedText testWidth =
                    new FormattedText((directoryPath + "...\\" + originalStr),
                                      System.Globalization.CultureInfo.CurrentCulture,
                                      FlowDirection.LeftToRight,
                                      typeface, this.FontSize,
                                      this.Foreground);
                    // Only text strictly narrower than the container counts as fitting.
                    fits = testWidth.Width < width;
                    if (!fits) //if the width is larger than the receiving element.
                    {
                        hasTrimmed = true;
                        directoryPath = directoryPath.Substring(0, directoryPath.Length - 1);
                        if (directoryPath.Length == 0)
                        {
                           return "...\\" + originalStr;
                        }
                    }
                }
                while (fits == false) ;
                // The first measurement already includes the ellipsis, so Path is shown whole only
                // when that slightly longer form fits.
                if (!hasTrimmed)
                    return Path;
                return directoryPath + "...\\" + originalStr;
            }
            catch { }
            return Path;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name when a handler is attached.
        /// </summary>
        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
