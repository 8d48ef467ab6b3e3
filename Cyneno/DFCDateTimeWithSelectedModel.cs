/*
 * Stores a date with a selected flag and raises PropertyChanged only when one of the two values
 * really changes.
 */
using System;
using System.ComponentModel;

namespace Cyneno
{
    public class DFCDateTimeWithSelectedModel : INotifyPropertyChanged
    {
        DateTime _date;
        bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Date
        {
            get
            {
                return _date;
            }

            set
            {
                // DateTime equality compares ticks only, so a value that differs only in Kind
                // counts as unchanged: it is not stored and no event fires.
                if (_date == value)
                {
                    return;
                }
                _date = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Date"));
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                if (_selected == value)
                {
                    return;
                }
                _selected = value;
                // The event names must match the property names exactly, or listeners that filter
                // by name will miss the change.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Selected"));
            }
        }
    }
}
