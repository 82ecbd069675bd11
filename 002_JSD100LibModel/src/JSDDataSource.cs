/*
 * Keeps the application's single data source. A static constructor loads it from a binary file
 * under local application data and replaces any timeout, retry count or poll interval below 1 with
 * a fallback. It then starts net and USB discovery on the instance's device lists. Auditoriums,
 * groups and the device settings are the saved state. Before saving, the auditorium collection is
 * copied into a serializable list; after loading, that list is moved back into the collection and
 * dropped. Each device setting setter copies a changed value to every device of that transport.
 * Group is an editable group record that keeps a cached copy so edits can be cancelled.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

//for unhandled exceptions.(serialization/deserialization, IO.)
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows;
using System.Threading;
using System.Reflection;
using JSD100Lib.WinUsb_API;
using JSD100Lib.Model;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    [Serializable()]
    public class JSDDataSource : BindableObject
    {
        #region Non-Serialized

        /// <summary>
        /// Captured at load from the thread that runs the static constructor. LogSystemMessage
        /// posts through it.
        /// </summary>
        [NonSerialized]
        private SynchronizationContext _syncContext;

        /// <summary>
        /// Not serialized; rebuilt from _serializedAuditoriums after loading, or filled with
        /// defaults on first run.
        /// </summary>
        [NonSerialized]
        private AuditoriumCollection _auditoriums;

        [NonSerialized]
        private ObservableCollection<UsbDevice> _usbDeviceList;

        [NonSerialized]
        private ObservableCollection<string> _systemLog;

        /// <summary>
        /// Shared by Load and Save; Save also passes it to SaveFile.
        /// </summary>
        [NonSerialized]
        private static readonly BinaryFormatter _serializer;

        [NonSerialized]
        private static readonly JSDIOCP _jsdIOCP;

        /// <summary>
        /// Stays null if its constructor throws; every use checks for that.
        /// </summary>
        [NonSerialized]
        private static readonly NetDeviceDiscovery _netDeviceDiscoverer;

        [NonSerialized]
        private static readonly UsbDeviceDiscovery _usbDeviceDiscoverer;

        #endregion

        /// <summary>
        /// Set once in the static constructor and created on disk there if missing.
        /// </summary>
        internal static string DataStorageDirectory;
        private static readonly string DataFilePath;
        /// <summary>
        /// Assigned only by the static constructor from Load, and never null afterwards.
        /// </summary>
        private static JSDDataSource instance;

        /// <summary>
        /// Filled by PrepareForSerialization just before writing, and set to null by
        /// InitializeAfterDeserialization after reading.
        /// </summary>
        private List<Auditorium> _serializedAuditoriums;
        private bool _enableGrouping;
        private GroupCollection _groups;

        private ObservableCollection<NetDevice> _netDeviceList;
        private int _netDeviceReadTimeout;
        private int _netDeviceWriteTimeout;
        private int _netDeviceRetry;
        private int _netStatusPollInterval;
        private int _netLevelPollInterval;

        private ObservableCollection<SerialDevice> _serialDeviceList;
        private int _serialDeviceReadTimeout;
        private int _serialDeviceWriteTimeout;
        private int _serialDeviceRetry;
        private int _serialStatusPollInterval;
        private int _serialLevelPollInterval;

        private int _usbDeviceReadTimeout;
        private int _usbDeviceWriteTimeout;
        private int _usbDeviceRetry;
        private int _usbStatusPollInterval;
        private int _usbLevelPollInterval;

        #region Constructors (including private ones)

        /// <summary>
        /// Runs once, before the class is first used. Order matters: the serializer and paths must
        /// exist before Load, and Instance must be assigned before the fallbacks and discoverers
        /// use it.
        /// </summary>
        static JSDDataSource()
        {
            _serializer = new BinaryFormatter();
            DataStorageDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JSD100");
            if (!Directory.Exists(DataStorageDirectory))
            {
                Directory.CreateDirectory(DataStorageDirectory);
            }
            // Load reads from this file and Save replaces it.
            DataFilePath = Path.Combine(DataStorageDirectory, "JSD100_030203.ds");
            instance = Load();
            _jsdIOCP = new JSDIOCP();

            // Any value below 1 is replaced, and a new object leaves every int at 0, so these
            // fallbacks apply on first run and to bad saved values. For example, a saved net read
            // timeout of 0 becomes 800. Each assignment goes through the setter, which also pushes
            // the value to any device already in that list.
            if (Instance.NetDeviceReadTimeout < 1)
                Instance.NetDeviceReadTimeout = 800;
            if (Instance.NetDeviceWriteTimeout < 1)
                Instance.NetDeviceWriteTimeout = 500;
            if (Instance.NetDeviceRetry < 1)
                Instance.NetDeviceRetry = 3;
            if (Instance.NetStatusPollInterval < 1)
                Instance.NetStatusPollInterval = 2000;
            if (Instance.NetLevelPollInterval < 1)
                Instance.NetLevelPollInterval = 250;

            if (Instance.UsbDeviceReadTimeout < 1)
                Instance.UsbDeviceReadTimeout = 900;
            if (Instance.UsbDeviceWriteTimeout < 1)
                Instance.UsbDeviceWriteTimeout = 500;
            if (Instance.UsbDeviceRetry < 1)
                Instance.UsbDeviceRetry = 3;
            if (Instance.UsbStatusPollInterval < 1)
                Instance.UsbStatusPollInterval = 2000;
            if (Instance.UsbLevelPollInterval < 1)
                Instance.UsbLevelPollInterval = 250;

            // The first serial setter to run builds SerialDevices from the COM ports. Devices are
            // created with whatever the other serial settings hold at that moment, and the later
            // setters here then update them.
            if (Instance.SerialDeviceReadTimeout < 1)
                Instance.SerialDeviceReadTimeout = 900;
            if (Instance.SerialDeviceWriteTimeout < 1)
                Instance.SerialDeviceWriteTimeout = 500;
            if (Instance.SerialDeviceRetry < 1)
                Instance.SerialDeviceRetry = 3;
            if (Instance.SerialStatusPollInterval < 1)
                Instance.SerialStatusPollInterval = 2000;
            if (Instance.SerialLevelPollInterval < 1)
                Instance.SerialLevelPollInterval = 250;

            // A failing discoverer is logged and left null, so startup continues; Destroy,
            // RefreshNetDevices and RefreshUsbDevices check for null.
            try
            {
                _netDeviceDiscoverer = new NetDeviceDiscovery(Instance.NetDeviceList);
            }
            catch (Exception ex)
            {
                Instance.LogException(ex);
            }
            try
            {
                _usbDeviceDiscoverer = new UsbDeviceDiscovery(Instance.UsbDeviceList);
            }
            catch (Exception ex)
            {
                Instance.LogException(ex);
            }
        }

        /// <summary>
        /// Private, so instances come only from Load, either through deserialization or through the
        /// fallback.
        /// </summary>
        private JSDDataSource()
        {
        }

        /// <summary>
        /// Stops each discoverer that was created, then the shared JSDIOCP.
        /// </summary>
        public void Destroy()
        {
            if (_netDeviceDiscoverer != null)
                _netDeviceDiscoverer.Destroy();
            if (_usbDeviceDiscoverer != null)
                _usbDeviceDiscoverer.Destroy();
            _jsdIOCP.Destroy();
        }

        public static JSDDataSource Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Errors are reported in a message box instead of being thrown, so the caller cannot tell
        /// whether the save succeeded.
        /// </summary>
        public void Save()
        {
            try
            {
                PrepareForSerialization();
                SaveFile(DataFilePath, _serializer, this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resources.ErrorMsg_CouldNotSave, ex.Message), Resources.ErrorTitle_CouldNotSave, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// The old file is replaced only once the new one is written, so a failed save keeps it.
        /// </summary>
        internal static void SaveFile(string filepath, BinaryFormatter serializer, object graph)
        {
            // FileMode.Create also overwrites any .tmp left by an earlier failed save.
            using (FileStream stream = new FileStream(filepath + ".tmp", FileMode.Create))
            {
                serializer.Serialize(stream, graph);
            }
            // File.Move throws if the target exists, hence the delete first. Between Delete and
            // Move, only the .tmp copy exists on disk.
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            File.Move(filepath + ".tmp", filepath);
        }

        /// <summary>
        /// Snapshots the current auditoriums into a plain list, because the collection field itself
        /// is NonSerialized.
        /// </summary>
        private void PrepareForSerialization()
        {
            _serializedAuditoriums = new List<Auditorium>(_auditoriums);
        }

        /// <summary>
        /// Any read failure discards the file's contents and starts fresh. The notice is posted to
        /// the current synchronization context, so it shows once that context processes messages,
        /// and it is skipped when there is none. A file that holds some other type also yields null
        /// through as, and a new instance is created without any notice.
        /// </summary>
        private static JSDDataSource Load()
        {
            JSDDataSource dataSource = null;
            try
            {
                if (File.Exists(DataFilePath))
                {
                    using (FileStream stream = new FileStream(DataFilePath, FileMode.Open))
                    {
                        dataSource = _serializer.Deserialize(stream) as JSDDataSource;
                    }
                }
            }
            catch (Exception)
            {
                SynchronizationContext context = SynchronizationContext.Current;
                if (context != null)
                {
                    context.Post(state =>
                    {
                        MessageBox.Show(Resources.ErrorMsg_SavedSettingsErased, Resources.ErrorTitle_SavedSettingsErased, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }, null);
                }
            }
            if (dataSource == null)
            {
                dataSource = new JSDDataSource();
            }
            // Null if the loading thread has no context; LogSystemMessage needs it to be non-null.
            dataSource._syncContext = SynchronizationContext.Current;
            dataSource.InitializeAfterDeserialization();
            return dataSource;
        }

        /// <summary>
        /// An empty or missing saved list counts as a first run: a new group collection containing
        /// the overview group, grouping turned on, and default auditoriums placed in that group.
        /// Otherwise the saved auditoriums are added back, and _groups and _enableGrouping keep the
        /// values read from the file.
        /// </summary>
        private void InitializeAfterDeserialization()
        {
            if (_serializedAuditoriums == null || _serializedAuditoriums.Count == 0)
            {
                _groups = new GroupCollection();
                Group overviewGroup = Group.CreateOverviewGroup();
                _groups.Add(overviewGroup);
                _enableGrouping = true;
                Auditoriums.CreateDefault(overviewGroup);
            }
            else
            {
                _serializedAuditoriums.ForEach(auditorium => Auditoriums.Add(auditorium));
            }
            ApplyGrouping(_enableGrouping);
            // The log is not saved, so every load starts with an empty one.
            _systemLog = new ObservableCollection<string>();
            // Dropping the list leaves the collection as the only holder of the auditoriums until
            // the next save.
            _serializedAuditoriums = null;
        }

        #endregion

        #region System Log

        /// <summary>
        /// Posts the add to the captured context, so the ObservableCollection changes on that
        /// context's thread whatever thread calls this. The message therefore appears
        /// asynchronously, after this method has returned.
        /// </summary>
        public void LogSystemMessage(string message)
        {
            Instance.SyncContext.Post(state =>
            {
                _systemLog.Add(message);
            }, null);
        }

        /// <summary>
        /// Only the exception's message is logged; the type and stack trace are not.
        /// </summary>
        public void LogException(Exception ex)
        {
            LogSystemMessage(ex.Message);
        }

        public ObservableCollection<string> SystemLog
        {
            get
            {
                return _systemLog;
            }
        }

        /// <summary>
        /// Unlike logging, clearing runs directly on the calling thread.
        /// </summary>
        public void ClearSystemLog()
        {
            if (_systemLog != null)
                _systemLog.Clear();
        }

        #endregion

        #region Net Devices

        /// <summary>
        /// Does nothing when the discoverer failed to start. The true argument is passed straight
        /// to the discoverer.
        /// </summary>
        public void RefreshNetDevices()
        {
            if (_netDeviceDiscoverer != null)
                _netDeviceDiscoverer.AutoDetectNetDevices(true);
        }

        /// <summary>
        /// Created on first read. The discoverer holds this same instance, so the field must not be
        /// replaced with a new collection.
        /// </summary>
        public ObservableCollection<NetDevice> NetDeviceList
        {
            get
            {
                return _netDeviceList ?? (_netDeviceList = new ObservableCollection<NetDevice>());
            }
        }

        /// <summary>
        /// Same pattern for all net settings: the value is stored and copied to each device now in
        /// NetDeviceList only when it changes. Values below 1 are accepted here; only the static
        /// constructor replaces them.
        /// </summary>
        public int NetDeviceReadTimeout
        {
            get
            {
                return _netDeviceReadTimeout;
            }
            set
            {
                if (_netDeviceReadTimeout != value)
                {
                    _netDeviceReadTimeout = value;
                    foreach (NetDevice device in Instance.NetDeviceList)
                        device.ReadTimeout = value;
                }
            }
        }

        public int NetDeviceWriteTimeout
        {
            get
            {
                return _netDeviceWriteTimeout;
            }
            set
            {
                if (_netDeviceWriteTimeout != value)
                {
                    _netDeviceWriteTimeout = value;
                    foreach (NetDevice device in Instance.NetDeviceList)
                        device.WriteTimeout = value;
                }
            }
        }

        public int NetDeviceRetry
        {
            get
            {
                return _netDeviceRetry;
            }
            set
            {
                if (_netDeviceRetry != value)
                {
                    _netDeviceRetry = value;
                    foreach (NetDevice device in Instance.NetDeviceList)
                        device.RetryCount = value;
                }
            }
        }

        public int NetStatusPollInterval
        {
            get
            {
                return _netStatusPollInterval;
            }
            set
            {
                if (_netStatusPollInterval != value)
                {
                    _netStatusPollInterval = value;
                    foreach (NetDevice device in Instance.NetDeviceList)
                        device.StatusPollInterval = value;
                }
            }
        }

        public int NetLevelPollInterval
        {
            get
            {
                return _netLevelPollInterval;
            }
            set
            {
                if (_netLevelPollInterval != value)
                {
                    _netLevelPollInterval = value;
                    foreach (NetDevice device in Instance.NetDeviceList)
                        device.LevelPollInterval = value;
                }
            }
        }

        #endregion

        #region Usb Devices

        /// <summary>
        /// Does nothing when USB discovery failed to start.
        /// </summary>
        public void RefreshUsbDevices()
        {
            if (_usbDeviceDiscoverer != null)
                _usbDeviceDiscoverer.refreshUsbDeviceList();
        }

        /// <summary>
        /// Created on first read and shared with the USB discoverer, like NetDeviceList.
        /// </summary>
        public ObservableCollection<UsbDevice> UsbDeviceList
        {
            get
            {
                return _usbDeviceList ?? (_usbDeviceList = new ObservableCollection<UsbDevice>());
            }
        }

        /// <summary>
        /// USB settings follow the net pattern and change only the devices currently in
        /// UsbDeviceList.
        /// </summary>
        public int UsbDeviceReadTimeout
        {
            get
            {
                return _usbDeviceReadTimeout;
            }
            set
            {
                if (_usbDeviceReadTimeout != value)
                {
                    _usbDeviceReadTimeout = value;
                    foreach (UsbDevice device in Instance.UsbDeviceList)
                        device.ReadTimeout = value;
                }
            }
        }

        public int UsbDeviceWriteTimeout
        {
            get
            {
                return _usbDeviceWriteTimeout;
            }
            set
            {
                if (_usbDeviceWriteTimeout != value)
                {
                    _usbDeviceWriteTimeout = value;
                    foreach (UsbDevice device in Instance.UsbDeviceList)
                        device.WriteTimeout = value;
                }
            }
        }

        public int UsbDeviceRetry
        {
            get
            {
                return _usbDeviceRetry;
            }
            set
            {
                if (_usbDeviceRetry != value)
                {
                    _usbDeviceRetry = value;
                    foreach (UsbDevice device in Instance.UsbDeviceList)
                        device.RetryCount = value;
                }
            }
        }

        public int UsbStatusPollInterval
        {
            get
            {
                return _usbStatusPollInterval;
            }
            set
            {
                if (_usbStatusPollInterval != value)
                {
                    _usbStatusPollInterval = value;
                    foreach (UsbDevice device in Instance.UsbDeviceList)
                        device.StatusPollInterval = value;
                }
            }
        }

        public int UsbLevelPollInterval
        {
            get
            {
                return _usbLevelPollInterval;
            }
            set
            {
                if (_usbLevelPollInterval != value)
                {
                    _usbLevelPollInterval = value;
                    foreach (UsbDevice device in Instance.UsbDeviceList)
                        device.LevelPollInterval = value;
                }
            }
        }

        #endregion

        #region Serial Devices

        /// <summary>
        /// Built once, from Connection.COMPorts as read on first access, with each device taking
        /// the current serial settings. The list is then cached, so ports that appear later are not
        /// added here.
        /// </summary>
        public ObservableCollection<SerialDevice> SerialDevices
        {
            get
            {
                if (_serialDeviceList == null)
                {
                    _serialDeviceList = new ObservableCollection<SerialDevice>();
                    foreach (string port in Connection.COMPorts)
                    {
                        SerialDevice device = new SerialDevice(port);
                        device.ReadTimeout = SerialDeviceReadTimeout;
                        device.WriteTimeout = SerialDeviceWriteTimeout;
                        device.RetryCount = SerialDeviceRetry;
                        device.StatusPollInterval = SerialStatusPollInterval;
                        device.LevelPollInterval = SerialLevelPollInterval;
                        _serialDeviceList.Add(device);
                    }
                }
                return _serialDeviceList;
            }
        }

        /// <summary>
        /// Serial settings follow the same pattern, but reading SerialDevices inside the setter can
        /// itself build the device list.
        /// </summary>
        public int SerialDeviceReadTimeout
        {
            get
            {
                return _serialDeviceReadTimeout;
            }
            set
            {
                if (_serialDeviceReadTimeout != value)
                {
                    _serialDeviceReadTimeout = value;
                    foreach (SerialDevice device in Instance.SerialDevices)
                        device.ReadTimeout = value;
                }
            }
        }

        public int SerialDeviceWriteTimeout
        {
            get
            {
                return _serialDeviceWriteTimeout;
            }
            set
            {
                if (_serialDeviceWriteTimeout != value)
                {
                    _serialDeviceWriteTimeout = value;
                    foreach (SerialDevice device in Instance.SerialDevices)
                        device.WriteTimeout = value;
                }
            }
        }

        public int SerialDeviceRetry
        {
            get
            {
                return _serialDeviceRetry;
            }
            set
            {
                if (_serialDeviceRetry != value)
                {
                    _serialDeviceRetry = value;
                    foreach (SerialDevice device in Instance.SerialDevices)
                        device.RetryCount = value;
                }
            }
        }

        public int SerialStatusPollInterval
        {
            get
            {
                return _serialStatusPollInterval;
            }
            set
            {
                if (_serialStatusPollInterval != value)
                {
                    _serialStatusPollInterval = value;
                    foreach (SerialDevice device in Instance.SerialDevices)
                        device.StatusPollInterval = value;
                }
            }
        }

        public int SerialLevelPollInterval
        {
            get
            {
                return _serialLevelPollInterval;
            }
            set
            {
                if (_serialLevelPollInterval != value)
                {
                    _serialLevelPollInterval = value;
                    foreach (SerialDevice device in Instance.SerialDevices)
                        device.LevelPollInterval = value;
                }
            }
        }

        #endregion

        #region Theaters and Groups

        /// <summary>
        /// Created on first read, so PrepareForSerialization and InitializeAfterDeserialization can
        /// both use it even before anything else has touched it.
        /// </summary>
        public AuditoriumCollection Auditoriums
        {
            get
            {
                return _auditoriums ?? (_auditoriums = new AuditoriumCollection());
            }
        }

        /// <summary>
        /// Enabling adds a grouping on each auditorium's Group property to the collection's default
        /// view, and disabling clears every group description. EnableGrouping calls this only on a
        /// real change, which keeps at most one description in place after startup.
        /// </summary>
        private void ApplyGrouping(bool enable)
        {
            if (enable)
            {
                PropertyGroupDescription groupDescription = new PropertyGroupDescription();
                groupDescription.PropertyName = "Group";
                Auditoriums.DefaultView.GroupDescriptions.Add(groupDescription);
                return;
            }
            Auditoriums.DefaultView.GroupDescriptions.Clear();
        }

        /// <summary>
        /// Only the members' Group reference is cleared. The group itself stays in Groups, and
        /// removing it is left to the caller.
        /// </summary>
        public void UnassignGroup(Group grp)
        {
            IEnumerable<Auditorium> members = _auditoriums.Where(auditorium => auditorium.Group == grp);
            foreach (Auditorium auditorium in members)
            {
                auditorium.Group = null;
            }
        }

        public bool EnableGrouping
        {
            get
            {
                return _enableGrouping;
            }
            set
            {
                if (value != _enableGrouping)
                {
                    _enableGrouping = value;
                    ApplyGrouping(_enableGrouping);
                }
            }
        }

        /// <summary>
        /// Holds the collection read from the file, or the one created on first run.
        /// </summary>
        public GroupCollection Groups
        {
            get
            {
                return _groups;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Reports the version of the assembly containing this class.
        /// </summary>
        public string ComponentVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public SynchronizationContext SyncContext
        {
            get
            {
                return _syncContext;
            }
        }

        internal JSDIOCP IOCP
        {
            get
            {
                return _jsdIOCP;
            }
        }

        #endregion
    }

    /// <summary>
    /// A named group with a string id. Only id, name and expanded state are saved; the edit-state
    /// flags are NonSerialized and come back false after loading.
    /// </summary>
    [Serializable()]
    public class Group : BindableObject, IEditableObject
    {
        private string _id;
        private string _name;
        private bool _expanded;

        #region Constructors

        internal Group()
        {
        }
        /// <summary>
        /// Copies the id as well, so the copy stands for the same group rather than a new one.
        /// </summary>
        public Group(Group group)
        {
            _id = group._id;
            _name = group._name;
            _expanded = group._expanded;
        }

        /// <summary>
        /// Each new group gets a fresh GUID id and starts expanded.
        /// </summary>
        public Group( string name ){
            _id = Guid.NewGuid().ToString();
            _name = name;
            _expanded = true;
        }
        #endregion

        #region Non serialized

        [NonSerialized]
        private Group _cachedCopy;
        [NonSerialized]
        private bool _isInEditMode;
        [NonSerialized]
        private bool _isNew;
        [NonSerialized]
        private bool _isRemoved;
        [NonSerialized]
        private bool _isModified;

        /// <summary>
        /// Fixed id given to the overview group, so it keeps the same id across saves and runs.
        /// </summary>
        [NonSerialized]
        public static readonly string OverviewGroupId = "50935d4a-0225-4a2a-8f7f-1552de5ee40d";
        /// <summary>
        /// The overview group has an empty name and the fixed id above in place of a new GUID.
        /// </summary>
        internal static Group CreateOverviewGroup()
        {
            Group group = new Group("");
            group._id = OverviewGroupId;
            return group;
        }

        #endregion

        #region Editable Object

        /// <summary>
        /// Snapshots id, name and expanded state into a bare Group so CancelEdit can restore them.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            _cachedCopy = new Group();
            _cachedCopy._id = Id;
            _cachedCopy._name = Name;
            _cachedCopy._expanded = Expanded;
            IsInEditMode = true;
        }

        /// <summary>
        /// Restores through the setters, so change events fire only for values that actually
        /// differ. Without a prior BeginEdit it just leaves edit mode.
        /// </summary>
        void IEditableObject.CancelEdit()
        {
            if (_cachedCopy != null)
            {
                Id = _cachedCopy.Id;
                Name = _cachedCopy.Name;
                Expanded = _cachedCopy.Expanded;
            }
            _cachedCopy = null;
            IsInEditMode = false;
        }

        /// <summary>
        /// Marks the group modified even when no value changed during the edit.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _cachedCopy = null;
            IsInEditMode = false;
            IsModified = true;
        }

        #endregion
        #region Properties

        public string Id
        {
            get
            {
                return _id;
            }
            // Only this assembly can change the id; CancelEdit uses this setter to restore it.
            internal set
            {
                if (value != _id)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            set
            {
                if (value != _expanded)
                {
                    _expanded = value;
                    RaisePropertyChanged("Expanded");
                }
            }
        }

        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                if (value != _isNew)
                {
                    _isNew = value;
                    RaisePropertyChanged("IsNew");
                }
            }
        }

        public bool IsRemoved
        {
            get
            {
                return _isRemoved;
            }
            set
            {
                if (value != _isRemoved)
                {
                    _isRemoved = value;
                    RaisePropertyChanged("IsRemoved");
                }
            }
        }

        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                if (value != _isModified)
                {
                    _isModified = value;
                    RaisePropertyChanged("IsModified");
                }
            }
        }

        public bool IsInEditMode
        {
            get
            {
                return _isInEditMode;
            }
            internal set
            {
                if (value != _isInEditMode)
                {
                    _isInEditMode = value;
                    RaisePropertyChanged("IsInEditMode");
                }
            }
        }

        #endregion
    }
}
