namespace JSD100.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("JSD100.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string AnalogFormat1 { get { return ResourceManager.GetString("AnalogFormat1"); } }
        internal static string AnalogFormat2 { get { return ResourceManager.GetString("AnalogFormat2"); } }
        internal static string AnalogFormat3 { get { return ResourceManager.GetString("AnalogFormat3"); } }
        internal static string AnalogFormat4 { get { return ResourceManager.GetString("AnalogFormat4"); } }
        internal static string BSSourceAES1112 { get { return ResourceManager.GetString("BSSourceAES1112"); } }
        internal static string BSSourceAES78 { get { return ResourceManager.GetString("BSSourceAES78"); } }
        internal static string BSSourceAnalog78 { get { return ResourceManager.GetString("BSSourceAnalog78"); } }
        internal static string BSSourceEX { get { return ResourceManager.GetString("BSSourceEX"); } }
        internal static string BSSourceLSRS { get { return ResourceManager.GetString("BSSourceLSRS"); } }
        internal static string DigFormat1 { get { return ResourceManager.GetString("DigFormat1"); } }
        internal static string DigFormat2 { get { return ResourceManager.GetString("DigFormat2"); } }
        internal static string DigFormat3 { get { return ResourceManager.GetString("DigFormat3"); } }
        internal static string DigFormat4 { get { return ResourceManager.GetString("DigFormat4"); } }
        internal static string JSD100DLExt { get { return ResourceManager.GetString("JSD100DLExt"); } }
        internal static string JSD100DLFilter { get { return ResourceManager.GetString("JSD100DLFilter"); } }
        internal static string LastSelected { get { return ResourceManager.GetString("LastSelected"); } }
        internal static string LcRcSourceAES7_8 { get { return ResourceManager.GetString("LcRcSourceAES7_8"); } }
        internal static string LcRcSourceAnalog7_8 { get { return ResourceManager.GetString("LcRcSourceAnalog7_8"); } }
        internal static string LcRcSourceLCR { get { return ResourceManager.GetString("LcRcSourceLCR"); } }
        internal static string LcRcSourceLCR_LP { get { return ResourceManager.GetString("LcRcSourceLCR_LP"); } }
        internal static string LcRcSourceOff { get { return ResourceManager.GetString("LcRcSourceOff"); } }
        internal static string SpeakerFolderBiamp { get { return ResourceManager.GetString("SpeakerFolderBiamp"); } }
        internal static string SpeakerFolderTriamp { get { return ResourceManager.GetString("SpeakerFolderTriamp"); } }
        internal static string UserFormat1 { get { return ResourceManager.GetString("UserFormat1"); } }
        internal static string UserFormat2 { get { return ResourceManager.GetString("UserFormat2"); } }
    }
}
