using System;
using System.Drawing;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One auditorium and the unit in it: its connection, the unit's controls and its
    /// configuration.
    /// </summary>
    [Serializable()]
    public class Auditorium : BindableObject
    {
        private string _name;
        private Group _group;
        private Connection _connection;
        [NonSerialized()]
        private Config _config;
        [NonSerialized()]
        private UnitControl _unitControl;

        public Auditorium(string name)
        {
            _name = name;
        }

        public void ShowStatusMessage(string message, Bitmap icon, int displayTime)
        {
            throw new NotImplementedException();
        }

        public void ShowStatusMessage(string message, Icon icon, int displayTime)
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public Group Group
        {
            get { return _group; }
            set
            {
                if (value != _group)
                {
                    _group = value;
                    RaisePropertyChanged("Group");
                }
            }
        }

        public Config Config
        {
            get { return _config; }
            set
            {
                if (value != _config)
                {
                    _config = value;
                    RaisePropertyChanged("Config");
                }
            }
        }

        public Connection Connection
        {
            get { return _connection; }
        }

        public UnitControl UnitControl
        {
            get { return _unitControl; }
        }

        public int MessageDisplayTime
        {
            get { throw new NotImplementedException(); }
        }
    }
}
