using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ApplicationManager.Core
{
    /// <summary>
    /// Base for bindable classes; the caller's member name is used when no name is given.
    /// </summary>
    class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
