using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The auditoriums shown in the program. Not serialized: JSDDataSource stores them as a list
    /// and adds them back after loading.
    /// </summary>
    public class AuditoriumCollection : ObservableCollection<Auditorium>
    {
        /// <summary>
        /// The collection's default view, the same instance on every call, so grouping set on it
        /// stays.
        /// </summary>
        public ICollectionView DefaultView
        {
            get { return CollectionViewSource.GetDefaultView(this); }
        }

        /// <summary>
        /// Builds the first-run layout: one auditorium, placed in the given group.
        /// </summary>
        public void CreateDefault(Group group)
        {
            Auditorium auditorium = new Auditorium("Auditorium 1");
            auditorium.Group = group;
            Add(auditorium);
        }
    }
}
