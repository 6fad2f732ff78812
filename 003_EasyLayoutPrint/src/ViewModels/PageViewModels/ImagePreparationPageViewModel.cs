/*
 * View model for the image preparation step; it only routes main model property changes to the
 * inherited handler.
 */
using Elp;

namespace EasyLayoutPrint.ViewModels.PageViewModels
{
    public class ImagePreparationPageViewModel : PageViewModelBase
    {
        public ImagePreparationPageViewModel(MainModel model) : base(model)
        {
            this.MainModel.PropertyChanged += OnPropertyChanged;
        }
    }
}
