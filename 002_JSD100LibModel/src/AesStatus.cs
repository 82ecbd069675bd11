namespace JSD100Lib.Model
{
    /// <summary>
    /// One status line of an AES input, as the unit reports it.
    /// </summary>
    public class AesStatus
    {
        private readonly string _status;

        public AesStatus(string status)
        {
            _status = status;
        }

        public string Status
        {
            get { return _status; }
        }
    }
}
