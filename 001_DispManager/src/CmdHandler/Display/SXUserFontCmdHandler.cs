/*
 * Binds three WPF commands to a display that supports user fonts: receiving fonts from it, sending
 * fonts to it, and editing its font files in a dialog. Each action covers the two heights,
 * Height16 and Height32. The constructor builds the bindings, and AddCommandBindings attaches them
 * to a UI element. Callers set SXUserFontDisp, ComDocument and Display for the commands to be
 * enabled. Fonts are stored in HandleFontReceived when the display raises FontReceived. Stored or
 * dialog-chosen files are removed from and re-added to the shared font disposer, and the display's
 * path for that height is updated.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using Pelmeto.SXDisplay.SX502;
using Pelmeto.SXTools.Fonts;

using DispManager.Commands;
using DispManager.Displays;
using DispManager.Dialogs;
using DispManager.Dialogs.Data;
using DispManager.Displays.Interfaces;

namespace DispManager.CmdHandler.Display
{
	internal class SXUserFontCmdHandler
	{
		#region fields & constructors

			/// <summary>
			/// Font registry shared with the rest of the application; every stored or dialog-chosen
			/// font path is removed here and then added again.
			/// </summary>
			private SX502FontDisposer _fontDisposer;
			private CommandBinding _receiveFontCmdBinding;
			private CommandBinding _sendFontCmdBinding;
			private CommandBinding _userFontsCmdBinding;
			/// <summary>
			/// Static, so all instances share one lookup for the localized message texts.
			/// </summary>
			private static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.SXUserFontCmdHandlerRes", typeof(App).Assembly);

			public SXUserFontCmdHandler(SX502FontDisposer fontDisposer)
			{
				if (fontDisposer == null)
					throw new ArgumentNullException("fontDisposer");

				_fontDisposer = fontDisposer;

				_receiveFontCmdBinding = new CommandBinding(CommunicationCommands.ReceiveFont, HandleReceiveFontExecuted, HandleReceiveFontCanExecute);
				_sendFontCmdBinding = new CommandBinding(CommunicationCommands.SendFont, HandleSendFontExecuted, HandleSendFontCanExecute);
				_userFontsCmdBinding = new CommandBinding(DispManagerCommands.UserFonts, HandleUserFontsExecuted, HandleUserFontsCanExecute);
			}

		#endregion

		#region properties

			private ISXUserFontDisplay _sxUserFontDisp;
			public ISXUserFontDisplay SXUserFontDisp
			{
				get { return _sxUserFontDisp; }
				// Moves the FontReceived subscription from the old display to the new one, so only
				// the current display's fonts get stored; assigning null just detaches.
				set
				{
					if (_sxUserFontDisp != null)
						_sxUserFontDisp.FontReceived -= HandleFontReceived;

					_sxUserFontDisp = value;

					if (_sxUserFontDisp != null)
						_sxUserFontDisp.FontReceived += HandleFontReceived;
				}
			}

			public IComDocument ComDocument { get; set; }
			public DisplayDoc Display { get; set; }
		#endregion

		#region methodes

			/// <summary>
			/// Until this runs, none of the three commands reaches any handler.
			/// </summary>
			public void AddCommandBindings(UIElement cmdBindingElement)
			{
				if (cmdBindingElement == null)
					throw new ArgumentNullException("cmdBindingElement");

				cmdBindingElement.CommandBindings.Add(_receiveFontCmdBinding);
				cmdBindingElement.CommandBindings.Add(_sendFontCmdBinding);
				cmdBindingElement.CommandBindings.Add(_userFontsCmdBinding);
			}

		#endregion

		#region event handlers

			private void HandleReceiveFontCanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				// Disabled by default; only a connected communication document plus a display lets
				// the display's own flag decide.
				e.CanExecute = false;
				if (ComDocument != null && SXUserFontDisp != null && ComDocument.Connected)
					e.CanExecute = SXUserFontDisp.CanReceiveFont;
			}

			private void HandleReceiveFontExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				// No null check is needed because CanExecute already requires a display.
				SXUserFontDisp.ReceiveFont(FontHeight.Height16);
				SXUserFontDisp.ReceiveFont(FontHeight.Height32);
			}

			private void HandleSendFontCanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				e.CanExecute = false;
				if (ComDocument != null && SXUserFontDisp != null && ComDocument.Connected)
					e.CanExecute = SXUserFontDisp.CanSendFont;
			}

			private void HandleSendFontExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				// Holds the path being loaded, so the error message names the file that failed.
				string fontFile = "";
				try
				{
					SXCharacterSet characterSetU1 = new SXCharacterSet();
					SXCharacterSet characterSetU2 = new SXCharacterSet();

					fontFile = SXUserFontDisp.GetFontFile(FontHeight.Height16);
					characterSetU1.Load(fontFile);

					fontFile = SXUserFontDisp.GetFontFile(FontHeight.Height32);
					characterSetU2.Load(fontFile);

					// Both files are loaded before anything is sent, so a failed load sends
					// neither set.
					SXUserFontDisp.SendFont(characterSetU1);
					SXUserFontDisp.SendFont(characterSetU2);
				}
				catch (System.IO.IOException)
				{
					string msg = string.Format(_res.GetString("msgErrLoadFont"), fontFile);
					MessageBox.Show(msg, App.Resx.GetString("appName"));
				}
			}

			private void HandleUserFontsCanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				// Only the display is checked, yet the executed handler also reads
				// Display.DocName, so Display must be set as well.
				e.CanExecute = (SXUserFontDisp != null);
			}

			private void HandleUserFontsExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				UserFontsDlg userFontDlg = new UserFontsDlg();
				// Example: a title "User fonts" and DocName "Hall" give "User fonts 'Hall'".
				string dlgTitle = userFontDlg.Title + " '" + Display.DocName + "'";
				userFontDlg.Title = dlgTitle;

				userFontDlg.Owner = App.Current.MainWindow;
				userFontDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

				UserFontsData data = new UserFontsData();
				data.UserFont1Path = SXUserFontDisp.GetFontFile(FontHeight.Height16);
				data.UserFont2Path = SXUserFontDisp.GetFontFile(FontHeight.Height32);
				userFontDlg.Data = data;

				bool? dlgResult = userFontDlg.ShowDialog();

				// ShowDialog returns a nullable bool; only an explicit true applies both paths,
				// changed or not.
				if (dlgResult == true)
				{
					AddUserFont(data.UserFont1Path, FontHeight.Height16);
					AddUserFont(data.UserFont2Path, FontHeight.Height32);
				}
			}

			private void HandleFontReceived(object sender, SXFontReceivedEventArgs e)
			{
				// Example: DisplayPath "D:\Data", DisplayName "Hall", Height16 gives
				// "D:\Data\HallU1.sxf"; any other height gets no suffix: "D:\Data\Hall.sxf".
				string fontFilePath = e.DisplayPath + @"\" + e.DisplayName;

				if (e.CharacterSet.Height == FontHeight.Height16)
					fontFilePath += "U1";
				else if (e.CharacterSet.Height == FontHeight.Height32)
					fontFilePath += "U2";
				fontFilePath += ".sxf";

				// Font-Datei speichern
				if (!e.CharacterSet.Store(fontFilePath))
				{
					string msg = string.Format(_res.GetString("msgErrStoreFont"), fontFilePath);
					MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// The path is removed first so the freshly written file is registered again under
				// the same name; unlike AddUserFont below, no height is passed.
				_fontDisposer.RemoveUserFont(fontFilePath);
				_fontDisposer.AddUserFont(fontFilePath);

				// Pfad in den Daten des Displays auch ersetzen
				SXUserFontDisp.SetFontFile(e.CharacterSet.Height, fontFilePath);
			}

			/// <summary>
			/// On IOException or InvalidOperationException a message is shown and SetFontFile is
			/// skipped, so the display keeps its previous path for that height.
			/// </summary>
			private void AddUserFont(string fontPath, FontHeight sxFontHeight)
			{
				try
				{
					_fontDisposer.RemoveUserFont(fontPath);
					_fontDisposer.AddUserFont(fontPath, sxFontHeight);
					SXUserFontDisp.SetFontFile(sxFontHeight, fontPath);
				}
				catch (System.IO.IOException)
				{
					string msg = string.Format(_res.GetString("msgErrLoadFont"), fontPath);
					MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
				}
				catch (InvalidOperationException)
				{
					string msg = string.Format(_res.GetString("msgErrFontSize"), fontPath);
					MessageBox.Show(msg, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		#endregion
	}
}
