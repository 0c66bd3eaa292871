/*
 * Wraps one registry scan for a WPF dialog. Creating the view model creates the registry helper,
 * which reads and sorts the add-in entries at once. The view model exposes those lists and the
 * process and Excel bit counts for binding. Two commands end the dialog by raising OnCloseRequest,
 * and one of them writes every entry first.
 */
namespace BelneLia.ASWXL {
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Windows.Input;

  public class ASWRegVm : INotifyPropertyChanged {
    public ASWRegVm() { }

    /// <summary>
    /// This field initializer runs before the constructor body, so the registry scan, any conflict
    /// message box and the initial writes all happen when the view model is created.
    /// </summary>
    private ASWRegUtil _aswReg = new ASWRegUtil();

    public ASWRegUtil ASWReg {
      get {
        return _aswReg;
      } }

    public ObservableCollection<BravilioAddinInfo> LstAddinInfoASW {
      get {
        return _aswReg.LstASWAddins;
      }
    }

    public ObservableCollection<AddinInfo> LstAddinInfoNonASW {
      get {
        return _aswReg.LstNonASWAddins;
      }
    }

    /// <summary>
    /// AppBits is never Unknown, so an Excel whose bitness was not detected always reads as a
    /// mismatch.
    /// </summary>
    public bool NumBitsMatch {
      get {
        return (ASWRegUtil.ExcelBits == ASWRegUtil.AppBits);
      }
    }

    public string DetectedOrNot {
      get {
        return NumBitsMatch ? Strings.ASW_DetectedVersion : Strings.ASW_NotDetectedVersion;
      }
    }

    public NumBits AppBitsDetected {
      get {
        return ASWRegUtil.AppBits;
      }
    }

    private AddinInfo _curAddinInfo;
    public AddinInfo CurAddinInfo {
      get {
        return _curAddinInfo;
      }
      set {
        _curAddinInfo = value;
        Notify("CurAddinInfo");
      }
    }

    private RelayCommand _closeRequest;
    /// <summary>
    /// The command is created on first access and reused after that; it is always enabled.
    /// </summary>
    public ICommand CloseRequest {
      get {
        if (this._closeRequest == null) {
          this._closeRequest = new RelayCommand(
            param => { this.RequestCloseNow(); },
            param => { return this.IsCloseEnabled(); }
          );
        }
        return this._closeRequest;
      }
    }
    private bool IsCloseEnabled() {
      return true;
    }
    private void RequestCloseNow() {
      this.OnCloseRequest?.Invoke(this, new EventArgs());
    }

    private RelayCommand _writeValsAndCloseRequest;
    public ICommand WriteValsAndCloseRequest {
      get {
        if (this._writeValsAndCloseRequest == null) {
          this._writeValsAndCloseRequest = new RelayCommand(
            param => { this.RequestWriteAndCloseNow(); },
            param => { return this.IsWriteAndCloseEnabled(); }
          );
        }
        return this._writeValsAndCloseRequest;
      }
    }

    /// <summary>
    /// Enabled only while some entry in either list reports IsDirty.
    /// </summary>
    private bool IsWriteAndCloseEnabled() {
      if (this.LstAddinInfoASW != null) {
        foreach (var addin in this.LstAddinInfoASW) {
          if (addin.IsDirty) {
            return true;
          }
        }
      }
      if (this.LstAddinInfoNonASW != null) {
        foreach (var addin in this.LstAddinInfoNonASW) {
          if (addin.IsDirty) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Calls Write(false) on every entry, ordinary add-ins first, and then raises the same close
    /// event as CloseRequest.
    /// </summary>
    private void RequestWriteAndCloseNow() {
      foreach (var addin in this.LstAddinInfoNonASW) {
        addin.Write(false);
      }
      foreach (var addin in this.LstAddinInfoASW) {
        addin.Write(false);
      }
      this.OnCloseRequest?.Invoke(this, new EventArgs());
    }

    public event EventHandler OnCloseRequest;

    // *** Boilerplate
    private void Notify(string propName) {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
