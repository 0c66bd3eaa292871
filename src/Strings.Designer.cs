namespace BelneLia.ASWXL {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelneLia.ASWXL.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ASW_AddIns {
            get {
                return ResourceManager.GetString("ASW_AddIns", resourceCulture);
            }
        }
        
        internal static string ASW_Cancel {
            get {
                return ResourceManager.GetString("ASW_Cancel", resourceCulture);
            }
        }
        
        internal static string ASW_Description {
            get {
                return ResourceManager.GetString("ASW_Description", resourceCulture);
            }
        }
        
        internal static string ASW_DetectedVersion {
            get {
                return ResourceManager.GetString("ASW_DetectedVersion", resourceCulture);
            }
        }
        
        internal static string ASW_DueToInsufficientAccessPrivileges {
            get {
                return ResourceManager.GetString("ASW_DueToInsufficientAccessPrivileges", resourceCulture);
            }
        }
        
        internal static string ASW_FailedToWriteCULoadBehavior {
            get {
                return ResourceManager.GetString("ASW_FailedToWriteCULoadBehavior", resourceCulture);
            }
        }
        
        internal static string ASW_FileLocation {
            get {
                return ResourceManager.GetString("ASW_FileLocation", resourceCulture);
            }
        }
        
        internal static string ASW_LoadBehavior {
            get {
                return ResourceManager.GetString("ASW_LoadBehavior", resourceCulture);
            }
        }
        
        internal static string ASW_NoneSelected {
            get {
                return ResourceManager.GetString("ASW_NoneSelected", resourceCulture);
            }
        }
        
        internal static string ASW_NotDetectedVersion {
            get {
                return ResourceManager.GetString("ASW_NotDetectedVersion", resourceCulture);
            }
        }
        
        internal static string ASW_NoWriteAccessAllowedForRegistryKey {
            get {
                return ResourceManager.GetString("ASW_NoWriteAccessAllowedForRegistryKey", resourceCulture);
            }
        }
        
        internal static string ASW_OK {
            get {
                return ResourceManager.GetString("ASW_OK", resourceCulture);
            }
        }
        
        internal static string ASW_OtherAddIns {
            get {
                return ResourceManager.GetString("ASW_OtherAddIns", resourceCulture);
            }
        }
        
        internal static string ASW_RegistryKeyAccessFailed {
            get {
                return ResourceManager.GetString("ASW_RegistryKeyAccessFailed", resourceCulture);
            }
        }
        
        internal static string ASW_RegistryLocation {
            get {
                return ResourceManager.GetString("ASW_RegistryLocation", resourceCulture);
            }
        }
        
        internal static string ASW_SelectedDetails {
            get {
                return ResourceManager.GetString("ASW_SelectedDetails", resourceCulture);
            }
        }
        
        internal static string ASW_Title {
            get {
                return ResourceManager.GetString("ASW_Title", resourceCulture);
            }
        }
        
        internal static string ASW_TryRunningThisProgramAsAdministrator {
            get {
                return ResourceManager.GetString("ASW_TryRunningThisProgramAsAdministrator", resourceCulture);
            }
        }
    }
    
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(string))]
    public class TranslateExtension : System.Windows.Markup.MarkupExtension {
        private const string NotFoundError = "# XXXXXXXXXXXXXXXXXXX  StringNotFound XXXXXXXXXXXXXXXXXXXXXX  #";
        private string _key;
        public TranslateExtension(string key) {
            _key = key;
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            if (string.IsNullOrEmpty(_key))
                return _key;
            else 
                return (Strings.ResourceManager.GetString(_key) == null ? _key : Strings.ResourceManager.GetString(_key));
        }
    }
}
