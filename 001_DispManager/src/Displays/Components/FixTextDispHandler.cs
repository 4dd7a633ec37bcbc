/*
 * Switches a document's editor between online text and a list of fixed texts, and keeps that
 * editor, the document view model and a TextListManager in step. The view model's selection
 * changes set the manager's current index, and the manager's UpdateText requests are answered here
 * by swapping the editor's text. Changing TextMode pushes a matching flag into the view model.
 * Each change of text count reaches the view model as a fresh set of fixed-text names. The
 * UpdateText handler acts only in fixed mode, so the order of mode changes and update requests in
 * ToggleFixTextMode matters.
 */
namespace DispManager.Displays.Components
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Controls;
  using DispManager.Components.Storage;
  using DispManager.Components.Interfaces;
  using DispManager.ViewModel;
  using Pelmeto.SXEditor;
  using Interf = DispManager.Displays.Interfaces;


  // ***********************************************************************
  // ** class FixTextDispHandler
  // ***********************************************************************
  //
  /// <summary>
  /// Handles the behavior of fixed text.
  /// </summary>
  //
  // ***********************************************************************
  //
  internal class SXFixTextDispHandler: Interf.ISXFixTextDisplay
  {
    #region ------------------ private data ---------------------------------

    private SXEditEx  _sxEdit;
    private DocMainWndVM  _docMainWndVM;
    private TextListManager  _textListManager;
    private TextMode  _textMode;          // can be onlineText or fixedText
    #endregion // private data


    #region ------------------ constructor ----------------------------------

    // *********************************************************************
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="docMainWndVM">Must be a valid value (not null).</param>
    //
    // *********************************************************************
    //
    public SXFixTextDispHandler(SXEditEx sxEdit, DocMainWndVM docMainWndVM)
    {
      if (sxEdit == null)
      {
        throw new ArgumentNullException("sxEdit");
      }
      if (docMainWndVM == null)
      {
        throw new ArgumentNullException("docMainWndVM");
      }
      _textListManager = new TextListManager();
      _sxEdit = sxEdit;
      _docMainWndVM = docMainWndVM;
      // These three subscriptions connect the view model, the list manager and this handler; they
      // are made once, here, for the lifetime of the handler.
      _docMainWndVM.FixTextIndexChanged += HandleFixTextIndexChanged;
      _textListManager.UpdateText += HandleUpdateText;
      _textListManager.TextCountChanged += HandleTextCountChanged;
    }

    #endregion // Constructor


    #region ---------------------- public properties ------------------------

    // *********************************************************************
    //
    public TextMode TextMode
    {
      get { return _textMode; }
      set
      {
        // The mode is mirrored into the view model's FixTextMode: onlineText sets false, fixedText
        // sets true. Any other value throws before _textMode is changed, so the stored mode and
        // the view model's flag stay matched.
        if (value == TextMode.onlineText)
          _docMainWndVM.FixTextMode = false;
        else if (value == TextMode.fixedText)
          _docMainWndVM.FixTextMode = true;
        else
        {
          throw new InvalidOperationException("_textMode");
        }
        _textMode = value;
      }
    }
    // *********************************************************************
    //
    public List<string> Text
    {
      // Reading the list first raises UpdateText for the current index, so in fixed mode
      // HandleUpdateText can hand the editor's text back through e.OldText before the list is
      // returned. In online mode the handler returns at once and nothing is exchanged.
      get
      {
        // maybe save last text:
        _textListManager.RaiseUpdateText (_textListManager.CurTextIndex);
        //
         return _textListManager.TextList; 
      }
      set { _textListManager.TextList = value; }
    }
    // *********************************************************************
    //
    public bool FixTextModeEnabled
    {
      get { return TextMode == TextMode.fixedText; }
    }
    // *********************************************************************
    //
    public TextListManager TextListManager { get { return _textListManager; } }

    #endregion // public properties


    #region ---------------------- public methods ---------------------------

    // *********************************************************************
    //
    public void ToggleFixTextMode ()
    {
      // When leaving fixed mode, the update is raised while the mode is still fixedText, because
      // HandleUpdateText ignores calls in any other mode. When entering, the mode is set first for
      // the same reason, and only then is UpdateText raised with index -1.
      if (TextMode == TextMode.fixedText)
      {
        // first save the last fixed text (if exists):
        _textListManager.RaiseUpdateText (_textListManager.CurTextIndex);
        //
        TextMode = TextMode.onlineText;
        OnTextModeChanged();
      }
      else
      {
        TextMode = TextMode.fixedText;
        OnTextModeChanged();
        //
        _textListManager.RaiseUpdateText (-1);
      }
    }

    // *********************************************************************
    /// <summary>
    /// The handler owns no channel; the document sends the call of the fixed text.
    /// </summary>
    void Interf.ISXFixTextDisplay.CallFixText ()
    {
      // Calls through ISXFixTextDisplay always end in this exception.
      throw new InvalidOperationException();
    }

    #endregion // public methods   


    #region ---------------------- private methods --------------------------

    // *********************************************************************
    //
    private void HandleFixTextIndexChanged (object sender, ValueChangedEventArgs e)
    {
      // The view model's new selected index becomes the manager's current text index.
      _textListManager.CurTextIndex = e.ChangedIntVal;
    }
    // *********************************************************************
    //
    private void HandleUpdateText (object sender, EventArguments.UpdateTextEventArgs e)
    {
      // Both text lines cast the editor to TextBox, which throws InvalidCastException unless
      // SXEditEx derives from TextBox. The selected index is written back to the view model after
      // the swap, so the view shows the index of the text now in the editor.
      if (TextMode != TextMode.fixedText)
      {
        // We must not replace the displayed text if fixed text is not in use:
        return;
      }

      // Save old text:
      e.OldText = ((TextBox)_sxEdit).Text;

      // Replace text:
      ((TextBox)_sxEdit).Text = e.NewText;

      // Tell the view model to refresh the view:
      _docMainWndVM.SelectedFixTextIndex = e.NewTextIndex;
    }
    // *********************************************************************
    //
    private void HandleTextCountChanged (object sender, EventArgs e)
    {
      // The sender is cast to TextListManager. The only subscription to this handler is on
      // _textListManager, so the cast holds for calls coming from it.
      TextListManager  textListMngr = (TextListManager)sender;

      // The view model rebuilds its fixed-text names from this count.
      _docMainWndVM.UpdateFixTextNames(textListMngr.TextCount);
    }
    #endregion // private methods


    #region ---------------------- events -----------------------------------

    // *********************************************************************
    //
    public event EventHandler<EventArgs>  TextModeChanged;
    // *********************************************************************
    /// <summary>
    /// "TextModeChanged" event raised
    /// </summary>
    //
    // *********************************************************************
    //
    protected virtual void OnTextModeChanged()
    {
      // With no subscribers the event field is null, and this check skips the call.
      if (TextModeChanged != null)
      {
        TextModeChanged (this, EventArgs.Empty);
      }
    }
    #endregion // events
  }
}
