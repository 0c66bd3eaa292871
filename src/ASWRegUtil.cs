/*
 * Reads the Excel add-in registration keys in the local-machine and current-user hives and sorts
 * each entry into one of two lists: add-ins that match a fixed catalogue of ProgID pairs, and all
 * other add-ins. Constructing the object does all the work in order: it detects whether Excel is
 * 32- or 64-bit, indexes the catalogue, opens both add-in keys in the matching registry view, and
 * reads them. Each entry's LoadBehavior value is split into a behaviour and an active flag, and
 * its server path is resolved through its ProgID's CLSID. Active versions of one product that
 * clash are reported in one message box before Write(true) is called on every catalogue entry.
 */
namespace BelneLia.ASWXL {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Windows;
  using Microsoft.Win32;

  /// <summary>
  /// Contains info related to a known Bravilio Excel Add-in
  /// </summary>
  public class BravilioAddInVersionInfo {
    /// <summary>
    /// Arguments come in a mixed order: the CU ProgID first, then the LM ProgID, but the LM
    /// description and friendly name before the CU ones. The unsuffixed properties hold the CU
    /// values and the LM-suffixed ones hold the LM values, so swapping two adjacent strings in a
    /// call silently swaps CU and LM data.
    /// </summary>
    public BravilioAddInVersionInfo(string progidCU,
                                 string progidLM,
                                 string descLM,
                                 string descCU,
                                 string friendlyNameLM,
                                 string friendlyNameCU,
                                 string productName) {
      this.ProgID = progidCU;
      this.ProgIDLM = progidLM;
      this.Description = descCU;
      this.DescriptionLM = descLM;
      this.FriendlyName = friendlyNameCU;
      this.FriendlyNameLM = friendlyNameLM;
      this.ProductName = productName;
    }

    /// <summary>
    /// Every version of one product shares this string. The CU pass of RetrieveAddinInfo groups
    /// entries by an exact ordinal comparison of it to find conflicting versions.
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// Key of the LM-keyed dictionary; it is matched against subkey names under the machine-wide
    /// add-ins key.
    /// </summary>
    public string ProgIDLM { get; set; }

    /// <summary>
    /// Key of the CU-keyed dictionary; it is matched against subkey names under the current-user
    /// add-ins key.
    /// </summary>
    public string ProgID { get; set; }

    public string Description { get; set; }

    public string DescriptionLM { get; set; }

    public string FriendlyName { get; set; }

    public string FriendlyNameLM { get; set; }
  }


  /// <summary>
  /// All work happens in the constructor. Afterwards callers read the two lists and ErrorDesc,
  /// while the static ExcelBits holds whatever the most recent construction detected.
  /// </summary>
  public class ASWRegUtil {
    /// <summary>
    /// Constructing an instance reads the registry, may show a modal message box, and calls
    /// Write(true) on every catalogue entry it found.
    /// </summary>
    public ASWRegUtil() {
      Init();
    }

    /// <summary>
    /// Environment.Is64BitProcess yields only true or false, so this returns Bits64 or Bits32 and
    /// is never Unknown.
    /// </summary>
    public static NumBits AppBits {
      get {
        return Environment.Is64BitProcess ? NumBits.Bits64 : NumBits.Bits32;
      }
    }

    /// <summary>
    /// Static, and reset by each constructor call from the App Paths entry for excel.exe. It stays
    /// Unknown when neither hive has a readable entry.
    /// </summary>
    public static NumBits ExcelBits { get; private set; }

    /// <summary>
    /// True only for a 64-bit process looking at a 32-bit Excel, where Excel's registrations sit in
    /// the 32-bit registry view rather than the one this process sees by default.
    /// </summary>
    public bool IsWow6432Node {
      get {
        return (AppBits == NumBits.Bits64) && (ExcelBits == NumBits.Bits32);
      }
    }

    /// <summary>
    /// With wow6432 true, the 32-bit view is returned whatever the process is. With false, the view
    /// follows the process: a 32-bit process gets Registry32 and a 64-bit one gets Registry64.
    /// </summary>
    public static RegistryView GetRegistryView(bool wow6432) {
      var rv = RegistryView.Registry64;
      if (wow6432) {
        rv = RegistryView.Registry32;
      } else {
        switch (AppBits) {
        case NumBits.Unknown:
          rv = RegistryView.Default;
          break;
        case NumBits.Bits32:
          rv = RegistryView.Registry32;
          break;
        case NumBits.Bits64:
          rv = RegistryView.Registry64;
          break;
        }
      }
      return rv;
    }

    /// <summary>
    /// Fills both lists in two passes, LM first and then CU. Returns false with ErrorDesc set when
    /// either add-in key is null. Init ignores the return value, so ErrorDesc is the only trace of
    /// that failure.
    /// </summary>
    private bool RetrieveAddinInfo() {
      this.ErrorDesc = string.Empty;
      var regKeyLM = _addinRegKeyLM;
      // Null when UpdateRegLocations returned early on an Unknown bit count, or when the Addins
      // subkey does not exist.
      if (regKeyLM == null) {
        this.ErrorDesc = "Could not retrieve LM add-ins registry key";
        return false;
      }
      foreach (string progID in regKeyLM.GetSubKeyNames()) {
        if (string.IsNullOrWhiteSpace(progID)) { continue; }

        var key = regKeyLM.OpenSubKey(progID);
        if (key == null) { continue; }

        string fileLocation = this.GetFileLocation(progID);
        string desc = this.ReadAddinKeyValDescription(key);
        string friendlyName = this.ReadAddinKeyValFriendlyName(key);

        int loadBehaviorVal = this.ReadAddinKeyValLoadBehaviorInt(key);
        // The key is closed as soon as its values are read and before the skip test, so skipped
        // entries do not leave it open.
        key.Close();
        // -1 means LoadBehavior was missing or not an integer, and such entries are left out of
        // both lists.
        if (loadBehaviorVal <0) { continue; }

        // For example, LoadBehavior 3 gives behaviour 2 with active true, and 2 gives behaviour 2
        // with active false.
        var keyLoadBehav = this.GetRegEntryLoadBehavior(loadBehaviorVal);
        var isAddinActive = this.GetRegEntryIsAddinActive(loadBehaviorVal);

        // In this pass only the LM-keyed dictionary decides whether an entry is known, so a CU
        // ProgID found under the machine key is listed as an ordinary add-in. The friendly name
        // and description are passed as read, possibly null, unlike in the CU pass, which falls
        // back to the ProgID.
        if (!_dicBravilioProgIdLmToVerInfo.ContainsKey(progID)) {
          var newAddin = new AddinInfo(this.IsWow6432Node,
                                         progID,
                                         friendlyName,
                                         desc,
                                         fileLocation,
                                         keyLoadBehav,
                                         isAddinActive);
          newAddin.IsLM = true;
          this.LstNonASWAddins.Add(newAddin);
        } else {
          // The entry carries both ProgIDs and the catalogue's CU and LM texts, while its
          // displayed friendly name and description come from the registry.
          var knownAddinInfo = _dicBravilioProgIdLmToVerInfo[progID];
          var bravilioAddinInfo = new BravilioAddinInfo(this.IsWow6432Node,
                                              knownAddinInfo.ProgID,
                                              knownAddinInfo.ProgIDLM,
                                              friendlyName,
                                              desc,
                                              fileLocation,
                                              keyLoadBehav,
                                              loadAddin: false,
                                              productName: knownAddinInfo.ProductName);
          bravilioAddinInfo.DescriptionCU = knownAddinInfo.Description;
          bravilioAddinInfo.DescriptionLM = knownAddinInfo.DescriptionLM;
          bravilioAddinInfo.FriendlyNameCU = knownAddinInfo.FriendlyName;
          bravilioAddinInfo.FriendlyNameLM = knownAddinInfo.FriendlyNameLM;
          // The entry is built with loadAddin false and receives the registry's active flag only
          // after ParentLst is set and it is in the list. The CU pass below also assigns LoadAddin
          // as its last step.
          bravilioAddinInfo.ParentLst = this.LstASWAddins;
          this.LstASWAddins.Add(bravilioAddinInfo);
          bravilioAddinInfo.LoadAddin = isAddinActive;
        }
      }

      RegistryKey regKeyCU = _addinRegKeyCU;
      // Collects the friendly names of already-listed active entries that clash with an active CU
      // entry of the same product; the Contains check keeps each name only once.
      var conflictingAddinNames = new List<string>();
      // Returning here leaves the LM results in the lists but skips the conflict report and the
      // Write calls at the end.
      if (regKeyCU == null) {
        this.ErrorDesc = "Could not retrieve Current User add-ins registry key";
        return false;
      }
      foreach (string progID in regKeyCU.GetSubKeyNames()) {
        if (string.IsNullOrWhiteSpace(progID)) { continue; }

        RegistryKey key = regKeyCU.OpenSubKey(progID);
        if (key == null) { continue; }

        // CU subkeys named after a catalogue LM ProgID are ignored here, so such a registration is
        // represented only by the entry from the first pass.
        if (_dicBravilioProgIdLmToVerInfo.ContainsKey(progID)) { key.Close(); continue; }

        // Are we able to get info about this addin?
        string fileLocation = this.GetFileLocation(progID);
        string desc = this.ReadAddinKeyValDescription(key);
        string friendlyName = this.ReadAddinKeyValFriendlyName(key);
        // Unlike the LM pass, a missing or blank text falls back to the ProgID, so every CU entry
        // has something to show.
        if (string.IsNullOrWhiteSpace(friendlyName)) {
          friendlyName = progID;
        }
        if (string.IsNullOrWhiteSpace(desc)) {
          desc = progID;
        }

        int loadBehaviorVal = this.ReadAddinKeyValLoadBehaviorInt(key);
        key.Close();
        if (loadBehaviorVal < 0) { continue; }

        var keyLoadBehav = this.GetRegEntryLoadBehavior(loadBehaviorVal);
        var isAddinActive = this.GetRegEntryIsAddinActive(loadBehaviorVal);

        // This check is applied only in this pass: a CU entry whose behaviour equals NotSetYet,
        // after the active bit is cleared, is left out of both lists.
        if (keyLoadBehav == AddinLoadBehavior.NotSetYet) { continue; }

        // Catalogue CU ProgIDs fall through to the merge below. Anything else is listed as an
        // ordinary add-in with IsLM false.
        if (!_dicBravilioProgIdToVerInfo.ContainsKey(progID)) {
          // None ASW add-in
          var newAddin = new AddinInfo(this.IsWow6432Node,
                                       progID,
                                       friendlyName,
                                       desc,
                                       fileLocation,
                                       keyLoadBehav,
                                       isAddinActive);
          newAddin.IsLM = false;
          this.LstNonASWAddins.Add(newAddin);

          continue;
        }

        // ASW add-ins:
        // get the product name for the processed add-in
        // compare the product name to check for multiple versions with the same product name
        // notify the user if multiple versions of the same product name found
        var strProdName = _dicBravilioProgIdToVerInfo[progID].ProductName;
        // Finds the product name of an already listed entry with this CU ProgID; if none exists
        // strProdName keeps the known product name, so the next loop still finds the product's
        // other versions and the entry is added below.
        foreach (BravilioAddinInfo addInInfo in this.LstASWAddins) {
          if (string.CompareOrdinal(addInInfo.ProgIDCU, progID) == 0) {
            strProdName = addInInfo.ProductName;
            break;
          }
        }
        var addinProcessed = false;
        // Example: the LM pass listed one active version of a product, and the CU key holds a
        // different active version of the same product. The listed entry differs in ProgIDCU and
        // both are active, so its friendly name is recorded. Because no entry matched this
        // ProgIDCU, the CU version is then added below.
        foreach (BravilioAddinInfo addInInfo in this.LstASWAddins) {
          if (string.CompareOrdinal(addInInfo.ProductName, strProdName) == 0) {
            // An entry with this exact CU ProgID already exists, so it is refreshed in place with
            // the CU values instead of adding a duplicate. It goes through ResetLoadAddinValue
            // rather than the LoadAddin setter that new entries use.
            if (string.CompareOrdinal(addInInfo.ProgIDCU, progID) == 0) {
              addinProcessed = true;
              addInInfo.LoadBehavior = keyLoadBehav;
              addInInfo.ResetLoadAddinValue(isAddinActive);
              addInInfo.FileLocation = fileLocation;
            } else {
              // A clash needs both sides active, so an inactive version of the same product is not
              // recorded.
              if (isAddinActive && addInInfo.LoadAddin) {
                // check if we have already notified the user for this friendly name
                if (!conflictingAddinNames.Contains(addInInfo.FriendlyName)) {
                  conflictingAddinNames.Add(addInInfo.FriendlyName);
                }
              }
            }
          }
        }
        // No listed entry had this CU ProgID, so a new entry is built from the catalogue. Here
        // ParentLst is set after Add, the reverse of the LM pass, and LoadAddin is still assigned
        // last.
        if (!addinProcessed) {
          var knownAddinInfo = _dicBravilioProgIdToVerInfo[progID];
          var bravilioAddinInfo = new BravilioAddinInfo(this.IsWow6432Node,
                                                  knownAddinInfo.ProgID,
                                                  knownAddinInfo.ProgIDLM,
                                                  friendlyName,
                                                  desc,
                                                  fileLocation,
                                                  keyLoadBehav,
                                                  loadAddin: false,
                                                  productName: knownAddinInfo.ProductName);
          bravilioAddinInfo.DescriptionCU = knownAddinInfo.Description;
          bravilioAddinInfo.DescriptionLM = knownAddinInfo.DescriptionLM;
          bravilioAddinInfo.FriendlyNameCU = knownAddinInfo.FriendlyName;
          bravilioAddinInfo.FriendlyNameLM = knownAddinInfo.FriendlyNameLM;
          this.LstASWAddins.Add(bravilioAddinInfo);
          bravilioAddinInfo.ParentLst = this.LstASWAddins;
          bravilioAddinInfo.LoadAddin = isAddinActive;
        }
      }

      // One modal message box shows the fixed explanation followed by every recorded name, each on
      // its own line.
      if (conflictingAddinNames.Count > 0) {
        var sb = new System.Text.StringBuilder();
        sb.Append("Multiple versions of the same add-in cannot be loaded by Excel at the same time.  To avoid a conflict, the 'Load Behavior' registry settings for following add-ins were changed:");
        sb.Append("\r\n\r\n");
        foreach (var strVal in conflictingAddinNames) {
          sb.AppendLine(strVal);
        }
        System.Windows.MessageBox.Show(sb.ToString(), App.AppName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
      }
      // Runs on every catalogue entry from both passes, including entries with no conflict,
      // whenever both add-in keys were opened.
      foreach (var bravilioAddinInfo in LstASWAddins) {
        bravilioAddinInfo.Write(true);
      }
      return true;
    }

    /// <summary>
    /// Odd values have 1 subtracted to clear the lowest bit, and the result is cast to the enum, so
    /// 9 gives 8 and 16 stays 16. Callers have already skipped negative values.
    /// </summary>
    private AddinLoadBehavior GetRegEntryLoadBehavior(int regVal) {
      int rem;
      Math.DivRem(regVal, 2, out rem);
      if (rem != 0) {
        regVal = regVal - 1;
      }
      return (AddinLoadBehavior)regVal;
    }

    /// <summary>
    /// The lowest bit is the active flag: an odd value, with remainder 1, means active.
    /// </summary>
    private bool GetRegEntryIsAddinActive(int regVal) {
      int rem;
      Math.DivRem(regVal, 2, out rem);
      return (rem != 0);
    }

    /// <summary>
    /// Builds the fixed catalogue and indexes it twice, once by CU ProgID and once by LM ProgID.
    /// Dictionary.Add throws ArgumentException on a repeated key, so every CU ProgID and every LM
    /// ProgID in the table must be distinct or construction fails. All versions of one product must
    /// carry the identical product-name string, because conflict detection compares it ordinally.
    /// </summary>
    private void FillBravilioAddinsVersionInfo() {
      _lstBravilioVersionInfo = new List<BravilioAddInVersionInfo>();
      var tmpBravilioAddin = new BravilioAddInVersionInfo("APXLAddinLoader.Connect.V12.0",
                                                    "APXLAddinLoader.LMConnect.V12.0",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Bravilio Properties Excel Calculator V12",
                                                    "Bravilio Properties Excel Calculator V12",
                                                    "Bravilio Properties Excel Calculator");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("APXLAddinLoader.Connect.V11.0",
                                                    "APXLAddinLoader.LMConnect.V11.0",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Bravilio Properties Excel Calculator V11",
                                                    "Bravilio Properties Excel Calculator V11",
                                                    "Bravilio Properties Excel Calculator");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("APXLAddinLoader.Connect.V10.0",
                                                    "APXLAddinLoader.LMConnect.V10.0",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Bravilio Properties Excel Calculator V10",
                                                    "Bravilio Properties Excel Calculator V10",
                                                    "Bravilio Properties Excel Calculator");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("APXLAddinLoader.Connect.V9.0",
                                                    "APXLAddinLoader.LMConnect.V9.0",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Provides tools for accessing BelneLia properties data from Excel.",
                                                    "Bravilio Properties Excel Calculator V9",
                                                    "Bravilio Properties Excel Calculator V9",
                                                    "Bravilio Properties Excel Calculator");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V12.0",
                                                    "ASWXLAddinLoader.LMConnect.V12.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V12",
                                                    "Bravilio Simulation Workbook V12",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V11.0",
                                                    "ASWXLAddinLoader.LMConnect.V11.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V11",
                                                    "Bravilio Simulation Workbook V11",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V10.0",
                                                    "ASWXLAddinLoader.LMConnect.V10.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V10",
                                                    "Bravilio Simulation Workbook V10",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V9.0",
                                                    "ASWXLAddinLoader.LMConnect.V9.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V9",
                                                    "Bravilio Simulation Workbook V9",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V8.8",
                                                    "ASWXLAddinLoader.LMConnect.V8.8",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V8.8",
                                                    "Bravilio Simulation Workbook V8.8",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V8.4",
                                                    "ASWXLAddinLoader.LMConnect.V8.4",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V8.4",
                                                    "Bravilio Simulation Workbook V8.4",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V8.3",
                                                    "ASWXLAddinLoader.LMConnect.V8.3",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V8.3",
                                                    "Bravilio Simulation Workbook V8.3",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V8.2",
                                                    "ASWXLAddinLoader.LMConnect.V8.2",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V8.2",
                                                    "Bravilio Simulation Workbook V8.2",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V8.0",
                                                    "ASWXLAddinLoader.LMConnect.V8.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V8.0",
                                                    "Bravilio Simulation Workbook V8.0",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V7.4",
                                                    "ASWXLAddinLoader.LMConnect.V7.4",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V7.4",
                                                    "Bravilio Simulation Workbook V7.4",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V7.3",
                                                    "ASWXLAddinLoader.LMConnect.V7.3",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V7.3",
                                                    "Bravilio Simulation Workbook V7.3",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V7.2",
                                                    "ASWXLAddinLoader.LMConnect.V7.2",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V7.2",
                                                    "Bravilio Simulation Workbook V7.2",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V7.1",
                                                    "ASWXLAddinLoader.LMConnect.V7.1",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V7.1",
                                                    "Bravilio Simulation Workbook V7.1",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.V7.0",
                                                    "ASWXLAddinLoader.LMConnect.V7.0",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook V7.0",
                                                    "Bravilio Simulation Workbook V7.0",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.2006.5",
                                                    "ASWXLAddinLoader.LMConnect.2006.5",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook 2006.5",
                                                    "Bravilio Simulation Workbook 2006.5",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.2006",
                                                    "ASWXLAddinLoader.LMConnect.2006",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio Simulation Workbook 2006",
                                                    "Bravilio Simulation Workbook 2006",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.2004.2",
                                                    "ASWXLAddinLoader.LMConnect.2004.2",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio OSE Workbook 2004.2",
                                                    "Bravilio OSE Workbook 2004.2",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);
      tmpBravilioAddin = new BravilioAddInVersionInfo("ASWXLAddinLoader.Connect.1",
                                                    "ASWXLAddinLoader.LMConnect.1",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Provides tools for accessing BelneLia simulator data from Excel.",
                                                    "Bravilio OSE Workbook 2004.1",
                                                    "Bravilio OSE Workbook 2004.1",
                                                    "Bravilio Simluation Workbook");
      _lstBravilioVersionInfo.Add(tmpBravilioAddin);

      _dicBravilioProgIdToVerInfo = new Dictionary<string, BravilioAddInVersionInfo>();
      _dicBravilioProgIdLmToVerInfo = new Dictionary<string, BravilioAddInVersionInfo>();
      for (int i = 0; i < _lstBravilioVersionInfo.Count; i++) {
        _dicBravilioProgIdToVerInfo.Add(_lstBravilioVersionInfo[i].ProgID, _lstBravilioVersionInfo[i]);
        _dicBravilioProgIdLmToVerInfo.Add(_lstBravilioVersionInfo[i].ProgIDLM, _lstBravilioVersionInfo[i]);
      }
    }

    /// <summary>
    /// Order matters. ExcelBits must be set before UpdateRegLocations, because IsWow6432Node and
    /// its early-return test read it. Both dictionaries must exist before RetrieveAddinInfo looks
    /// up ProgIDs.
    /// </summary>
    private void Init() {
      ExcelBits = GetInstalledExcelBits();

      this.FillBravilioAddinsVersionInfo();
      this.RegPathToXlAddins = "Software\\Microsoft\\Office\\Excel\\Addins";
      this.UpdateRegLocations();
      this.RetrieveAddinInfo();
    }

    /// <summary>
    /// Reads the default value of the App Paths entry for excel.exe in the given hive. Returns
    /// Bits32 when the path contains "(x86)" and Bits64 otherwise. A missing key gives Unknown, and
    /// a missing default value makes ToString throw, which the catch also turns into Unknown.
    /// </summary>
    private NumBits GetExcelBitsFromHive(RegistryKey hive) {
      NumBits ret = NumBits.Unknown;
      try {
        var regKey = hive.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\excel.exe", writable: false);
        if (regKey != null) {
          string regVal = regKey.GetValue(string.Empty).ToString();
          if (regVal.Contains("(x86)")) {
            ret = NumBits.Bits32;
          } else {
            ret = NumBits.Bits64;
          }
          regKey.Close();
        }
      } catch {
        // don't care...try the next hive
      }

      return ret;
    }

    /// <summary>
    /// The local-machine hive is checked first; the current-user hive is consulted only when the
    /// machine hive yields Unknown.
    /// </summary>
    private NumBits GetInstalledExcelBits() {
      NumBits ret = GetExcelBitsFromHive(Registry.LocalMachine);
      if (ret != NumBits.Unknown) {
        return ret;
      }

      return GetExcelBitsFromHive(Registry.CurrentUser);
    }

    /// <summary>
    /// Returns true once any Office version subkey whose name starts with verString has an
    /// Excel\InstallRoot Path value that exists as a file or directory. For example, verString "16"
    /// matches a subkey "16.0", and its Path is then checked on disk. A hive other than
    /// LocalMachine or CurrentUser leaves baseKey null; the resulting exception is caught and the
    /// method returns false.
    /// </summary>
    private bool IsValidExcelPathInReg(RegistryHive hive, bool wow6432, string verString) {
      bool valPathKeyFound = false;
      // NOTE:  We have to use x64 view from 64-bit OS, else we open the 32-bit version of the registry.
      // This is a coincidence of legacy of Windows backwards compatibility features, such as WOW64 technology.
      // Finally, to bring this story full circle, some keys behave this way, so you have to read them 
      // through x86 view:  HKLM\Software\Microsoft\Windows\CurrentVersion\Uninstall appears to be one of those.
      RegistryKey baseKey = null;
      var rv = ASWRegUtil.GetRegistryView(wow6432);
      switch (hive) {
      case RegistryHive.LocalMachine:
        baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rv);
        break;
      case RegistryHive.CurrentUser:
        baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, rv);
        break;
      }

      var sSubKeyToOpen = @"Software\Microsoft\Office";
      RegistryKey regKey = null;
      try {
        regKey = baseKey.OpenSubKey(sSubKeyToOpen, writable: false);
      } catch {
        // Just don't want to get an exception
      }

      if (regKey != null) {
        foreach (var sExcelVerNo in regKey.GetSubKeyNames()) {
          if (sExcelVerNo.StartsWith(verString)) {
            var key = regKey.OpenSubKey(sExcelVerNo);
            if (key == null) { continue; }

            string installPath = string.Empty;
            RegistryKey excelVerKey = null;
            try {
              excelVerKey = key.OpenSubKey(@"Excel\InstallRoot");
            } catch {
              // just don't want exceptions
            }

            if (excelVerKey != null) {
              // The Path value is read from InstallRoot itself, hence the empty subkey name.
              installPath = ReadSubKeyValString(excelVerKey, string.Empty, "Path");
            }

            if (!string.IsNullOrWhiteSpace(installPath)) {
              if (System.IO.File.Exists(installPath) || System.IO.Directory.Exists(installPath)) {
                valPathKeyFound = true;
                break;
              }
            }
          }
        }
      }

      return valPathKeyFound;
    }

    /// <summary>
    /// Reads the default value of HKCR\Excel.Application\CurVer and returns what follows the base
    /// ProgID, with leading dots removed, so "Excel.Application.16" gives "16". Returns an empty
    /// string when the key or value is missing, when the value lacks that prefix or equals it
    /// exactly, or when a non-string value makes the cast throw.
    /// </summary>
    private string GetExcelCurVer() {
      var curVersion = string.Empty;
      var baseProgId = "Excel.Application";
      var baseProgIdLen = baseProgId.Length;

      RegistryKey regKey = null;
      try {
        regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(baseProgId);
        if (regKey != null) {
          var appKey = regKey;
          regKey = regKey.OpenSubKey(@"CurVer");
          appKey.Close();
          if (regKey != null) {
            var curVerVal = (string)(regKey.GetValue(""));
            if (!string.IsNullOrWhiteSpace(curVerVal)) {
              if (curVerVal.StartsWith(baseProgId) && (curVerVal.Length > baseProgIdLen)) {
                curVersion = curVerVal.Substring(baseProgIdLen).TrimStart(".".ToCharArray());
              }
            }
            regKey.Close();
          }
        }
      } catch {
        // we don't care about the exception, we got the info we need if we can get the cur version number
      }

      return curVersion;
    }

    /// <summary>
    /// Does nothing when either bit count is Unknown, which leaves both add-in keys null so that
    /// RetrieveAddinInfo reports an error. Otherwise both hives are opened in the view chosen from
    /// IsWow6432Node, and the Addins subkeys are opened read-only and kept in fields.
    /// </summary>
    private void UpdateRegLocations() {
      if (ASWRegUtil.AppBits == NumBits.Unknown || ASWRegUtil.ExcelBits == NumBits.Unknown ) { return; }

      this.RegPathToXlAddins = @"Software\Microsoft\Office\Excel\Addins";
      RegistryView view = ASWRegUtil.GetRegistryView(this.IsWow6432Node);
      RegistryKey baseKeyLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
      RegistryKey baseKeyCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);

      _addinRegKeyLM = baseKeyLM.OpenSubKey(RegPathToXlAddins);
      _addinRegKeyCU = baseKeyCU.OpenSubKey(RegPathToXlAddins);
    }

    /// <summary>
    /// Resolves a ProgID to its in-process server path in two hops. The default value of
    /// HKCR\&lt;ProgID&gt;\CLSID gives a class id, and the default value of
    /// HKCR\CLSID\&lt;id&gt;\InprocServer32 gives the path. Any missing link returns an empty
    /// string.
    /// </summary>
    private string GetFileLocation(string progId) {
      string guid = string.Empty;
      string fileLoc = string.Empty;
      var progIdKey = new System.Text.StringBuilder();
      progIdKey.Append(progId);
      RegistryView view = ASWRegUtil.GetRegistryView(this.IsWow6432Node);
      RegistryKey classesRootKey = null;
      RegistryKey progIdRegKey = null;
      try {
        classesRootKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view);
        // The ProgID is looked up through Registry.ClassesRoot, while the CLSID hop below goes
        // through classesRootKey, which is opened in the chosen view.
        progIdRegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(progIdKey.ToString());
      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
      }

      if (progIdRegKey != null) {
        // An empty value name reads the CLSID subkey's default value.
        guid = ReadSubKeyValString(progIdRegKey,"CLSID", string.Empty);
        progIdRegKey.Close();
      }

      // Without a class id there is nothing more to look up, so the view key is closed before
      // returning.
      if (string.IsNullOrWhiteSpace(guid)) {
        if (classesRootKey != null) { classesRootKey.Close(); }
        return string.Empty;
      }

      progIdKey = new System.Text.StringBuilder();
      progIdKey.Append(@"CLSID\");
      progIdKey.Append(guid);

      RegistryKey curAddInRegKey = null;
      try {
        curAddInRegKey = classesRootKey.OpenSubKey(progIdKey.ToString());

      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
      }

      if (curAddInRegKey != null) {
        try {
          fileLoc = ReadSubKeyValString(curAddInRegKey, "InprocServer32", string.Empty);
        } catch {
          // could be any number of reasons we can't reach registry here...just don't want to crash the app
        }
        curAddInRegKey.Close();
      }
      classesRootKey.Close();

      return fileLoc;
    }

    /// <summary>
    /// Returns null, not an empty string, when the value is absent, because the cast passes null
    /// through. A non-string value makes the cast throw; the exception is caught and val stays
    /// string.Empty.
    /// </summary>
    private string ReadAddinKeyValFriendlyName(RegistryKey key) {
      string val = string.Empty;
      try {
        val = (string)(key.GetValue(@"FriendlyName"));
      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
      }

      return val;
    }

    /// <summary>
    /// Follows the same rules as ReadAddinKeyValFriendlyName: null for an absent value and an empty
    /// string for a non-string one.
    /// </summary>
    private string ReadAddinKeyValDescription(RegistryKey key) {
      string val = string.Empty;
      try {
        val = (string)(key.GetValue(@"Description"));
      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
      }

      return val;
    }

    /// <summary>
    /// Reads through the string reader, so a DWORD 3 comes back as "3" and parses to 3. A missing
    /// value or non-integer text leaves -1, which both passes of RetrieveAddinInfo skip.
    /// </summary>
    private int ReadAddinKeyValLoadBehaviorInt(RegistryKey key) {
      int val = -1;
      try {
        var strVal = ReadSubKeyValString(key, string.Empty, "LoadBehavior");
        if (!string.IsNullOrWhiteSpace(strVal)) {
          int intVal;
          if (int.TryParse(strVal, out intVal)) {
            val = intVal;
          }
        }
      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
      }

      return val;
    }

    /// <summary>
    /// Reads valName from key itself when subKeyName is blank, and otherwise from that direct
    /// subkey; an empty valName means the default value. The subkey must appear in GetSubKeyNames,
    /// and List.Contains compares case-sensitively, so the stored spelling must match exactly.
    /// Every failure, and every null or missing value, yields an empty string.
    /// </summary>
    private string ReadSubKeyValString(RegistryKey key, string subKeyName, string valName) {
      if (key == null) { return string.Empty; }

      string retVal = string.Empty;
      try {
        RegistryKey subKey = null;
        if (!string.IsNullOrWhiteSpace(subKeyName)) {
          if (key.SubKeyCount == 0) { return string.Empty; }

          var names = new List<string>(key.GetSubKeyNames());
          if (!names.Contains(subKeyName)) { return string.Empty; }

          subKey = key.OpenSubKey(subKeyName);
          if (subKey == null) { return string.Empty; }
        } else {
          subKey = key;
        }

        object val = subKey.GetValue(valName);
        // Only a subkey opened here is closed; key belongs to the caller and stays open.
        if (subKey != key) { subKey.Close(); }
        if (val == null) { return string.Empty; }

        retVal = val.ToString();
      } catch {
        // could be any number of reasons we can't reach registry here...just don't want to crash the app
        return string.Empty;
      }

      return retVal;
    }

    /// <summary>
    /// Set only by RetrieveAddinInfo, and empty after a full read.
    /// </summary>
    public string ErrorDesc { get; private set; } = string.Empty;

    /// <summary>
    /// Get-only, so each collection instance never changes and bindings to it keep seeing entries
    /// as they are added.
    /// </summary>
    public ObservableCollection<AddinInfo> LstNonASWAddins { get;} = new ObservableCollection<AddinInfo>();

    public ObservableCollection<BravilioAddinInfo> LstASWAddins { get;} = new ObservableCollection<BravilioAddinInfo>();

    private string RegPathToXlAddins { get; set; } = string.Empty;

    /// <summary>
    /// the collection of all known Bravilio Excel addins (populated on the fly)
    /// </summary>
    private List<BravilioAddInVersionInfo> _lstBravilioVersionInfo;

    /// <summary>
    /// dictionary with all known ProgIDs, keyed by the LM ProgID
    /// </summary>
    private Dictionary<string, BravilioAddInVersionInfo> _dicBravilioProgIdLmToVerInfo;

    /// <summary>
    /// dictionary with all known ProgIDs, keyed by the CU ProgID
    /// </summary>
    private Dictionary<string, BravilioAddInVersionInfo> _dicBravilioProgIdToVerInfo;

    /// <summary>
    /// Add-in keys opened by UpdateRegLocations. They are null when it returned early or the Addins
    /// subkey is absent, which RetrieveAddinInfo checks before reading.
    /// </summary>
    private RegistryKey _addinRegKeyLM;
    private RegistryKey _addinRegKeyCU;
  }
}
