/*
 * Base class that gives view models the PropertyChanged event that data-binding code subscribes
 * to.
 */
using System.ComponentModel;

namespace ZendaRia.aa.model
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel()
        {
        }
    }
}
