/*
 * A WPF window uses an ASWRegVm as its data context and closes itself when the view model raises
 * OnCloseRequest, dropping that subscription once closed. It shows two add-in lists, and a
 * selection in either one is written to the view model's CurAddinInfo. Picking in one list clears
 * the other list's selection. Clicking a row's checkbox selects that row. Enums for registry hive,
 * bitness and add-in load behaviour values are declared alongside.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.ASWXL
{
    /// <summary>
    /// Interaction logic for AswAddinSelectForm.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the view model exists when
        /// the handler is attached and the data context is set.
        /// </summary>
        private ASWRegVm _vm = new ASWRegVm();

        public MainWindow()
        {
            InitializeComponent();
            _vm.OnCloseRequest += _vm_OnCloseRequest;
            this.DataContext = _vm;
        }

        private void _vm_OnCloseRequest(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (_vm != null)
                {
                    // Removing the handler drops the delegate through which the view model refers
                    // to this window.
                    _vm.OnCloseRequest -= _vm_OnCloseRequest;
                }
            }
            catch { }
        }

        private void lstAswAddins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // Clearing the other list raises its SelectionChanged with no added items, so that
                // handler does nothing and CurAddinInfo keeps the value set here.
                lstNonAswAddins.SelectedIndex = -1; // to avoid displaying incorrect data.

                // SelectedIndex indexes LstAddinInfoASW directly, which relies on the list's items
                // having the same order as that collection.
                if (_vm != null && lstAswAddins.SelectedIndex > -1 &&
                    _vm.LstAddinInfoASW != null && _vm.LstAddinInfoASW.Count > lstAswAddins.SelectedIndex)
                {
                    _vm.CurAddinInfo = _vm.LstAddinInfoASW[lstAswAddins.SelectedIndex];
                }
            }
        }

        private void lstNonAswAddins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                lstAswAddins.SelectedIndex = -1; // to avoid displaying incorrect data.

                if (_vm != null && lstNonAswAddins.SelectedIndex > -1 &&
                    _vm.LstAddinInfoNonASW != null && _vm.LstAddinInfoNonASW.Count > lstNonAswAddins.SelectedIndex)
                {
                    _vm.CurAddinInfo = _vm.LstAddinInfoNonASW[lstNonAswAddins.SelectedIndex];
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex to the clicked row raises SelectionChanged, which then updates
            // CurAddinInfo.
            var srcObj = (sender as CheckBox).DataContext as BravilioAddinInfo;
            if (srcObj == null) return;

            for (int i = 0; i < lstAswAddins.Items.Count; i++)
            {
                // == on an item typed object compares references, so an equal but distinct entry
                // is not picked.
                if (lstAswAddins.Items[i] == srcObj)
                {
                    lstAswAddins.SelectedIndex = i;
                    return;
                }
            }
        }

        private void ChkNonAswAddins_Click(object sender, RoutedEventArgs e)
        {
            // Rows in this list are matched as AddinInfo rather than BravilioAddinInfo.
            var srcObj = (sender as CheckBox).DataContext as AddinInfo;
            if (srcObj == null) return;

            for (int i = 0; i < lstNonAswAddins.Items.Count; i++)
            {
                if (lstNonAswAddins.Items[i] == srcObj)
                {
                    lstNonAswAddins.SelectedIndex = i;
                    return;
                }
            }
        }
    }

    public enum RegHive
    {
        Unspecified = 0,
        LocalMachine = 1,
        CurrentUser = 2,
    }

    public enum NumBits
    {
        Unknown = 0,
        Bits32 = 1,
        Bits64 = 2,
    }

    public enum AddinLoadBehavior
    {
        /// <summary>
        /// -1 lies outside the single-bit values below and marks a behaviour not yet read.
        /// </summary>
        NotSetYet = -1,
        DoNotLoadAuto = 0,
        LoadAtStartup = 0x2,
        LoadOnDemand = 0x8,
        LoadFirstTimeThenOnDemand_Connect = 0x10,
        LoadFirstTimeThenOnDemand_ShellExt = 0x20,
    }
}
