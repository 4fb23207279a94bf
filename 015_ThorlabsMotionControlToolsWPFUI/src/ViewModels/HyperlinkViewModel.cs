/*
 * A display line pairing shown text with a separate link string. Both notify bindings on each set,
 * including the constructor's assignments.
 */
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class HyperlinkViewModel : EventLogViewModelItem
    {
        private string _linkItem;

        public HyperlinkViewModel(string text, string link)
        {
            TextItem = text;
            LinkItem = link;
        }
        
        public string LinkItem {
            get { return _linkItem; }
            set
            {
                _linkItem = value;
                RaisePropertyChanged(()=>LinkItem);
            }
        }
    }
}
