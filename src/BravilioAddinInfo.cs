/*
 * Models Excel add-in registry entries for a WPF list and writes their load state back to the
 * registry. AddinInfo holds one add-in's values and raises PropertyChanged through Notify so bound
 * views refresh. It compares LoadAddin with LoadAddinOrigVal to decide whether Write has anything
 * to do. Write picks a hive, asks GetRegKey to open or create
 * Software\Microsoft\Office\Excel\Addins\<ProgID> in the view chosen by IsWow6432Node, and stores
 * LoadBehaviorRegCode there. The derived class keeps separate current-user and local-machine
 * ProgIDs, names and descriptions. When entries share a ParentLst, turning one on turns off the
 * others with the same ProductName.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

namespace BelneLia.ASWXL
{
    /// <summary>
    /// Addin info container class
    /// </summary>
    public class AddinInfo : System.ComponentModel.INotifyPropertyChanged
    {
        #region Member vars

        /// <summary>
        /// Passed to ASWRegUtil.GetRegistryView in GetRegKey to choose the registry view that is
        /// opened.
        /// </summary>
        protected bool _isWow6432Node;
        protected bool _loadAddin;
        /// <summary>
        /// The LoadAddin value as loaded or as last written; IsDirty and the derived Write compare
        /// LoadAddin against it.
        /// </summary>
        protected bool _loadAddinOrigVal;
        /// <summary>
        /// Null means the hive is unknown, so Write fails with "Hive not set yet" and
        /// RegistryLocation shows "--". True selects local machine and false selects current user.
        /// </summary>
        protected bool? _isLM;
        protected bool _isDirty;
        /// <summary>
        /// Returned by RegistryLocation; the derived class always returns the current-user caption.
        /// </summary>
        protected readonly string _cuHiveCaption = "Current user";
        protected readonly string _lmHiveCaption = "Local machine";
        protected string _progId = string.Empty;
        protected string _friendlyName = string.Empty;
        protected string _description = string.Empty;
        protected string _fileLocation = string.Empty;
        protected AddinLoadBehavior _loadBehavior = AddinLoadBehavior.NotSetYet;
        protected string _errorDesc = string.Empty;
        #endregion

        #region ctor

        public AddinInfo() { }

        /// <summary>
        /// IsLM stays null here, so an instance built this way cannot pass the base Write until
        /// IsLM is set.
        /// </summary>
        public AddinInfo(bool isWow6432Node, string progId, string friendlyName, string desc, string fileLocation,
            AddinLoadBehavior loadBehavior, bool isAddinActive)
        {
            this.IsWow6432Node = isWow6432Node;
            this.ProgID = progId;
            this.FileLocation = fileLocation;
            this.LoadBehavior = loadBehavior;
            // The chained assignment sets LoadAddin first and then gives LoadAddinOrigVal the same
            // value, so a new entry starts clean.
            this.LoadAddinOrigVal = this.LoadAddin = isAddinActive;
            this.Description = desc;
            this.FriendlyName = friendlyName;
        }
        #endregion

        #region Public props

        public bool IsWow6432Node
        {
            get
            {
                return _isWow6432Node;
            }
            set
            {
                // The setters raise PropertyChanged only on a real change, so assigning the
                // current value sends no notification; the other properties follow the same
                // pattern.
                if (_isWow6432Node != value)
                {
                    _isWow6432Node = value;
                    this.Notify("IsWow6432Node");
                }
            }
        }
        public string ProgID
        {
            get
            {
                return _progId;
            }
            set
            {
                if (_progId != value)
                {
                    _progId = value;
                    this.Notify("ProgID");
                }
            }
        }
        public string FriendlyName
        {
            get
            {
                return _friendlyName;
            }
            set
            {
                if (_friendlyName != value)
                {
                    _friendlyName = value;
                    this.Notify("FriendlyName");
                }
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    this.Notify("Description");
                }
            }
        }
        public string FileLocation
        {
            get
            {
                return _fileLocation;
            }
            set
            {
                if (_fileLocation != value)
                {
                    _fileLocation = value;
                    this.Notify("FileLocation");
                }
            }
        }
        public AddinLoadBehavior LoadBehavior
        {
            get
            {
                return _loadBehavior;
            }
            set
            {
                if (_loadBehavior != value)
                {
                    _loadBehavior = value;
                    this.Notify("LoadBehavior");
                    // LoadBehaviorDesc is computed from LoadBehavior and LoadAddin, so it is
                    // notified whenever either of them changes.
                    this.Notify("LoadBehaviorDesc");
                }
            }
        }
        /// <summary>
        /// Reads only static ASWRegUtil values, so every instance returns the same result.
        /// </summary>
        public bool NumBitsMatch
        {
            get
            {
                return (ASWRegUtil.ExcelBits == ASWRegUtil.AppBits);
            }
        }
        /// <summary>
        /// Virtual so the derived class can switch off sibling entries when this one is turned on.
        /// </summary>
        public virtual bool LoadAddin
        {
            get
            {
                return _loadAddin;
            }
            set
            {
                if (_loadAddin != value)
                {
                    _loadAddin = value;
                    this.Notify("LoadAddin");
                    this.Notify("LoadBehaviorDesc");
                }
            }
        }
        public bool LoadAddinOrigVal
        {
            get
            {
                return _loadAddinOrigVal;
            }
            set
            {
                if (_loadAddinOrigVal != value)
                {
                    _loadAddinOrigVal = value;
                    this.Notify("LoadAddinOrigVal");
                }
            }
        }
        /// <summary>
        /// Adds one to the enum's integer when LoadAddin is true. For example, a behavior cast to 2
        /// gives 3 when enabled and 2 when disabled.
        /// </summary>
        public int LoadBehaviorRegCode
        {
            get
            {
                int lbCode = (int)this.LoadBehavior;
                if (this.LoadAddin)
                    lbCode += 1;    // +1 means enabled version
                return lbCode;
            }
        }
        public string LoadBehaviorDesc
        {
            get
            {
                string result = string.Empty;
                switch (this.LoadBehavior)
                {
                    case AddinLoadBehavior.NotSetYet:
                        result = "--";
                        break;
                    case AddinLoadBehavior.DoNotLoadAuto:
                        result = "Do not load";
                        break;
                    case AddinLoadBehavior.LoadAtStartup:
                        result = "Load at startup";
                        break;
                    case AddinLoadBehavior.LoadOnDemand:
                        result = "Load on demand";
                        break;
                    case AddinLoadBehavior.LoadFirstTimeThenOnDemand_Connect:
                        result = "Load first time on demand";
                        break;
                    // No text is set for this case, so such an entry shows only " (Enabled)" or "
                    // (Disabled)".
                    case AddinLoadBehavior.LoadFirstTimeThenOnDemand_ShellExt:
                        break;
                }
                // NotSetYet shows a bare "--"; every other value gets a suffix that follows
                // LoadAddin.
                if (this.LoadBehavior != AddinLoadBehavior.NotSetYet)
                {
                    if (this.LoadAddin)
                        result = result + " (Enabled)";
                    else
                        result = result + " (Disabled)";
                }
                return result;
            }
        }
        public bool? IsLM
        {
            get
            {
                return _isLM;
            }
            set
            {
                if (_isLM != value)
                {
                    _isLM = value;
                    this.Notify("IsLM");
                }
            }
        }
        public string ErrorDesc
        {
            get
            {
                return _errorDesc;
            }
            set
            {
                if (_errorDesc != value)
                {
                    _errorDesc = value;
                    this.Notify("ErrorDesc");
                }
            }
        }
        /// <summary>
        /// Only the LoadAddin toggle counts. Changes to names, descriptions or LoadBehavior leave
        /// the entry clean, so Write skips them unless forceWrite is set.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return (this.LoadAddin != this.LoadAddinOrigVal);
            }
        }
        /// <summary>
        /// Shows "--" until IsLM is known, then the caption of the chosen hive.
        /// </summary>
        public virtual string RegistryLocation
        {
            get
            {
                string result = "--";
                if (IsLM.HasValue)
                    result = IsLM.Value ? _lmHiveCaption : _cuHiveCaption;
                return result;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Writes info to proper registry hive location based on the IsLM flag
        /// </summary>
        /// <returns></returns>
        public virtual bool Write(bool forceWrite = false)
        {
            bool result = true;
            // Cleared first so that text from an earlier failure does not survive a skipped or
            // successful call.
            this.ErrorDesc = string.Empty;
            if ((!this.IsDirty) && (!forceWrite))
                return true;
            // Checked after the dirty test, so a clean entry returns true even when the hive is
            // unknown.
            if (! this.IsLM.HasValue)
            {
                this.ErrorDesc = "Hive not set yet";
                return false;
            }

            /// NOTE: An instance of an addin can be in either CU or LM but not both
            RegHive toHive = RegHive.Unspecified;
            if (this.IsLM.Value)
                toHive = RegHive.LocalMachine;
            else
                toHive = RegHive.CurrentUser;
            // result turns true only after a successful SetValue.
            result = false;     /// Going in pessimistically
            bool failDueToAccessRestrictions = false;
            // Passing an explicit hive means GetRegKey does not read IsLM. Because GetRegKey sets
            // the access flag on every null it returns after choosing a hive, a null key here
            // leads to the message box branch.
            Microsoft.Win32.RegistryKey regKey = GetRegKey(toHive, this.ProgID, true, true, ref failDueToAccessRestrictions);
            if (regKey == null)
            {
                if (failDueToAccessRestrictions)
                {
                    this.ErrorDesc = Strings.ResourceManager.GetString("ASW_RegistryKeyAccessFailed");
                    string msg = Strings.ResourceManager.GetString("ASW_DueToInsufficientAccessPrivileges") 
                        + "\r\n\r\n" + this.FriendlyName + "\r\n\r\n" + Strings.ResourceManager.GetString("ASW_TryRunningThisProgramAsAdministrator");
                    string title = ASWXL.App.AppName;
                    // Shows a modal box on the calling thread, so Write is expected to run on the
                    // UI thread.
                    System.Windows.MessageBox.Show(msg, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
                else
                {
                    this.ErrorDesc = "Could not retrieve registry key";
                }
                return false;
            }

            // The key is closed inside the catch because that branch returns before the close
            // below.
            try
            {
                regKey.SetValue("LoadBehavior", this.LoadBehaviorRegCode);
                result = true;
            }
            catch (Exception e)
            {
                this.ErrorDesc = "Error setting LoadBehavior - " + e.Message;
                regKey.Close();
                return false;
            }
            if (regKey != null)
                regKey.Close();
            return result;
        }

        /// <summary>
        /// Builds the add-in path and resolves Unspecified through IsLM. It opens the base key in
        /// the view chosen by IsWow6432Node, tries the subkey, and creates the subkey if asked. The
        /// caller owns any returned key and must close it. The ref flag is only ever set to true,
        /// never reset, so callers that share one flag across calls keep any earlier failure.
        /// </summary>
        protected Microsoft.Win32.RegistryKey GetRegKey(RegHive hiveToWriteTo, string progIdName, bool createIfNeeded, bool writeAccess, ref bool failDueToAccessRestrictions)
        {
            Microsoft.Win32.RegistryKey result = null;
            // Without this return, an Unspecified hive would be resolved below through IsLM.Value,
            // which throws InvalidOperationException when IsLM is null.
            if ((!IsLM.HasValue) && (hiveToWriteTo == RegHive.Unspecified))
                return null;

            #region string path

            StringBuilder sbPath = new StringBuilder();
            sbPath.Append(@"Software\");
            sbPath.Append(@"Microsoft\Office\Excel\Addins\");
            sbPath.Append(progIdName);
            if (hiveToWriteTo == RegHive.Unspecified)
            {
                if (this.IsLM.Value)
                    hiveToWriteTo = RegHive.LocalMachine;
                else
                    hiveToWriteTo = RegHive.CurrentUser;
            }

            Microsoft.Win32.RegistryHive rhToUse;
            switch(hiveToWriteTo)
            {
                case RegHive.Unspecified :
                    return null;
                case RegHive.LocalMachine :
                    rhToUse = Microsoft.Win32.RegistryHive.LocalMachine;
                    break;
                case RegHive.CurrentUser :
                    rhToUse = Microsoft.Win32.RegistryHive.CurrentUser;
                    break;
                default:
                    return null;
            }
            #endregion


            #region open hive

            Microsoft.Win32.RegistryView rv = ASWRegUtil.GetRegistryView(this.IsWow6432Node);
            Microsoft.Win32.RegistryKey regBase = Microsoft.Win32.RegistryKey.OpenBaseKey(rhToUse, rv);
            
            #endregion

            #region Try open for writing, create if not and requested

            try
            {
                // OpenSubKey returns null for a missing key. A SecurityException marks an access
                // failure; any other exception is ignored and leaves result null.
                result = regBase.OpenSubKey(sbPath.ToString(), writeAccess);
            }
            catch (System.Security.SecurityException)
            {
                failDueToAccessRestrictions = true;
            }
            catch (Exception)
            {
            }
            // Creation is tried even after a SecurityException. CreateSubKey opens an existing key
            // with write access rather than failing.
            if ((result == null) && (createIfNeeded))
            {
                try
                {
                    result = regBase.CreateSubKey(sbPath.ToString());
                }
                catch
                {
                }
            }
            // Any null that reaches here is reported as an access restriction, whether the key was
            // missing and not created or creation threw.
            if (result == null)
            {
                failDueToAccessRestrictions = true;
                return null;
            }
            #endregion

            return result;
        }
        #endregion

        #region Misc helpers

        /// <summary>
        /// Does nothing when there are no subscribers. The name must match the bound property,
        /// including computed ones such as LoadBehaviorDesc.
        /// </summary>
        protected void Notify(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

    /// <summary>
    /// Class to model bravilio addin info
    /// </summary>
    public class BravilioAddinInfo : AddinInfo
    {
        #region Member vars
        /// <summary>
        /// Groups entries for the one-active rule in LoadAddin. Entries with equal ProductName
        /// exclude each other, so entries left at the default name also form one group.
        /// </summary>
        private string _productName = string.Empty;
        /// <summary>
        /// Names the current-user key that every Write updates. ProgIDLM is used only by a forced
        /// Write, in both hives.
        /// </summary>
        private string _progIDCU = string.Empty;
        private string _progIDLM = string.Empty;
        private string _friendlyNameCU = string.Empty;
        private string _friendlyNameLM = string.Empty;
        private string _descriptionCU = string.Empty;
        private string _descriptionLM = string.Empty;
        /// <summary>
        /// The list this entry belongs to. While it is null, turning this entry on affects no other
        /// entry.
        /// </summary>
        private ObservableCollection<BravilioAddinInfo> _parentLst;
        #endregion

        #region ctor

        /// <summary>
        /// ProgID and FriendlyName take the current-user values. FriendlyNameLM, DescriptionCU and
        /// DescriptionLM keep their defaults until set, and a forced Write stores whatever they
        /// hold. IsLM is never set.
        /// </summary>
        public BravilioAddinInfo(bool isWow6432Node, string progIdCu, string progIdLm, string friendlyName,
             string desc, string fileLocation, AddinLoadBehavior loadBehavior, bool loadAddin = false,
            string productName = "")
        {
            this.IsWow6432Node = isWow6432Node;
            this.ProgID = progIdCu;
            this.ProgIDCU = progIdCu;
            this.ProgIDLM = progIdLm;
            this.Description = desc;
            this.FileLocation = fileLocation;
            this.FriendlyName = friendlyName;
            this.FriendlyNameCU = friendlyName;
            this.LoadBehavior = loadBehavior;
            // LoadAddin goes through the override, but ParentLst is still null here, so
            // construction switches off no other entry.
            this.LoadAddin = this.LoadAddinOrigVal = loadAddin;
            this.ProductName = productName;
        }
        #endregion

        #region Public props

        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    this.Notify("ProductName");
                }
            }
        }
        public string ProgIDCU
        {
            get
            {
                return _progIDCU;
            }
            set
            {
                if (_progIDCU != value)
                {
                    _progIDCU = value;
                    this.Notify("ProgIDCU");
                }
            }
        }
        public string ProgIDLM
        {
            get
            {
                return _progIDLM;
            }
            set
            {
                if (_progIDLM != value)
                {
                    _progIDLM = value;
                    this.Notify("ProgIDLM");
                }
            }
        }
        public string FriendlyNameCU
        {
            get
            {
                return _friendlyNameCU;
            }
            set
            {
                if (_friendlyNameCU != value)
                {
                    _friendlyNameCU = value;
                    // Keeps the base FriendlyName in step with the current-user name; the
                    // access-failure message shows that base name.
                    this.FriendlyName = value;
                    this.Notify("FriendlyNameCU");
                }
            }
        }
        public string FriendlyNameLM
        {
            get
            {
                return _friendlyNameLM;
            }
            set
            {
                if (_friendlyNameLM != value)
                {
                    _friendlyNameLM = value;
                    this.Notify("FriendlyNameLM");
                }
            }
        }
        public string DescriptionCU
        {
            get
            {
                return _descriptionCU;
            }
            set
            {
                if (_descriptionCU != value)
                {
                    _descriptionCU = value;
                    this.Notify("DescriptionCU");
                }
            }
        }
        public string DescriptionLM
        {
            get
            {
                return _descriptionLM;
            }
            set
            {
                if (_descriptionLM != value)
                {
                    _descriptionLM = value;
                    this.Notify("DescriptionLM");
                }
            }
        }
        /// <summary>
        /// Ignores IsLM, matching Write, which sends the LoadBehavior toggle to the current-user
        /// key.
        /// </summary>
        public override string RegistryLocation
        {
            get
            {
                return _cuHiveCaption;
            }
        }
        /// <summary>
        /// Setting true switches off every other entry in ParentLst with the same ProductName.
        /// Setting false changes only this entry.
        /// </summary>
        public override bool LoadAddin
        {
            get
            {
                return base.LoadAddin;
            }
            set
            {
                // The base setter notifies LoadAddin and LoadBehaviorDesc only on a change; the
                // call below notifies LoadAddin on every set.
                base.LoadAddin = value;
                if (value)
                {
                    if (this.ParentLst != null)
                    {
                        for (int i = 0; i < this.ParentLst.Count; i++)
                        {
                            // A reference comparison, so only this exact object is skipped.
                            if (this == this.ParentLst[i])
                                continue;
                            // Only one version of each product can be active at a time
                            if (this.ProductName == this.ParentLst[i].ProductName)
                            {
                                // Each sibling runs this setter with false, which does not recurse
                                // further. A sibling that was on becomes dirty, so its own Write
                                // stores the change.
                                this.ParentLst[i].LoadAddin = false;        // Turn off all others
                            }
                        }
                    }
                }
                this.Notify("LoadAddin");
            }
        }
        public ObservableCollection<BravilioAddinInfo> ParentLst
        {
            get
            {
                return _parentLst;
            }
            set
            {
                // Has no change check, so every assignment raises ParentLst.
                _parentLst = value;
                this.Notify("ParentLst");
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// IsLM plays no part here, unlike the base Write. Without forceWrite, only the
        /// current-user LoadBehavior is written, and only when LoadAddin differs from its original
        /// value. With forceWrite, the ProgIDCU key also gets its name and description, and the
        /// ProgIDLM keys in both hives get values too.
        /// </summary>
        public override bool Write(bool forceWrite = false)
        {
            bool isGood = true;

            if (!forceWrite)
            {
                if (this.LoadAddin == this.LoadAddinOrigVal)
                    return true;
            }

            bool failDueToAccessRestrictions = false;

            #region Get registry hive/key

            // All three keys are opened, or created if missing, even for a plain toggle that
            // writes only the current-user key. One flag collects failures from all three calls.
            Microsoft.Win32.RegistryKey regKeyLocalMachine = GetRegKey(RegHive.LocalMachine, this.ProgIDLM, true, true, ref failDueToAccessRestrictions);
            // The ProgIDLM key under the current-user hive; the forced write sets LoadBehavior 0
            // there while the machine-wide key gets 3.
            Microsoft.Win32.RegistryKey regKeyCurrentUserProgIdLM = GetRegKey(RegHive.CurrentUser, this.ProgIDLM, true, true, ref failDueToAccessRestrictions);
            Microsoft.Win32.RegistryKey regKeyCurrentUser = GetRegKey(RegHive.CurrentUser, this.ProgIDCU, true, true, ref failDueToAccessRestrictions);
            // A null current-user key without an access failure shows no message; the SetValue
            // calls below then throw NullReferenceException, which their catch blocks record.
            if ((regKeyCurrentUser == null) && (failDueToAccessRestrictions))
            {
                this.ErrorDesc = Strings.ResourceManager.GetString("ASW_RegistryKeyAccessFailed");
                string msg = Strings.ResourceManager.GetString("ASW_DueToInsufficientAccessPrivileges") + "\r\n\r\n" 
                    + this.FriendlyName + "\r\n\r\n" + Strings.ResourceManager.GetString("ASW_TryRunningThisProgramAsAdministrator");
                string title = ASWXL.App.AppName;
                System.Windows.MessageBox.Show(msg, title, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                // This overwrites the ErrorDesc set just above, so only the no-write-access text
                // remains after the message box; nothing is written.
                this.ErrorDesc = Strings.ResourceManager.GetString("ASW_NoWriteAccessAllowedForRegistryKey");
                return false;
            }

            #endregion

            if (!forceWrite)
            {
                /// In this case this would be changing of loadAddin, but nothing else
                /// So just write the one entry and you're done
                try
                {
                    regKeyCurrentUser.SetValue("LoadBehavior", this.LoadBehaviorRegCode);
                }
                catch (Exception e)
                {
                    this.ErrorDesc = Strings.ResourceManager.GetString("ASW_FailedToWriteCULoadBehavior") + e.Message;
                    isGood = false;
                }
                // Syncing the original value here marks the entry clean, so IsDirty is false after
                // a successful single write; a failed one stays dirty and its keys are closed below.
                if (isGood)
                    LoadAddinOrigVal = LoadAddin;
            }
            else
            {
                // CU always handled
                try
                {
                    // With forceWrite, a failure here is recorded in ErrorDesc and makes isGood
                    // false; the code goes on to the other keys. On success the original value is
                    // synced, so the entry is clean and later ticks are written on OK.
                    regKeyCurrentUser.SetValue("LoadBehavior", this.LoadBehaviorRegCode);
                    regKeyCurrentUser.SetValue("Description", this.DescriptionCU);
                    regKeyCurrentUser.SetValue("FriendlyName", this.FriendlyNameCU);
                    LoadAddinOrigVal = LoadAddin;
                }
                catch (Exception e)
                {
                    this.ErrorDesc = "Failed to write CU entries: " + e.Message;
                    isGood = false;
                }
                // Failures on either ProgIDLM key are swallowed and leave isGood unchanged, so the
                // return value reflects only the current-user writes.
                if (regKeyCurrentUserProgIdLM != null)
                {
                    try
                    {
                        regKeyCurrentUserProgIdLM.SetValue("LoadBehavior", (int)AddinLoadBehavior.DoNotLoadAuto);
                        regKeyCurrentUserProgIdLM.SetValue("Description", this.DescriptionLM);
                        regKeyCurrentUserProgIdLM.SetValue("FriendlyName", this.FriendlyNameLM);
                    }
                    catch
                    {
                    }

                }
                if (regKeyLocalMachine != null)
                {
                    try
                    {
                        regKeyLocalMachine.SetValue("LoadBehavior", 3);
                        regKeyLocalMachine.SetValue("Description", this.DescriptionLM);
                        regKeyLocalMachine.SetValue("FriendlyName", this.FriendlyNameLM);
                    }
                    catch
                    {
                    }

                }
            }
            // Every key opened above is closed here on both the toggle path and the forced path.
            if (regKeyCurrentUser != null)
                regKeyCurrentUser.Close();
            if (regKeyLocalMachine != null)
                regKeyLocalMachine.Close();
            if (regKeyCurrentUserProgIdLM != null)
                regKeyCurrentUserProgIdLM.Close();
            return isGood;
        }

        /// <summary>
        /// Sets LoadAddin first through the override, so true switches off same-product siblings,
        /// and then marks this entry clean. Siblings switched off this way stay dirty.
        /// </summary>
        public void ResetLoadAddinValue(bool newLoadAddinValue)
        {
            this.LoadAddinOrigVal = this.LoadAddin = newLoadAddinValue;
        }

        /// <summary>
        /// WriteAddinInfo closes the key; it returns true only when all three values were written.
        /// </summary>
        private bool WriteAddinInfo(Microsoft.Win32.RegistryKey key, string friendlyNameToWrite, string descToWrite,
            AddinLoadBehavior behavior, bool isEnabled)
        {
            bool result = false;
            int lbCode = (int)behavior;
            // Uses the same rule as LoadBehaviorRegCode: the enabled form is the behavior code
            // plus one.
            if (isEnabled)
                lbCode = lbCode + 1;
            // A null key makes the method return false without closing anything.
            if (key != null)
            {
                try
                {
                    // The values are written in this order, so an exception partway through leaves
                    // the earlier values in the key.
                    key.SetValue("FriendlyName", friendlyNameToWrite);
                    key.SetValue("Description", descToWrite);
                    key.SetValue("LoadBehavior", lbCode);
                    result = true;
                }
                catch
                {
                    key.Close();
                    return false;
                }
                key.Close();
            }
            return result;
        }
        #endregion
    }
}
