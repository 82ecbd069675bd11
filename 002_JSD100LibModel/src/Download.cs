using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// A firmware update of one of the unit's devices.
    /// </summary>
    public class Download : BindableObject
    {
        public string TargetDevice
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool DownloadConnectionStatus
        {
            get { throw new NotImplementedException(); }
        }

        public void Load(string fileName)
        {
            throw new NotImplementedException();
        }
    }
}
