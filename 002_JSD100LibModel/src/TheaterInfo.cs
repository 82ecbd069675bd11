using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The theater profile kept in the unit.
    /// </summary>
    [Serializable()]
    public class TheaterInfo : BindableObject
    {
        [NonSerialized()]
        private Auditorium _auditorium;

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public void ExchangeDeviceParams(bool send)
        {
            throw new NotImplementedException();
        }
    }
}
