using System;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Sends dispatched commands to their units and hands the replies back to them.
    /// </summary>
    internal class JSDIOCP
    {
        public void DispatchJSDCommand(JSDCommand cmd)
        {
            throw new NotImplementedException();
        }

        public void Destroy()
        {
            throw new NotImplementedException();
        }
    }
}
