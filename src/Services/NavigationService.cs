using ApplicationManager.Core;
using System;

namespace ApplicationManager.Services
{
    /// <summary>
    /// Resolves the requested view model through the factory registered in App and shows it as
    /// the current view.
    /// </summary>
    class NavigationService : ObservableObject
    {
        private readonly Func<Type, ViewModel> _viewModelFactory;
        private ViewModel _currentView;

        public ViewModel CurrentView
        {
            get => _currentView;
            private set
            {
                _currentView = value;
                OnPropertyChanged();
            }
        }

        public NavigationService(Func<Type, ViewModel> viewModelFactory)
        {
            _viewModelFactory = viewModelFactory;
        }

        public void NavigateTo<TViewModel>() where TViewModel : ViewModel
        {
            CurrentView = _viewModelFactory(typeof(TViewModel));
        }
    }
}
