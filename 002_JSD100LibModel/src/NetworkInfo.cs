using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The unit's network settings.
    /// </summary>
    public class NetworkInfo : BindableObject
    {
        private Auditorium _auditorium;

        public void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public void ExchangeDeviceParams(bool send)
        {
            throw new NotImplementedException();
        }
    }
}
