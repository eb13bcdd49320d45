/*
 * Lets the user pick stations in a grid, correct their type, IP address, user ID and password, and
 * then check the selected stations from a background thread. StartUpgrade validates the selected
 * rows on the UI thread, first for required fields and then for duplicate addresses, opens a modal
 * progress dialog and starts RunUpgrade on a worker thread. RunUpgrade runs the inherited scan,
 * waits for it to end, and lets CheckStation match each selected row to a scan result, ping it and
 * confirm it over TCP, recording a status per row. foundIpAddresses is shared by the duplicate
 * check, the scan callback OnStationFound and IsScanAllowed. Editing handlers clear a row's error
 * marks, key handlers move focus between cells, and the completion callback reports whether the
 * selection is usable.
 */
using FirmwareUpgradeTool.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
using System.Net.NetworkInformation;
namespace Converters
{
    /// <summary>
    /// StationUpgradeWindow.xaml の相互作用ロジック
    /// </summary>
	public sealed partial class StationUpgradeWindow : NetworkScanner
    {
        /// <summary>
        /// Filled by OnStationFound while the scan runs and emptied at the start of each
        /// RunUpgrade, so it only holds results of the latest scan.
        /// </summary>
        private List<StationViewModel> foundStations = new List<StationViewModel>();
        /// <summary>
        /// Used two ways: HasDuplicateIpAddress rebuilds it from the selected rows' addresses, and
        /// RunUpgrade empties it so OnStationFound can refill it with scanned addresses, which
        /// IsScanAllowed then reads.
        /// </summary>
        private HashSet<string> foundIpAddresses = new HashSet<string>();
        /// <summary>
        /// Receives true when at least one station is selected and all selected ones are Available;
        /// when it is null the ?. calls simply skip the notification.
        /// </summary>
        private System.Action<bool> completionCallback;

        public StationUpgradeWindow(StationListViewModel viewModel)
		{
			// Most methods log one fixed pair of decoder keys on entry and on exit; these debug
			// lines have no effect on the result.
			Logger.LogDebug(StringDecoder.GetString(1701355623));
            this.InitializeComponent(); 
			this.SetResource(viewModel);
			// Subscribed only after SetResource, because the handler reads the grid's items, which
			// come from the view model.
			this.stationGrid.SelectedCellsChanged += this.OnStationGridSelectedCellsChanged;
			Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
					
		public System.Action<bool> GetCompletionCallback()
		{
			return this.completionCallback;
		}
		
		/// <summary>
		/// Replaces any earlier callback; only one listener is kept.
		/// </summary>
		public void SetCompletionCallback(System.Action<bool> callback)
		{
			this.completionCallback = callback;
		}
		/// <summary>
		/// Moves keyboard focus into the first input control inside the newly selected cell, so a
		/// click on a cell lands in its text box, combo box or check box.
		/// </summary>
		private void OnStationGridSelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			try
			{
				// Detached while the handler runs so that focusing a control, which may change the
				// grid's selection, does not re-enter this handler; the finally block attaches it
				// again on every path, including the early returns.
				this.stationGrid.SelectedCellsChanged -= OnStationGridSelectedCellsChanged;
				// An empty selection, for example after the selection is cleared, leaves focus
				// where it is.
				if ((((System.Windows.Controls.DataGrid)sender).SelectedCells == null) || (!((System.Windows.Controls.DataGrid)sender).SelectedCells.Any<System.Windows.Controls.DataGridCellInfo>()))
				{
					return;
				}
				// Only the first selected cell is used when several are selected.
				System.Windows.Controls.DataGridCellInfo cell = ((System.Windows.Controls.DataGrid)sender).SelectedCells[0];
				System.Windows.FrameworkElement cellControl = cell.Column.GetCellContent(cell.Item);
				this.FocusFirstInput(cellControl);
				return;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex);
				// Errors are not rethrown from UI handlers; the user sees a generic error dialog
				// owned by this window instead.
				new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
				return;
			}
			finally
			{
				this.stationGrid.SelectedCellsChanged += OnStationGridSelectedCellsChanged;
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}
		}

		/// <summary>
		/// Unticking a row's check box wipes all four error marks of the current row, so a row that
		/// is no longer selected does not keep stale marks; in both cases the selection state is
		/// reported afterwards.
		/// </summary>
		private void OnSelectCheckBoxClick(object sender, System.Windows.RoutedEventArgs e)
		{
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
				var thisCheckBox = sender as CheckBox;
                // Only an explicit false clears the marks; true and the undetermined null state go
                // straight to the callback.
                if ((thisCheckBox.IsChecked == false) && (thisCheckBox.IsChecked != null))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701348702));
					// The grid's item index is used as an index into Stations, so this relies on
					// the grid showing the stations in the same order; -1 means no current item.
					var index = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
                    if ((index < 0) || (GetResource().Stations.Count <= index))
                    {
                        return;
                    }
                    Logger.LogDebug(StringDecoder.GetString(1701348675));
					var station = GetResource().Stations[index];
                    station.IsStationTypeError = false;
                    station.IsIpAddressError = false;
                    station.IsUserIdError = false;
                    station.IsPasswordError = false;
                }

                // Not reached when the index check above returns early, so no notification is sent
                // in that case.
                this.GetCompletionCallback()?.Invoke(this.IsSelectionAvailable());
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        /// <summary>
        /// Reported through the completion callback after a selection change and after a check.
        /// </summary>
        private bool IsSelectionAvailable()
        {
			// Stops at the first selected station that is not Available. The result is
			// true only if at least one station is selected and every selected one is
			// Available.
			var isError = false;
			var selectCount = 0;
            for (int i = 0; i < GetResource().Stations.Count; i++)
            {
                var station = GetResource().Stations[i];
                Logger.LogDebug(StringDecoder.GetString(1701356207) + station.Number);
                if (station.IsSelected)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701348767));
                    selectCount += 1;

                    if (station.StationStatusType != StationViewModel.StatusType.Available)
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701348857));
                        isError = true;
                        break;
                    }
                }
            }

            // Example: two selected rows, Available then InProcess, stop at the second and give
            // false; no selected rows give false as well.
            return !isError && (selectCount > 0);
        }

        /// <summary>
        /// Clears the user-ID mark as soon as the box holds non-blank text; the mark is only set
        /// again by ValidateUserId when a run is started.
        /// </summary>
        private void OnUserIdTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            var thisTextBox = sender as System.Windows.Controls.TextBox;
            if (!string.IsNullOrWhiteSpace(thisTextBox.Text))
            {
                Logger.LogDebug(StringDecoder.GetString(1701348675));
                var index = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
                if ((index < 0) || (GetResource().Stations.Count <= index))
                {
                    return;
                }
                GetResource().Stations[index].IsUserIdError = false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// Same pattern as the user-ID handler; a blank password keeps its mark until the next
        /// validation.
        /// </summary>
        private void OnPasswordTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            var thisTextBox = sender as System.Windows.Controls.TextBox;
            if (!string.IsNullOrWhiteSpace(thisTextBox.Text))
            {
                Logger.LogDebug(StringDecoder.GetString(1701348675));
                var index = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
                if ((index < 0) || (GetResource().Stations.Count <= index))
                {
                    return;
                }
                GetResource().Stations[index].IsPasswordError = false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
        /// <summary>
        /// Clears the address mark for any non-blank text, even text that is not a valid address;
        /// format and support are checked only in ValidateIpAddress.
        /// </summary>
        private void OnIpAddressTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
			var thisTextBox = sender as System.Windows.Controls.TextBox;
            if (!string.IsNullOrWhiteSpace(thisTextBox.Text))
            {
                Logger.LogDebug(StringDecoder.GetString(1701348675));
                var index = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
                if ((index < 0) || (GetResource().Stations.Count <= index))
                {
                    return;
                }
                GetResource().Stations[index].IsIpAddressError = false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

		/// <summary>
		/// A combo box whose selection becomes null leaves the type mark as it is.
		/// </summary>
		private void OnStationTypeSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            var thisComboBox = sender as System.Windows.Controls.ComboBox;
            if (thisComboBox.SelectedItem != null)
            {
                Logger.LogDebug(StringDecoder.GetString(1701348675));
				var index = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
                if ((index < 0) || (GetResource().Stations.Count <= index))
                {
                    return;
                }
                GetResource().Stations[index].IsStationTypeError = false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// Accepts a paste only if the clipboard text parses as an int, and PasteText then checks
        /// the merged text with the same rule. Example: pasting "3" into "12" gives "123" and is
        /// kept, while "3.5" or a value beyond the int range is rejected before anything changes.
        /// </summary>
        private void OnNumericPasteExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {                
				System.Func<string, bool> isNumeric = (string text) => { return (int.TryParse(text, out var outVal)); };
                var clipString = System.Windows.Clipboard.GetText();
				
				if (!isNumeric(clipString))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701348809) + clipString);
                    // Marking the event handled stops the rejected text from being pasted by any
                    // other handler.
                    e.Handled = true;
                    return;
                }                

                this.PasteText(sender as System.Windows.Controls.TextBox, clipString, isNumeric);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        /// <summary>
        /// The clipboard text must itself pass IsIpAddressFormat, so a fragment such as the last
        /// part of an address is rejected; the merged text is not checked again because PasteText
        /// gets no predicate.
        /// </summary>
        private void OnIpAddressPasteExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                var clipString = System.Windows.Clipboard.GetText();

                if (!NetworkValidator.IsIpAddressFormat(clipString))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701348376) + clipString);
                    e.Handled = true;
                    return;
                }

                this.PasteText(sender as System.Windows.Controls.TextBox, clipString, null);
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }								
		private void OnIpAddressPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
			// The last argument is the grid column index of the address column; the user-ID and
			// password handlers pass their own columns.
			this.MoveFocusByKey(sender, e, 5);
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        private void OnUserIdPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
			this.MoveFocusByKey(sender, e, 8);
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
        private void OnPasswordPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
			this.MoveFocusByKey(sender, e, 9);
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }								
		/// <summary>
		/// Arrow keys move focus between cells of the same column; Left and Right refocus the cell
		/// in the current row, Up and Down move one row. A disabled box ignores the keys.
		/// </summary>
		private void MoveFocusByKey(object sender, System.Windows.Input.KeyEventArgs e, int column)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            if (!(sender as System.Windows.Controls.TextBox).IsEnabled)
            {
                return;
            }
            Logger.LogDebug(StringDecoder.GetString(1701348455));
            switch (e.Key)
            {
                case System.Windows.Input.Key.Left:
                    Logger.LogDebug(StringDecoder.GetString(1701348431));
                    this.FocusCell(column, 0);
                    break;
                case System.Windows.Input.Key.Right:
                    Logger.LogDebug(StringDecoder.GetString(1701348533));
                    this.FocusCell(column, 0);
                    break;
                case System.Windows.Input.Key.Up:
                    Logger.LogDebug(StringDecoder.GetString(1701348508));
                    this.FocusCell(column, -1);
                    break;
                case System.Windows.Input.Key.Down:
                    Logger.LogDebug(StringDecoder.GetString(1701348488));
                    this.FocusCell(column, 1);
                    break;
                default:
                    break;
            }
            // e.Handled is never set here, so the key still reaches the text box after focus is
            // moved.
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
								
		/// <summary>
		/// Focuses the cell in the given column of the row that lies increase rows from the current
		/// row. Example: with three rows, Down on row 2 asks for row 3, which is out of range, so
		/// nothing moves; Up on row 0 stops the same way.
		/// </summary>
		private void FocusCell(int column, int increase)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            int selectedRow = this.stationGrid.Items.IndexOf(this.stationGrid.CurrentItem);
            if ((selectedRow + increase < 0) || (selectedRow + increase >= this.stationGrid.Items.Count))
            {
                Logger.LogDebug(StringDecoder.GetString(1701348598));
                return;
            }
            var row = (System.Windows.Controls.DataGridRow)this.stationGrid.ItemContainerGenerator.ContainerFromIndex(selectedRow + increase);
            // The DataGridCell is the parent of the cell's content element, and focusing the cell
            // rather than its content selects the cell.
            var cell = (System.Windows.Controls.DataGridCell)this.stationGrid.Columns[column].GetCellContent(row).Parent;
            if (cell != null)
            {
                Logger.LogDebug(StringDecoder.GetString(1701348571));
                cell.Focus();
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
								
		/// <summary>
		/// Runs all four field checks on every selected row, so every bad field gets its mark in
		/// one pass; unselected rows keep whatever marks they had.
		/// </summary>
		private bool ValidateSelectedStations()
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			try
			{
				// Counts the grid's items but reads Stations by the same index, so both lists must
				// have the same length and order.
				var collection = this.stationGrid.Items;
				var result = true;
				for (int i = 0; i < collection.Count; i++)
				{
					Logger.LogDebug(StringDecoder.GetString(1701362034) + i);
					var station = GetResource().Stations[i];
					if (!station.IsSelected)
					{
						Logger.LogDebug(StringDecoder.GetString(1701349172) + i);
						continue;
					}

					// The checks are not short-circuited: a row with a missing type still has its
					// address, user ID and password checked and marked.
					if (!ValidateStationType(station))
					{
						Logger.LogDebug(StringDecoder.GetString(1701349125) + i);
						result = false; 
					}	

					if (!ValidateIpAddress(station))
					{
						Logger.LogDebug(StringDecoder.GetString(1701349205) + i);
						result = false; 
					}

					if (!ValidateUserId(station))
					{
						Logger.LogDebug(StringDecoder.GetString(1701349291) + i);
						result = false; 
					}

					if (!ValidatePassword(station))
					{
						Logger.LogDebug(StringDecoder.GetString(1701349374) + i);
						result = false; 
					}
				}
				return result;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex);
				// The exception goes on to StartUpgrade, whose own catch logs it again and
				// rethrows it.
				throw ex;
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}
		}								
		/// <summary>
		/// A field that cannot be edited always counts as valid and its mark is left untouched; an
		/// editable one has its mark set or cleared, so a corrected field loses its mark here.
		/// </summary>
		private bool ValidateStationType(StationViewModel thisStation)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			var result = true;
			if (thisStation.IsStationTypeEditable)
			{
				Logger.LogDebug(StringDecoder.GetString(1701349330));
				if (thisStation.SelectedStationType == null)
				{
					Logger.LogDebug(StringDecoder.GetString(1701348914));
					thisStation.IsStationTypeError = true;
					result = false; 
				}
				else
				{
					Logger.LogDebug(StringDecoder.GetString(1701348883));
					thisStation.IsStationTypeError = false;
				}

			}
			Logger.LogDebug(StringDecoder.GetString(1701356213));
			return result;
		}	  
		private bool ValidateIpAddress(StationViewModel thisStation)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			var result = true;
			if (thisStation.IsIpAddressEditable)
			{
				Logger.LogDebug(StringDecoder.GetString(1701348968));
				// The blank check comes first, so IsSupportedIpAddress never receives null or
				// whitespace.
				if (string.IsNullOrWhiteSpace(thisStation.IpAddress) || !NetworkValidator.IsSupportedIpAddress(thisStation.IpAddress))
				{
					Logger.LogDebug(StringDecoder.GetString(1701348942));
					thisStation.IsIpAddressError = true;
					result = false;
				}
				else
				{
					Logger.LogDebug(StringDecoder.GetString(1701349037));
					thisStation.IsIpAddressError = false;
				}
			}
			Logger.LogDebug(StringDecoder.GetString(1701356213));
			return result;
		}	  
		/// <summary>
		/// Only presence is checked: any non-blank user ID passes.
		/// </summary>
		private bool ValidateUserId(StationViewModel thisStation)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			var result = true;
			if (thisStation.IsUserIdEditable)
			{
				Logger.LogDebug(StringDecoder.GetString(1701349000));
				if (string.IsNullOrWhiteSpace(thisStation.UserId))
				{
					Logger.LogDebug(StringDecoder.GetString(1701349107));
					thisStation.IsUserIdError = true;
					result = false;
				}
				else
				{
					Logger.LogDebug(StringDecoder.GetString(1701349079));
					thisStation.IsUserIdError = false;
				}
			}
			Logger.LogDebug(StringDecoder.GetString(1701356213));
			return result;
		}
		/// <summary>
		/// Like the user-ID check, any non-blank password passes.
		/// </summary>
		private bool ValidatePassword(StationViewModel thisStation)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			var result = true;
			if (thisStation.IsPasswordEditable)
			{
				Logger.LogDebug(StringDecoder.GetString(1701347639));
				if (string.IsNullOrWhiteSpace(thisStation.Password))
				{
					Logger.LogDebug(StringDecoder.GetString(1701347611));
					thisStation.IsPasswordError = true;
					result = false;
				}
				else
				{
					Logger.LogDebug(StringDecoder.GetString(1701347704));
					thisStation.IsPasswordError = false;
				}
			}
			Logger.LogDebug(StringDecoder.GetString(1701356213));
			return result;
		}		
		
		/// <summary>
		/// Finds selected rows that share an address with an earlier selected row. Example:
		/// selected rows with A, B, A add A and B to the set, then find A again, so the result is
		/// true and only the third row is marked; the first A stays clean.
		/// </summary>
		private bool HasDuplicateIpAddress()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
				// Rebuilt from scratch on every call; the addresses left in the set are read later
				// by IsScanAllowed until RunUpgrade clears it.
				this.foundIpAddresses.Clear();
                var collection = this.stationGrid.Items;
                var result = false;
                for (int i = 0; i < collection.Count; i++)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701362034) + i);
                    var station = GetResource().Stations[i];
                    if (!station.IsSelected)
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701360459));
                        continue;
                    }

                    bool exists = foundIpAddresses.Contains(station.IpAddress);
					if (exists)
                    {       
						Logger.LogDebug(StringDecoder.GetString(1701347673));
                        result = true;
                    }
                    else
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701347774));
                        foundIpAddresses.Add(station.IpAddress);
                    }

                    // Rows whose address cannot be edited still make the result true but get no
                    // mark. StartUpgrade calls this only after field validation has passed, so
                    // clearing a mark here does not hide a format error.
                    if (station.IsIpAddressEditable && exists)
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701347743));
                        station.IsIpAddressError = true;
                    }
                    else if (station.IsIpAddressEditable && !exists)
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701347825));
                        station.IsIpAddressError = false;
                    }
                }
                return result;
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                throw ex;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

		
        /// <summary>
        /// Returns false as soon as a selected row with a non-blank address has not yet been seen
        /// in foundIpAddresses. Example: selected A and B with found {A} gives false; found {A, B,
        /// C} gives true. Unselected rows and rows without an address never make it false.
        /// </summary>
        protected override bool IsScanAllowed()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            foreach (var station in GetResource().Stations)
            {
                Logger.LogDebug(StringDecoder.GetString(1701356207) + station.Number);
                if (station.IsSelected && !string.IsNullOrWhiteSpace(station.IpAddress) &&
                    !foundIpAddresses.Contains(station.IpAddress))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701347783));
                    return false;
                }
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
            return true;
        }

		
		/// <summary>
		/// Records each station the scan reports; adding its address is what lets IsScanAllowed
		/// turn true once every selected address has been seen.
		/// </summary>
		protected override void OnStationFound(StationViewModel station)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            Logger.LogDebug(StringDecoder.GetString(1701347362));
            this.foundStations.Add(station);
            this.foundIpAddresses.Add(station.IpAddress);
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
		
		
		/// <summary>
		/// Checks the selection in a fixed order, at least one row, required fields, then unique
		/// addresses, and each failure shows a dialog and returns before any thread starts. Then it
		/// shows a modal progress dialog while RunUpgrade runs on a background thread, and reports
		/// the resulting selection state once the dialog has closed.
		/// </summary>
		public void StartUpgrade()
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));		
			System.Threading.Thread thread = null;
			try
			{
				if (GetResource().Stations.Count(station => { return (station.IsSelected); }) <= 0)
				{
					Logger.LogInfo(StringDecoder.GetString(1701347339));
					new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetMessage(StringDecoder.GetString(1701347438)), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
					return;
				}

				if (!ValidateSelectedStations())
				{
					Logger.LogWarning(StringDecoder.GetString(1701347407));
					new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetMessage(StringDecoder.GetString(1701347493)), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
					return;
				}

				if (this.HasDuplicateIpAddress())
				{
					Logger.LogWarning(StringDecoder.GetString(1701347456));
					new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetMessage(StringDecoder.GetString(1701347557)), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
					return;
				}
				
				var processDataSource = new ProgressDialogModel()
				{
					IsShowProgressBar = false,
					ProcessingMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701347526))
				};
				var progressDialog = new ProgressDialog(processDataSource) { Owner = System.Windows.Window.GetWindow(this) };
				// Pressing cancel only blocks closing the dialog; ProcessSelectedStations sees the
				// cancel and marks the rest as Interrupted, and RunUpgrade's finally allows
				// closing again.
				progressDialog.SetCancelCallback(dialog => { dialog.GetOperationState().CanCloseDialog = false; });
				this.ProgressDialog = progressDialog;

				// A background thread does not keep the process alive on exit. It is started
				// before ShowDialog because ShowDialog blocks this thread until the dialog closes.
				thread = new System.Threading.Thread(this.RunUpgrade) { IsBackground = true };
                thread.Start();
				this.ProgressDialog.ShowDialog();
				// The check has ended: report whether the selection can be upgraded now.
				this.GetCompletionCallback()?.Invoke(this.IsSelectionAvailable());
				return;
			}
			catch (System.Threading.ThreadAbortException ex)
			{
				Logger.LogException(ex);
				return;
			}
			catch (System.Exception ex)
			{
				Logger.LogException(ex);
				throw ex;
			}
			finally
			{
				// Runs after the early returns too, when no thread exists; the ?. calls cover a
				// dialog or thread that was never created, and the thread is aborted if it is
				// still running.
				this.ProgressDialog?.Close();
				this.ProgressDialog = null;
				thread?.Abort();
				thread = null;
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}
		}

		/// <summary>
		/// Called on the UI thread through the Dispatcher from RunUpgrade's catch; it raises the
		/// shared cancel flag before showing the error message.
		/// </summary>
		private void OnUpgradeFailed()
        {
			SupportTool.Commons.SSCommon.IsProcessCancel = true;
            new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetMessage(StringDecoder.GetString(1701348608)), true) { Owner = System.Windows.Window.GetWindow(this) }.ShowDialog();
        }
								
		/// <summary>
		/// Sets IsSelected to isSelected on every row matching the chosen type and then reports,
		/// over all rows, whether the selection is usable. CanAddStation is false only while
		/// IsSelected is assigned and is true afterwards, whatever it was before.
		/// </summary>
		public void ApplyStationTypeSelection(FirmwareUpgradeTool.Model.StationType selectedStationType, bool isSelected)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
				// Stays null until a selected row is seen, becomes true for the first one, and
				// turns false for any selected row that is not Available.
				System.Nullable<bool> result = default;
				StationViewModel selectTarget;
                for (int i = 0; i < this.GetResource().Stations.Count; i++)
                {
					selectTarget = this.GetResource().Stations[i];
                    Logger.LogDebug(StringDecoder.GetString(1701356207) + selectTarget.Number + StringDecoder.GetString(1701348129) + i);
                    var isSelectedOld = selectTarget.IsSelected;

                    if (this.IsMatchingStationType(selectTarget, selectedStationType))
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701348112) + isSelected.ToString() + StringDecoder.GetString(1701348201) + selectTarget.IsSelected.ToString());
                        selectTarget.CanAddStation = false;
                        selectTarget.IsSelected = isSelected;
                        selectTarget.CanAddStation = true;
                    }

                    // Runs for matching and non-matching rows alike, so rows selected earlier also
                    // count. Example: an Available row of the chosen type plus an already selected
                    // InProcess row of another type give false.
                    this.UpdateSelectionResult(selectedStationType, isSelectedOld, ref selectTarget, ref result);
                }

                // A null result, meaning nothing is selected, is reported as false.
                this.GetCompletionCallback()?.Invoke((result.HasValue && (result.Value)));
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                throw ex;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }
								
		/// <summary>
		/// A row with no type name never matches. Otherwise it matches when the chosen type's
		/// TypeKey equals a fixed key read from StringDecoder, which matches every typed row, or
		/// when the type names are equal.
		/// </summary>
		private bool IsMatchingStationType(StationViewModel station, FirmwareUpgradeTool.Model.StationType selectedStationType)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            if (string.IsNullOrEmpty(station.StationTypeName) ||
                ((!StringDecoder.GetString(1701361130).Equals(selectedStationType.TypeKey)) &&
                 (!selectedStationType.TypeName.Equals(station.StationTypeName))))
            {
                Logger.LogDebug(StringDecoder.GetString(1701348187) + selectedStationType.TypeName + StringDecoder.GetString(1701348244) + station.StationTypeName);
                return false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
            return true;
        }

		
		/// <summary>
		/// The tri-state result is carried across rows through ref. For a row that is now
		/// unselected, ClearStationErrors wipes its marks only if it was selected before this pass,
		/// so rows that stayed unselected keep their marks.
		/// </summary>
		private void UpdateSelectionResult(FirmwareUpgradeTool.Model.StationType selectedStationType, bool wasSelected, ref StationViewModel thisStation, ref System.Nullable<bool> checkResult)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            if (!thisStation.IsSelected)
            {
                Logger.LogDebug(StringDecoder.GetString(1701348344) + thisStation.Number);
                this.ClearStationErrors(wasSelected, ref thisStation);
            }
            else
            {
                Logger.LogDebug(StringDecoder.GetString(1701348289) + thisStation.Number);
                if (!checkResult.HasValue)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701347854));
                    checkResult = true;
                }
                if (thisStation.StationStatusType != StationViewModel.StatusType.Available)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701347940) + thisStation.Number);
                    checkResult = false;
                }
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

		/// <summary>
		/// Worker-thread body started by StartUpgrade. It marks the selected rows InProcess, resets
		/// the scan state, runs the inherited scan and then checks each selected row. targetIndex
		/// is updated by ProcessSelectedStations through ref, so on failure the catch knows which
		/// row was being checked; it stays 0 if the failure happens before the loop.
		/// </summary>
		private void RunUpgrade()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            var targetIndex = 0;
            try
            {
                this.ApplySelectedStatus(StationViewModel.StatusType.InProcess);			
                // Emptied so that IsScanAllowed and ApplyFoundStationInfo only see stations found
                // by this run's scan.
                this.foundStations.Clear();
                this.foundIpAddresses.Clear();
			
				SupportTool.Commons.SSCommon.IsProcessCancel = false;				
				// IsFirstPhaseEnabled is true for this scan only if at least one selected row has
				// IpVersion "1"; the loop stops at the first such row.
				this.IsFirstPhaseEnabled = false;
                for (int i = 0; i < GetResource().Stations.Count; i++)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701362034) + i);
                    var station = GetResource().Stations[i];
                    if (station.IsSelected)
                    {
                        if (station.IpVersion.Equals("1"))
                        {
							this.IsFirstPhaseEnabled = true;
                            Logger.LogDebug(StringDecoder.GetString(1701348019));
							break;
                        }
                    }
				}
				this.StartScan();
				// Busy-waits in 1 ms steps until the scan reports it has finished or has been
				// aborted. Stations are only checked after that point.
				while (!this.IsScanFinished && !this.IsAborted)
				{
					Logger.LogDebug(StringDecoder.GetString(1701347989));
					System.Threading.Thread.Sleep(1);
				}

				this.ProcessSelectedStations(ref targetIndex);
			}
            catch (System.Threading.ThreadAbortException ex)
            {
                Logger.LogException(ex);
                return;
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                // Example: an exception while row 3 is being checked marks row 3
                // AuthenticationFail, and the message is shown on the UI thread.
                this.ApplyStatus(StationViewModel.StatusType.AuthenticationFail, targetIndex, null, true);
                this.Dispatcher.Invoke(new System.Action(this.OnUpgradeFailed));
			}
			finally
			{
				// Restores the defaults for the next run whether the run succeeded, failed or was
				// aborted.
				this.IsFirstPhaseEnabled = true;
                this.IsAborted = false;
				Logger.LogDebug(StringDecoder.GetString(1701356213));
				if (this.ProgressDialog != null)
				{
					Logger.LogInfo(StringDecoder.GetString(1701363492));
					// Allows the dialog to close again, which the cancel callback set in
					// StartUpgrade had blocked.
					this.ProgressDialog.GetOperationState().CanCloseDialog = true;
				}
			}
		}

        /// <summary>
        /// Checks each selected row in order, writes progress to the dialog, and after a cancel
        /// marks every remaining selected row Interrupted instead of checking it. Unselected rows
        /// are skipped without touching their status.
        /// </summary>
        private void ProcessSelectedStations(ref int targetIndex)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            var isError = false;
            var errorStationCount = 0;
            //設定
            for (var index = 0; index < GetResource().Stations.Count; index++)
            {
				targetIndex = index;
                Logger.LogDebug(StringDecoder.GetString(1701362034) + index);
                if (!GetResource().Stations[index].IsSelected)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701348072));
                    //未選択は結果を反映しない。
                    continue;
                }

                // The cancel state is re-read for each row, so rows checked before the click keep
                // their results.
                if (this.ProgressDialog.GetOperationState().IsCancelClicked)
                {
                    Logger.LogInfo(StringDecoder.GetString(1701348040));
                    this.ApplyStatus(StationViewModel.StatusType.Interrupted, index, null, true);
                    errorStationCount++;
                    continue;
                }
				
				// ProcessedCount belongs to the dialog, so it is written on the UI thread through the
				// Dispatcher. This method runs on the worker thread.
				this.Dispatcher.Invoke(new System.Action(() => { this.ProgressDialog.GetOperationState().ProcessedCount = index; }));

                // The loop goes on after a failed row, so every selected row gets a status.
                if (!CheckStation(index))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350700) + index);
                    isError = true;
                }
            }

            // The final count is the total number of rows, selected or not, matching the indexes
            // written during the loop.
            this.Dispatcher.Invoke(new System.Action(() => { this.ProgressDialog.GetOperationState().ProcessedCount = GetResource().Stations.Count; }));

            // ErrorCount is written only when at least one CheckStation call failed, and it holds
            // the number of Interrupted rows counted above.
            if (!isError)
            {
                Logger.LogWarning(StringDecoder.GetString(1701350662));
                return;
            }

            Logger.LogWarning(StringDecoder.GetString(1701350756));
            this.Dispatcher.Invoke(new System.Action(() => { this.ProgressDialog.GetOperationState().ErrorCount = errorStationCount; }));
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }
								
		/// <summary>
		/// Runs the checks for one row in a fixed order, stopping at the first failure: match with
		/// the scan result (IncorrectStationType), ping (NoResponse), then a TCP confirmation with
		/// user ID and password (AuthenticationFail). Only a row that passes all three becomes
		/// Available. stationNo is the one-based number used in the log lines.
		/// </summary>
		private bool CheckStation(int stationNoIndex)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			var stationNo = stationNoIndex + 1;
			var thisStation = GetResource().Stations[stationNoIndex];
			// Copies number, name, location, MAC address and firmware version from the scan
			// result, so the number sent in the TCP message below is the scanned one.
			if (!this.ApplyFoundStationInfo(ref thisStation))
			{
				Logger.LogWarning(StringDecoder.GetString(1701350729) + stationNo);
				this.ApplyStatus(StationViewModel.StatusType.IncorrectStationType, stationNoIndex, null, true);
				return false;
			}																	
			var pingError = false;
			PingReply result = null;
			try
			{
				using (var ping = new Ping())
				{
					// Ping.Send with only an address blocks this worker thread until a reply
					// arrives or the default timeout passes.
					result = ping.Send(thisStation.IpAddress);
				}				
			}
			catch (System.Exception ex)
			{
				Logger.LogInfo(StringDecoder.GetString(1701350821));
				Logger.LogException(ex);
				pingError = true;
			}
			// pingError is tested first, so result, which is still null after an exception, is
			// never read in that case.
			if (pingError || result.Status != IPStatus.Success)
			{
				Logger.LogWarning(StringDecoder.GetString(1701350793) + stationNo);
				this.ApplyStatus(StationViewModel.StatusType.NoResponse, stationNoIndex, null, true);					
				return false;
			}

			SupportTool.Transmissions.NetworkCommon networkCommon = new SupportTool.Transmissions.NetworkCommon();
			var sendData = networkCommon.CreateWarningConfirmMsg(thisStation.Number, thisStation.UserId, thisStation.Password);					
			// Clears the shared cancel flag before the exchange, since OnUpgradeFailed may have
			// raised it during an earlier run.
			SupportTool.Commons.SSCommon.IsProcessCancel = false;	
			var reply = new string[0];
			// Succeeds only if the exchange reports success and the reply has at least two fields;
			// a one-field reply counts as an authentication failure.
			if (networkCommon.IsSendRecieveTcpMsg(thisStation.IpAddress, sendData, SupportTool.Transmissions.TransConst.MessageType.STATION_WARNING_CMD, ref reply, thisStation.TransMode, 1) &&
				reply.Length > 1)
			{						
				Logger.LogDebug(StringDecoder.GetString(1701350881));
				// The second reply field is compared with a fixed expected value after every
				// occurrence of a fixed substring is removed from it.
				var response = reply[1].Replace(StringDecoder.GetString(1701355631), string.Empty);
				if (!(StringDecoder.GetString(1701350858)).Equals(response))
				{
					Logger.LogWarning(StringDecoder.GetString(1701350851) + stationNo);
					this.ApplyStatus(StationViewModel.StatusType.AuthenticationFail, stationNoIndex, null, true);						
					return false;
				}
			}
			else
			{
				Logger.LogWarning(StringDecoder.GetString(1701350851) + stationNo);
				this.ApplyStatus(StationViewModel.StatusType.AuthenticationFail, stationNoIndex, null, true);
				return false;
			}			
			this.ApplyStatus(StationViewModel.StatusType.Available, stationNoIndex, null, true);
			Logger.LogDebug(StringDecoder.GetString(1701356213));
			return true;
		}
		/// <summary>
		/// Returns false only when a scan result with the same address has a type name that equals
		/// neither the row's selected type key nor its type name. With no scan results, or no
		/// result with the same address, it sets a fixed firmware version text and returns true.
		/// </summary>
		private bool ApplyFoundStationInfo(ref StationViewModel thisStation)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                var result = false;
                if ((StationsByIndex == null) ||
                    (!StationsByIndex.Any()))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350425));
                    thisStation.FirmwareVersion = StringDecoder.GetString(1701361273);
                    return true;
                }
				// The first scan result with the same address string wins; later results with that
				// address are ignored.
				foreach (var foundStation in StationsByIndex.Values)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701356207) + foundStation.Number);
                    if (!thisStation.IsSelected ||
                        !foundStation.IpAddress.Equals(thisStation.IpAddress))
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701350510));
                        continue;
                    }
                    else
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701350483));
                        if (!foundStation.StationTypeName.Equals(thisStation.SelectedStationType.TypeKey) &&
                            !foundStation.StationTypeName.Equals(thisStation.StationTypeName))
                        {
                            Logger.LogDebug(StringDecoder.GetString(1701350583));
                            return false;
                        }
                        thisStation.Number = foundStation.Number;
                        thisStation.Name = foundStation.Name;
                        thisStation.Location = foundStation.Location;
                        thisStation.MacAddress = foundStation.MacAddress;
                        thisStation.FirmwareVersion = foundStation.FirmwareVersion;
                        result = true;
                        break;
                    }
                }

                if (!result) { 
									Logger.LogDebug(StringDecoder.GetString(1701350541));
									thisStation.FirmwareVersion = StringDecoder.GetString(1701361273);
								}
								return true;
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                throw ex;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

		
        /// <summary>
        /// Replaces the current selection with as much of pasteText as MaxLength leaves room for.
        /// Example: MaxLength 5, Text "123" with "2" selected gives room 5 - 3 + 1 = 3, so pasting
        /// "4567" inserts "456", the text becomes "14563" and the caret goes to 1 + 3 = 4.
        /// </summary>
        private void PasteText(System.Windows.Controls.TextBox thisTextBox, string pasteText, System.Func<string, bool> check)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                var beforeLength = thisTextBox.SelectionStart;
                var selectLength = thisTextBox.SelectedText.Length;
                // A MaxLength of 0 means no limit, so int.MaxValue is used instead.
                var textMaxLength = thisTextBox.MaxLength > 0 ? thisTextBox.MaxLength : int.MaxValue;
                var maxLength = textMaxLength - thisTextBox.Text.Length + selectLength;
                if (pasteText.Length < maxLength)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350637) + pasteText.Length + StringDecoder.GetString(1701351213) + maxLength);
                    maxLength = pasteText.Length;
                }
                var newText = thisTextBox.Text.Substring(0, beforeLength) + pasteText.Substring(0, maxLength) +
                                    thisTextBox.Text.Substring(thisTextBox.SelectionStart + selectLength);
                // The predicate is applied to the whole resulting text; if it fails, the box keeps
                // its old text and caret.
                if (check != null && (!check(newText)))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701351188) + thisTextBox.Name);
                    return;
                }

                thisTextBox.SelectedText = string.Empty;
                thisTextBox.Text = newText;
                thisTextBox.SelectionStart = beforeLength + maxLength;
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                throw ex;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }
		
        /// <summary>
        /// Does nothing for a row that was already unselected before the change.
        /// </summary>
        private void ClearStationErrors(bool wasSelected, ref StationViewModel thisStation)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            if (wasSelected)
            {
                Logger.LogDebug(StringDecoder.GetString(1701351269));
                thisStation.IsStationTypeError = false;
                thisStation.IsIpAddressError = false;
                thisStation.IsUserIdError = false;
                thisStation.IsPasswordError = false;
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// Searches the visual tree depth first and focuses the first hit-test-visible TextBox,
        /// ComboBox or CheckBox it finds, and tells whether it found one. Input controls that cannot
        /// be hit are not searched inside, because TryFocusInput sets ret to false for them.
        /// </summary>
        private bool FocusFirstInput(System.Windows.DependencyObject controls)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(controls); i++)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701351235) + i);
					// Reset for each child, so a non-input sibling can still be searched inside
					// after an input control was skipped.
					var ret = true;

					var thisObject = System.Windows.Media.VisualTreeHelper.GetChild(controls, i);
                    if (TryFocusInput(thisObject, ref ret))
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701351317));
                        return true;
                    }
                    else if (ret && System.Windows.Media.VisualTreeHelper.GetChildrenCount(thisObject) > 0)
                    {
                        Logger.LogDebug(StringDecoder.GetString(1701351409));
						if (FocusFirstInput(thisObject))
						{
							return true;
						}
                    }
                }
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.LogException(ex);
                throw ex;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }
		/// <summary>
		/// Focuses thisObject if it is a TextBox, ComboBox or CheckBox that can be hit and returns
		/// true. For any of those three types ret becomes false even when they cannot be hit, so
		/// the caller does not look inside them; other elements leave ret true and return false.
		/// </summary>
		private bool TryFocusInput(System.Windows.DependencyObject thisObject, ref bool ret)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            if (thisObject is System.Windows.Controls.TextBox)
            {
                Logger.LogDebug(StringDecoder.GetString(1701351378));
                ret = false;
                var textBox = thisObject as System.Windows.Controls.TextBox;
                if (textBox.IsHitTestVisible)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350959));
                    textBox.Focus();
					// true is returned once Focus has been called, whatever Focus itself returns.
					return true;
                }
            }
            else if (thisObject is System.Windows.Controls.ComboBox)
            {
                Logger.LogDebug(StringDecoder.GetString(1701350917));
                ret = false;
                var comboBox = thisObject as System.Windows.Controls.ComboBox;
                if (comboBox.IsHitTestVisible)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350959));
                    comboBox.Focus();
					return true;
                }
            }
            else if (thisObject is System.Windows.Controls.CheckBox)
            {
                Logger.LogDebug(StringDecoder.GetString(1701351011));
                ret = false;
                var checkBox = thisObject as System.Windows.Controls.CheckBox;
                if (checkBox.IsHitTestVisible)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701350959));
                    checkBox.Focus();
					return true;
                }
            }
            Logger.LogDebug(StringDecoder.GetString(1701356213));
			return false;
        }
    }
}
