using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The theater profile kept in the unit: the theater's name.
    /// </summary>
    [Serializable()]
    public class TheaterInfo : BindableObject
    {
        [NonSerialized()]
        private Auditorium _auditorium;
        private string _name;

        /// <summary>
        /// Until the unit has reported a name, the theater is named after the auditorium.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            if (_name == null)
                _name = auditorium.Name;
        }

        public void ExchangeDeviceParams(bool send)
        {
            string cmdString = "jsd100.sys.theater_name";
            if (send)
                cmdString += "\t" + _name;
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                _name = cmd.Result[0].Trim();
                RaisePropertyChanged("Name");
            }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
