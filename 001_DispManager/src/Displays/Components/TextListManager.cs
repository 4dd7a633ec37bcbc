using System;
using System.Collections.Generic;
using System.Linq;
using DispManager.Displays.EventArguments;

namespace DispManager.Displays.Components
{
    /// <summary>
    /// Holds the texts of one display and the index of the one being edited; the list is never left
    /// empty, so CurText always has an element to read.
    /// </summary>
    public class TextListManager
    {
        public TextListManager(){
            // Starts with one empty text so that index 0 is valid from the beginning.
            _textList.Add("");
        }

        private List<string> _textList = new List<string>();
        public List<string> TextList
        {
            get { return _textList; }
            set { if (value == null) throw new ArgumentNullException();
                _textList = value;
                // An empty list is replaced by a single empty text to keep the never-empty rule.
                if (_textList.Count==0) {_textList.Add("");}
                _curTextIndex = 0;
                OnTextCountChanged();
                // Passing -1 means no old slot is written back; the previous index may not exist
                // in the new list.
                RaiseUpdateText(-1);
            }
        }

        private int _curTextIndex;
        public int CurTextIndex
        {
            get { return _curTextIndex; }
            set { if (value >= TextList.Count) throw new ArgumentOutOfRangeException();
                // Negative values are ignored without raising UpdateText, while values past the
                // end throw.
                if (value < 0) { return; }
                int oldIndex = _curTextIndex;
                _curTextIndex = value;
                RaiseUpdateText(oldIndex);
            }
        }

        public string CurText
        {
            get { return _textList[_curTextIndex]; }
            set { _textList[_curTextIndex] = value; }
        }

        public int TextCount { get { return TextList.Count; } }

        #region UpdateText event 
        public event EventHandler<UpdateTextEventArgs> UpdateText;

        protected virtual void OnUpdateText(UpdateTextEventArgs e)
        {
            // A listener is required, so every text change path fails if nothing has subscribed to
            // UpdateText.
            if (UpdateText == null) { throw new InvalidOperationException("UpdateText event must have a listener"); }
            EventHandler<UpdateTextEventArgs> del = UpdateText;
            del(this, e);
        }

        /// <summary>
        /// Raise UpdateText event. Must be public. Used with SXEdit in order to update SXEdit in case no Text content has changed
        /// </summary>
        public void RaiseUpdateText(int oldIndex)
        {
            // -1 is allowed and means "nothing to write back"; any other index must point into the
            // list.
            if (oldIndex >= TextCount) { throw new ArgumentOutOfRangeException("oldIndex"); }
            UpdateTextEventArgs textUpdateArgs = new UpdateTextEventArgs(TextList[_curTextIndex], _curTextIndex);
            OnUpdateText(textUpdateArgs);  // User can change the Text content of the Text[] element through the argument

            // The listener hands back the edited content of the previously shown text in OldText,
            // which is stored into its slot here.
            if (oldIndex != -1) { TextList[oldIndex] = textUpdateArgs.OldText; }
            // When the old and current slots are the same, the write-back may have changed the
            // current text, so the listener is notified again with the stored value.
            if (oldIndex == _curTextIndex) { RaiseUpdateText(-1); }
        }
        #endregion

        #region TextCountChanged Event
        public event EventHandler<EventArgs> TextCountChanged;

        protected virtual void OnTextCountChanged()
        {
            EventHandler<EventArgs> del = TextCountChanged;
            if (del != null) { del(this, new EventArgs()); }
        }
        #endregion

        #region Navigation functionality

        /// <summary>
        /// Delete Text from the Text[] array. CurTextPosition remains the same. Text[] array's size shrink while CurTextIndex not changed
        /// </summary>
        public void DeleteCurText()
        {
            TextList.RemoveAt(_curTextIndex);
            if (TextList.Count == 0) {TextList.Add("");}
            // After removing the last element the index is pulled back to the new last one;
            // otherwise it stays and now shows the following text.
            if (_curTextIndex >= TextList.Count) { _curTextIndex = TextList.Count - 1; }
            OnTextCountChanged();
            RaiseUpdateText(-1);
        }

        /// <summary>
        /// Insert a new empty Text at index and make it the current Text. Text[] array's size grows by one
        /// </summary>
        public void AddText(int index)
        {
            if (index < 0 || index > TextList.Count) { throw new ArgumentOutOfRangeException("index"); }
            int oldIndex = _curTextIndex;
         
            if (index < TextList.Count) {TextList.Insert(index, ""); } else { TextList.Add(""); }
            // Inserting at or before the old position shifts that text one place right, so the
            // write-back must go to the shifted slot. Example: current 2, insert at 1, old text is
            // now at 3.
            if (index <= oldIndex) {oldIndex++;}
            _curTextIndex = index;
            OnTextCountChanged();
            RaiseUpdateText(oldIndex);
        }

        public void MoveText(int index)
        {
            if (index < 0 || index >= TextList.Count) { throw new ArgumentOutOfRangeException("index"); }
            if (index == _curTextIndex) { return; }
            // Flushes the editor content into the current slot before it is copied, so the move
            // carries the latest edit.
            RaiseUpdateText(_curTextIndex);
            string oldText = TextList[_curTextIndex];
            int insertIndex = index > _curTextIndex ? index + 1 : index;
            TextList.Insert(insertIndex, oldText);
            int oldIndex = _curTextIndex;
            _curTextIndex = insertIndex;
            // Insert before the removal: when the target lies before the old slot the old copy
            // moved right by one; when it lies after, the copy goes one slot further and removing
            // the old copy shifts it left. Example: move 1 to 3 inserts at 4, removes 1, text ends at 3.
            if (index <= oldIndex) {oldIndex++;}
            else {_curTextIndex--;}
            TextList.RemoveAt(oldIndex);
            RaiseUpdateText(-1);
        }

        public void SwapText(int index)
        {
            if (index < 0 || index >= TextList.Count) { throw new ArgumentOutOfRangeException("index"); }
            if (index == _curTextIndex) { return; }
            // Flushes the editor into the current slot first so the swap exchanges the latest
            // content.
            RaiseUpdateText(_curTextIndex);
            string targetText = TextList[index];
            string currentText = TextList[_curTextIndex];
            TextList[_curTextIndex] = targetText;
            TextList[index] = currentText;
            _curTextIndex = index;
            RaiseUpdateText(-1);
        }

        /// <summary>
        /// Move on the next Text in the Text[] array. Return false if no more element present 
        /// </summary>
        public bool Next()
        {
            int oldIndex = _curTextIndex;
            // At the end the index is restored and no event is raised.
            if (++_curTextIndex >= TextList.Count) { _curTextIndex = TextList.Count - 1; return false; }
            RaiseUpdateText(oldIndex);
            return true;
        }

        /// <summary>
        /// Move on the previous Text in the Text[] array. Return false if no more element present 
        /// </summary>
        public bool Previous()
        {
            int oldIndex = _curTextIndex;
            // At the start the index is restored to 0 and no event is raised.
            if (--_curTextIndex < 0) { _curTextIndex = 0; return false; }
            RaiseUpdateText(oldIndex);
            return true;
        }

        /// <summary>
        /// Move on the First Text in the Text[] array
        /// </summary>
        public void First()
        {
            int oldIndex = _curTextIndex;
            _curTextIndex = 0;
            RaiseUpdateText(oldIndex);
        }

        /// <summary>
        /// Move on the last Text in the Text[] array
        /// </summary>
        public void Last()
        {
            int oldIndex = _curTextIndex;
            _curTextIndex = TextList.Count - 1;
            RaiseUpdateText(oldIndex);
        }
        #endregion
    }
}
