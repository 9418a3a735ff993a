using ApplicationManager.Core;

namespace ApplicationManager.MVVM.ViewModel
{
    /// <summary>
    /// The SystmOne login helper page has no content yet.
    /// </summary>
    internal class SystmOneLoginHelperViewModel : Core.ViewModel
    {
    }
}
