/*
 * Base for models that tell listeners when a property changes; RaisePropertyChanged does nothing
 * when no handler is attached.
 */
using System.ComponentModel;

namespace FirmwareUpgradeTool.Model
{
    public class NotifyPropertyChangedModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string key)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
        }
    }
}
