using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace JSD100
{
    /// <summary>
    /// One choice of an open-file dialog's filter: the text shown and the file extension it lists.
    /// </summary>
    public class FilterEntry
    {
        private readonly string _display;
        private readonly string _extension;

        public FilterEntry(string display, string extension)
        {
            _display = display;
            _extension = extension;
        }

        /// <summary>
        /// The entry in OpenFileDialog's filter form, e.g. "Firmware|*.hex".
        /// </summary>
        public override string ToString()
        {
            return _display + "|*." + _extension;
        }
    }

    /// <summary>
    /// An open-file dialog, modal to its owner window.
    /// </summary>
    public class CommonDialog
    {
        private readonly List<FilterEntry> _filter = new List<FilterEntry>();
        private string _defaultExtension;
        private string _fileName;

        public List<FilterEntry> Filter
        {
            get { return _filter; }
        }

        public string DefaultExtension
        {
            get { return _defaultExtension; }
            set { _defaultExtension = value; }
        }

        /// <summary>
        /// Full path of the file chosen by the last ShowOpen.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// True when the user chose a file, false when the dialog was cancelled.
        /// </summary>
        public bool ShowOpen(Window owner)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = String.Join("|", _filter);
            dlg.DefaultExt = _defaultExtension;
            if (dlg.ShowDialog(owner) != true)
                return false;
            _fileName = dlg.FileName;
            return true;
        }
    }
}
