/*
 * Code-behind for a settings view that exposes sleep-timer fields and eight AES status collections
 * as dependency properties for its markup to bind to. The sleep timer is a nullable flag plus an
 * hour and a minute kept as strings, each defaulting to "00". The AES collections are one per
 * index from 1 to 8, and each has its own registered property and wrapper. The NTP button handler
 * casts DataContext to Auditorium and calls Config.SetNtpAddress, so the view must have an
 * Auditorium as DataContext before that button is pressed; otherwise the cast throws. The address
 * text-changed handler does nothing.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using JSD100Lib;
using JSD100Lib.Model;

namespace JSD100.DefaultSkin.Views
{
    /// <summary>
    /// AdvancedUnitSettings.xaml の相互作用ロジック
    /// </summary>
    public partial class AdvancedUnitSettings : UserControl
    {
        /// <summary>
        /// DevProperty
        /// </summary>
        public static readonly DependencyProperty DisableSleepTimeoutChkBoxProperty =
              DependencyProperty.Register(
              "SleepTimerDisable",
              typeof(bool?),
              typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings)
            );
        /// <summary>
        /// The hour and minute stay as text with a default of "00"; nothing here parses them or
        /// checks their range.
        /// </summary>
        public static readonly DependencyProperty TimeoutHourBoxProperty =
              DependencyProperty.Register(
              "SleepTimeoutHour",
              typeof(string),
              typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings)
              , new UIPropertyMetadata("00")
            );
        /// <summary>
        /// The registered name is SleepTimeoutMinute, but code reaches this value through the
        /// wrapper called SleepTimeout below, so both names mean the same minute value.
        /// </summary>
        public static readonly DependencyProperty TimeoutMinuteBoxProperty =
              DependencyProperty.Register(
              "SleepTimeoutMinute",
              typeof(string),
              typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
              new UIPropertyMetadata("00")
            );
        //
        // AES1st Status Text Property
        //
        public static readonly DependencyProperty AES1StatusColPropertry =
            DependencyProperty.Register(
            "AES1StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES2nd Status Text Property
        //
        public static readonly DependencyProperty AES2StatusColPropertry =
            DependencyProperty.Register(
            "AES2StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES3rd Status Text Property
        //
        public static readonly DependencyProperty AES3StatusColPropertry =
            DependencyProperty.Register(
            "AES3StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES4th Status Text Property
        //
        public static readonly DependencyProperty AES4StatusColPropertry =
            DependencyProperty.Register(
            "AES4StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES5th Status Text Property
        //
        public static readonly DependencyProperty AES5StatusColPropertry =
            DependencyProperty.Register(
            "AES5StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES6th Status Text Property
        //
        public static readonly DependencyProperty AES6StatusColPropertry =
            DependencyProperty.Register(
            "AES6StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES7th Status Text Property
        //
        public static readonly DependencyProperty AES7StatusColPropertry =
            DependencyProperty.Register(
            "AES7StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));
        //
        // AES8th Status Text Property
        //
        public static readonly DependencyProperty AES8StatusColPropertry =
            DependencyProperty.Register(
            "AES8StatusCol",
            typeof(ObservableCollection<AesStatus>),
            typeof(JSD100.DefaultSkin.Views.AdvancedUnitSettings),
            new PropertyMetadata(new ObservableCollection<AesStatus>()));



        #region Constructor
        public AdvancedUnitSettings()
        {
            // Builds the controls declared in markup; the properties above keep their registered
            // defaults until something sets or binds them.
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Wraps the property registered as SleepTimerDisable. Because it is a bool? with no
        /// default in its metadata, it starts as null until something sets it.
        /// </summary>
        public bool? SleepTimerDisable 
        {
            // GetValue returns either a boxed bool or null, and both unbox to bool? without error.
            get { return (bool?)GetValue(DisableSleepTimeoutChkBoxProperty); }
            // Accepts null, true or false, and bindings on the property are updated through the
            // dependency property system.
            set { SetValue(DisableSleepTimeoutChkBoxProperty, value); }
        }
        public string SleepTimeoutHour
        {
            // Returns whatever string was set or bound, including null or text that is not a
            // number.
            get { return (string)GetValue(TimeoutHourBoxProperty); }
            set { SetValue(TimeoutHourBoxProperty, value); }
        }
        public string SleepTimeout
        {
            get { return (string)GetValue(TimeoutMinuteBoxProperty); }
            set { SetValue(TimeoutMinuteBoxProperty, value); }
        }
        //
        //  For AES status
        //
        public ObservableCollection<AesStatus> AES1StatusCol
        {
            // Until a caller sets it, each AES collection returns the single ObservableCollection
            // created in its PropertyMetadata. A dependency property default is shared by every
            // instance of the view, so items added to that default appear in every
            // AdvancedUnitSettings.
            get { return (ObservableCollection<AesStatus>)GetValue(AES1StatusColPropertry); }
            // Setting a new collection replaces the shared default for this instance only, and
            // bindings to AES1StatusCol then see the new collection.
            set { SetValue(AES1StatusColPropertry, value); }
        }
        /// <summary>
        /// Indexes 2 to 8 repeat the same pattern, each backed by its own registered property and
        /// default collection.
        /// </summary>
        public ObservableCollection<AesStatus> AES2StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES2StatusColPropertry); }
            set { SetValue(AES2StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES3StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES3StatusColPropertry); }
            set { SetValue(AES3StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES4StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES4StatusColPropertry); }
            set { SetValue(AES4StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES5StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES5StatusColPropertry); }
            set { SetValue(AES5StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES6StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES6StatusColPropertry); }
            set { SetValue(AES6StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES7StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES7StatusColPropertry); }
            set { SetValue(AES7StatusColPropertry, value); }
        }
        public ObservableCollection<AesStatus> AES8StatusCol
        {
            get { return (ObservableCollection<AesStatus>)GetValue(AES8StatusColPropertry); }
            set { SetValue(AES8StatusColPropertry, value); }
        }
        #endregion

        /// <summary>
        /// Sends the NTP server address as typed to the unit.
        /// </summary>
        private void OnNtpSetBtn(object sender, RoutedEventArgs e)
        {
            ((Auditorium)DataContext).Config.SetNtpAddress();
        }

        /// <summary>
        /// AddressBox_TextChanged
        /// </summary>
        /// <remarks>
        /// no operation now
        /// </remarks>
        private void AddressBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

    }
}
