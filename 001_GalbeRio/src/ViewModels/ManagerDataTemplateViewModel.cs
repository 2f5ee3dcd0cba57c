namespace GalbeRio.ViewModels
{
    /// <summary>
    /// One manager row in the manager picker; IsSelected drives the row's check image.
    /// </summary>
    public class ManagerDataTemplateViewModel : BaseViewModel
    {
        bool _isSelected;

        public int ID { get; set; }

        public string ManagerName { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
