/*
 * Contract for two progress displays, major and minor. Each has a value, a range and a status
 * text, plus separate Visibility settings for its bar and its status.
 */
using System;

using System.Windows;

namespace Thorlabs.MotionControl.Tools.WPF.UI.Interfaces
{
    public interface IProgress
    {
        Visibility ShowMajorProgress { get; set; }
        Visibility ShowMinorProgress { get; set; }
        Visibility ShowMajorStatus { get; set; }
        Visibility ShowMinorStatus { get; set; }

        int MajorProgress { get; set; }
        int MinorProgress { get; set; }
        int MajorProgressRange { get; set; }
        int MinorProgressRange { get; set; }
        string MajorStatus { get; set; }
        string MinorStatus { get; set; }  
    }
}
