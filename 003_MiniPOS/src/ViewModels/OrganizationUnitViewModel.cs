using MiniPOS.ViewModels.Base;

namespace MiniPOS.ViewModels
{
    /// <summary>
    /// Id and name pair for an organization unit; no change notification is raised.
    /// </summary>
    public class OrganizationUnitViewModel : ViewModelBase
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
