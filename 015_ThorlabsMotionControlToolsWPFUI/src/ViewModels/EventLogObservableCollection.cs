/*
 * Holds the log items bound to a list, plus a CollectionViewSource over them. Every change is
 * routed through the application dispatcher, so the bound collection is changed on the UI thread.
 * Each method queues its change with BeginInvoke and returns at once, so a change is not visible
 * right after the call. The collection starts null, so SetCollection or the public setter must
 * supply one before the append, insert or remove methods run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;

namespace Thorlabs.MotionControl.Tools.WPF.UI.ViewModels
{
    public class EventLogObservableCollection : ObservableObject
    {
        ObservableCollection<EventLogDisplayItemViewModel> _errorDisplayItemCollection;
        CollectionViewSource _eventListView;

        public ObservableCollection<EventLogDisplayItemViewModel> ErrorDisplayItemCollection
        {
            get { return _errorDisplayItemCollection; }
            set
            {
                _errorDisplayItemCollection = value;
                RaisePropertyChanged(() => ErrorDisplayItemCollection);
            }
        }

        public void AppendEventLogItem(EventLogDisplayItemViewModel item)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ErrorDisplayItemCollection.Add(item);
            }), null);
        }

        public void InsertEventLogItem(int index, EventLogDisplayItemViewModel item)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The index is checked against the collection when the queued action runs, not at
                // the call.
                ErrorDisplayItemCollection.Insert(index, item);
            }), null);
        }

        public void RemoveEventLogItem(int index)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ErrorDisplayItemCollection.RemoveAt(index);
            }), null);
        }

        public void SetCollection(List<EventLogDisplayItemViewModel> collection)
        {
            // The copy is taken on the caller's thread, so later changes to the passed list do not
            // reach the display.
            var temp = new ObservableCollection<EventLogDisplayItemViewModel>(collection);
            Application.Current.Dispatcher.BeginInvoke(new Action(()=>
            {
                ErrorDisplayItemCollection = temp;
                EventListView = new CollectionViewSource { Source = ErrorDisplayItemCollection };
            }), null );
        }

        public CollectionViewSource EventListView
        {
            get { return _eventListView; }
            set
            {
                _eventListView = value;
                RaisePropertyChanged(() => EventListView);
            }
        }
    }
}
