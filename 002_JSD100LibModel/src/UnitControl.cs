using System;
using System.Collections.Generic;

namespace JSD100Lib.Model
{
    /// <summary>
    /// What the unit reports about itself, read on connect, and the unit-wide controls.
    /// </summary>
    public class UnitControl : BindableObject
    {
        /// <summary>
        /// Default is a unit with no output board.
        /// </summary>
        public enum OutputBoards
        {
            Default = 0,
            Analog8,
            Analog16,
            AES_EBU,
            Iosono,
            CB4P8AX
        }

        public OutputBoards OutputBoard
        {
            get { throw new NotImplementedException(); }
        }

        public string OutputBoardName
        {
            get { throw new NotImplementedException(); }
        }

        public List<string> Version
        {
            get { throw new NotImplementedException(); }
        }

        public long MainPicVer
        {
            get { throw new NotImplementedException(); }
        }

        public int UnitChannels
        {
            get { throw new NotImplementedException(); }
        }

        public double MicGain
        {
            set { throw new NotImplementedException(); }
        }

        public bool Bypass
        {
            set { throw new NotImplementedException(); }
        }

        public void UpdateAutoEqEnable()
        {
            throw new NotImplementedException();
        }
    }
}
