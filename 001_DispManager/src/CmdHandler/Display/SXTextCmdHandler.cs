/*
 * Binds the five text commands for an SX text display to WPF command routing and carries them out
 * by moving the display's text between the display and files through one shared text loader. The
 * display's Mode selects the path: online mode uses the single-text properties and the online
 * filter, and fixed mode uses the multi-text properties and the fixed filter. The CanExecute
 * handlers enable commands only while SXTextDisplay is set, so the execute handlers and the
 * helpers they call use it without further checks. Save writes to the current file name when one
 * is known and otherwise opens Save As. Loader failures are reported in a message box.
 */
using System;
using System.Text;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using DispManager.Communication;

namespace DispManager.CmdHandler.Display
{
   /// <summary>
   /// Für Displays vom Typ SXTextDisplay
   /// </summary>
   internal class SXTextCmdHandler
   {
      /// <summary>
      /// Für _SXTextDisplay
      /// </summary>
      public DispManager.Displays.Interfaces.ISXTextDisplay SXTextDisplay { get; set; }

      /// <summary>
      /// Datenfilter für die im online Modus zu sendenden Text-Dateien
      /// </summary>
      public string FilterOnlineText { get; set; }

      /// <summary>
      /// Datenfilter für die im fixen Modus zu sendenden Text-Dateien
      /// </summary>
      public string FilterFixedText { get; set; }

      /// <summary>
      /// Each binding pairs one command with its execute and can-execute handlers; they are built
      /// once in the constructor and only take effect once AddCommandBindings attaches them to an
      /// element.
      /// </summary>
      private System.Windows.Input.CommandBinding _saveTextCmdBinding;
      private System.Windows.Input.CommandBinding _saveTextAsCmdBinding;
      private System.Windows.Input.CommandBinding _loadTextCmdBinding;
      private System.Windows.Input.CommandBinding _newTextCmdBinding;
      private System.Windows.Input.CommandBinding _currentOnlineTextCmdBinding;
      
      private DispManager.Components.Storage.SXTextLoader _textLoader;


      /// <summary>
      /// Konstruktor
      /// </summary>
      public SXTextCmdHandler()
      {
         _saveTextCmdBinding = new CommandBinding(DispManager.Commands.DispManagerCommands.SaveText,
                                                  HandleSaveTextExecuted,
                                                  HandleSaveTextCanExecute);

         _saveTextAsCmdBinding = new CommandBinding(DispManager.Commands.DispManagerCommands.SaveTextAs,
                                                    HandleSaveTextAsExecuted,
                                                    HandleSaveTextAsCanExecute);

         _loadTextCmdBinding = new CommandBinding(DispManager.Commands.DispManagerCommands.LoadText,
                                                  HandleLoadTextExecuted,
                                                  HandleLoadTextCanExecute);

         _newTextCmdBinding = new CommandBinding(DispManager.Commands.DispManagerCommands.NewText,
                                                 HandleNewTextExecuted,
                                                 HandleNewTextCanExecute);

         _currentOnlineTextCmdBinding = new CommandBinding(DispManager.Commands.DispManagerCommands.CurrentOnlineText,
                                                           HandleCurrentOnlineTextExecuted,
                                                           HandleCurrentOnlineTextCanExecute);

         // One loader instance serves every load and store, so its SingleText, MultiText and Err
         // values are overwritten by each call and are read right after it.
         _textLoader = new DispManager.Components.Storage.SXTextLoader();
         // The multi-text markers are set once for the handler's lifetime and apply to every
         // fixed-text store and load.
         _textLoader.MultiTextDelimiter = "$4";
         _textLoader.MultiTextEof = "$Z";
         _textLoader.MultiTextLF = "$C";
      }


      /// <summary>
      /// Commandbindings hinzufügen
      /// <para>
      /// cmdBindingElement: UIElement
      /// </para>
      /// </summary>
      /// <param name="cmdBindingElement">Element, das die Commandbindings aufnimmt</param>
      public void AddCommandBindings(UIElement cmdBindingElement)
      {
         // The bindings apply to commands routed through this element; SXTextDisplay may be
         // assigned later, because each CanExecute handler reads it at query time.
         if (cmdBindingElement == null)
         {
            throw new ArgumentNullException("cmdBindingElement");
         }

         cmdBindingElement.CommandBindings.Add(_saveTextCmdBinding);
         cmdBindingElement.CommandBindings.Add(_saveTextAsCmdBinding);
         cmdBindingElement.CommandBindings.Add(_loadTextCmdBinding);
         cmdBindingElement.CommandBindings.Add(_newTextCmdBinding);
         cmdBindingElement.CommandBindings.Add(_currentOnlineTextCmdBinding);
      }

      #region Save

      private void HandleSaveTextCanExecute(Object sender, CanExecuteRoutedEventArgs e)
      {
         // This null check is what lets HandleSaveTextExecuted and the helpers it calls
         // dereference SXTextDisplay without testing it.
         e.CanExecute = SXTextDisplay != null;
      }

      /// <summary>
      /// Speichern unter dem vorgegebenen Dateinamen
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void HandleSaveTextExecuted(Object sender, ExecutedRoutedEventArgs e)
      {
         // CurrentFileName turns a null name into String.Empty, so one comparison covers both
         // cases; for example, after a file is loaded in online mode, OnlineTextFile holds its
         // name and Save writes there without a dialog.
         string currFilename = CurrentFileName();

         if (currFilename != String.Empty)
         {
            StoreAs(currFilename);     // Speicher unter CurrText
         }
         else
         {
            // No file name is known yet, so the user picks one; cancelling that dialog saves
            // nothing.
            SaveTextAs();              // SpeicherUnterDialog öffnen
         }
      }

      #endregion Save


      #region Save As

      private void HandleSaveTextAsCanExecute(Object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = SXTextDisplay != null;
      }

      /// <summary>
      /// 'Speichern unter Dialog'
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void HandleSaveTextAsExecuted(Object sender, ExecutedRoutedEventArgs e)
      {
         SaveTextAs();
      }

      #endregion Save As


      #region Load

      private void HandleLoadTextCanExecute(Object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = SXTextDisplay != null;
      }

      /// <summary>
      /// 'Laden Dialog'
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void HandleLoadTextExecuted(Object sender, ExecutedRoutedEventArgs e)
      {
         // The filter is chosen by the display's mode, matching the Load branch that will read the
         // file.
         OpenFileDialog openFileDialog1 = new OpenFileDialog();

         if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText)
         {
            openFileDialog1.Filter = this.FilterOnlineText;
         }
         else if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.fixedText)
         {
            openFileDialog1.Filter = this.FilterFixedText;
         }

         // ShowDialog returns a nullable bool, so only an explicit true means a file was chosen;
         // false or null leaves the display untouched.
         if (openFileDialog1.ShowDialog() == true)
         {
            Load(openFileDialog1.FileName);
         }
      }

      #endregion Load


      #region New

      private void HandleNewTextCanExecute(Object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = SXTextDisplay != null;
      }

      /// <summary>
      /// Löschen des aktuellen Textes im Haupt-Text
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void HandleNewTextExecuted(Object sender, ExecutedRoutedEventArgs e)
      {
         // The save prompt must come before ClearText, otherwise the text would be gone before the
         // user could keep it; answering No, or cancelling the Save As dialog, still clears the
         // text.
         SaveChangedText();
         SXTextDisplay.ClearText();
      }

      #endregion New

      #region CurrentOnlineText

      private void HandleCurrentOnlineTextCanExecute(Object sender, CanExecuteRoutedEventArgs e)
      {
         if (SXTextDisplay != null)
         {
            // Previewing the current online text is offered only in online mode; in fixed mode, or
            // with no display, the command is disabled.
            e.CanExecute = SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText;
         }
         else
         {
            e.CanExecute = false;
         }
      }

      private void HandleCurrentOnlineTextExecuted(Object sender, ExecutedRoutedEventArgs e)
      {
         SXTextDisplay.PreviewCurrentOnlineText();
      }

      #endregion CurrentOnlineText

      /// <summary>
      /// Speichern unter dem 'Save As' Dialog
      /// </summary>
      private void SaveTextAs()
      {
         SaveFileDialog saveDialog = new SaveFileDialog();

         // The dialog is preset with the display's file name and the filter of the active mode.
         if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText)
         {
            saveDialog.FileName = SXTextDisplay.OnlineTextFile;
            saveDialog.Filter = this.FilterOnlineText;
         }
         else if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.fixedText)
         {
            saveDialog.FileName = SXTextDisplay.FixTextFile;
            saveDialog.Filter = this.FilterFixedText;
         }

         if (saveDialog.ShowDialog() == true)
         {
            // StoreAs also records the chosen name on the display, so a later Save reuses it
            // without a dialog.
            StoreAs(saveDialog.FileName);
         }
      }

      /// <summary>
      /// Speichert den aktuellen Haupt-Text in der Datei 'fileName'
      /// </summary>
      /// <param name="fileName">Filename</param>
      private void StoreAs(string fileName)
      {
         // Both checks keep a null or empty name from being written into the display's file name
         // property below.
         if (fileName == null)
         {
            throw new ArgumentNullException("fileName");
         }

         if (fileName == String.Empty)
         {
            throw new ArgumentException("fileName");
         }

         bool ok = true;

         if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText) // Einfacher Text
         {
            // The file name is assigned before storing and stays even if the store fails, so the
            // next Save targets this name.
            SXTextDisplay.OnlineTextFile = fileName;
            // The Store methods take only the file name, so the text is handed over through the
            // loader's property first.
            _textLoader.SingleText = SXTextDisplay.OnlineText;
            ok = _textLoader.StoreSingleText(SXTextDisplay.OnlineTextFile);
         }
         else if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.fixedText) // Multi-Text
         {
            SXTextDisplay.FixTextFile = fileName;
            _textLoader.MultiText = SXTextDisplay.FixText;
            ok = _textLoader.StoreMultiText(SXTextDisplay.FixTextFile);
         }
         else
         {
            throw new NotImplementedException("TextMode");
         }

         if (!ok)
         {
            // The localized message gets the file name as its format argument, and the loader's
            // Err text is appended on a new line to give the cause.
            string message = String.Format(_res.GetString("msgErrSaveFile"), fileName);
            message = message + "\r\n" + _textLoader.Err;
            MessageBox.Show(message, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }

      /// <summary>
      /// Lädt den Text aus der Datei 'fileName'
      /// </summary>
      /// <param name="fileName">Dateiname</param>
      private void Load(string fileName)
      {
         // Each mode branch overwrites ok with its loader result, which decides whether the error
         // message at the end is shown.
         bool ok = true;

         if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText) // Einfacher Text
         {
            ok = _textLoader.LoadSingleText(fileName);

            // The display text and file name are replaced only on success, so a failed load leaves
            // the current text as it is and a later Save does not write into the failed file.
            if (ok)
            {
               SXTextDisplay.OnlineTextFile = fileName;
               SXTextDisplay.OnlineText = _textLoader.SingleText;
            }
         }
         else if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.fixedText) // Multi-Text
         {
            ok = _textLoader.LoadMultiText(fileName);

            if (ok)
            {
               SXTextDisplay.FixTextFile = fileName;
               SXTextDisplay.FixText = _textLoader.MultiText;
            }
         }
         else 
         {
            throw new NotImplementedException("TextMode");
         }

         if (!ok)
         {
            string message = String.Format(_res.GetString("msgErrLoadFile"), fileName);
            message = message + "\r\n" + _textLoader.Err;
            MessageBox.Show(message, App.Resx.GetString("appName"), MessageBoxButton.OK, MessageBoxImage.Error);
         }
      }


      /// <summary>
      /// Gibt den Dateinamen des aktuell vorhandenen Mehrfachtextes im Haupt-Text .<para>
      /// (Falls kein Multi-Text vorhanden ist, return String.Empty)
      /// </para>
      /// </summary>
      /// <returns>Dateiname</returns>
      private string CurrentFileName()
      {
         // Returns the file name tied to the active mode; for example, in fixed mode with
         // FixTextFile null the result is String.Empty, which HandleSaveTextExecuted treats as no
         // file yet.
         string retVal;

         if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.onlineText)
         {
            retVal = SXTextDisplay.OnlineTextFile;
         }
         else if (SXTextDisplay.Mode == DispManager.Components.Storage.TextMode.fixedText)
         {
            retVal = SXTextDisplay.FixTextFile;
         }
         else
         {
            // An unknown mode throws here, so Save never reaches StoreAs or the dialog for it.
            throw new NotImplementedException("TextMode");
         }

         if (retVal != null)
         {
            return retVal;
         }
         else
         {
            return String.Empty;
         }
      }

      /// <summary>
      /// Vor dem löschen des Hauptteexts, erfolgt der Abfrage ob der Text vorher gespeichert werden soll
      /// </summary>
      private void SaveChangedText()
      {
         string message1;
         message1 = _res.GetString("msgSaveChanges");

         // Only Yes leads to saving, and it always goes through the Save As dialog, even when a
         // file name is already known.
         if (MessageBox.Show(message1, App.Resx.GetString("appName"),
                             MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
         {
            SaveTextAs();
         }
      }

      /// <summary>
      /// Static, so one resource manager serves all instances; it reads this handler's localized
      /// messages from the resources of App's assembly.
      /// </summary>
      static ResourceManager _res = new ResourceManager("DispManager.Resources.LanguageResources.Local.SXTextCmdHandlerRes",
                                                      typeof(App).Assembly);
   }
}
