/*
 * Common base type that App's view-model factory casts resolved instances to.
 */
namespace ApplicationManager.Core
{
    class ViewModel : ObservableObject
    {
        public ViewModel()
        {
        }
    }
}
