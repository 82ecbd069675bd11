using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The groups auditoriums can be placed in; stored in JSDDataSource's file.
    /// </summary>
    [Serializable()]
    public class GroupCollection : ObservableCollection<Group>
    {
    }
}
