/*
 * Edits SX502 text in an editor control by inserting or stripping format command strings. With a
 * selection, EditColor and EditFont put the new command before the selected text with that kind of
 * command removed. They then append the string SX502Cmd returns for the caret position, so the
 * command is confined to the selection. With no selection, only the new command is inserted.
 * ClearCmd removes every format command from the whole lines the selection touches.
 */
using System;
using Pelmeto.SXDisplay.SX502;

namespace Pelmeto.SXEditor
{
    /// <summary>
    /// Modify SX502 code.
    /// </summary>
    public static class SX502EditHelper
    {
        /// <summary>
        /// 指定した文字範囲にカラー変更コマンド ESC"C****を重複しないように挿入する。
        /// </summary>
        /// <param name="sxEdit"></param>
        /// <param name="colorCmd"></param>
        public static void EditColor(SXEditEx sxEdit, string colorCmd)
        {
            if (sxEdit == null)
            {
                throw new ArgumentNullException("sxEdit");
            }
            if (colorCmd == null)
            {
                throw new ArgumentNullException("colorCmd");
            }

            // カラー変更されていない、選択文字列がある場合
            if (sxEdit.SelectionLength > 0)
            {
                // eg. abXcde --> Ea[C1]bced[C2]123
                string lastColor = SX502Cmd.GetLastColor(sxEdit.Text, sxEdit.CaretIndex);
                // lastColor is read before AdjustSelection runs, so it reflects the text and caret
                // as they were on entry. The replacement then covers the adjusted selection.
                sxEdit.AdjustSelection();
                string text = SX502Cmd.RemoveColor(sxEdit.SelectedText);
                text = colorCmd + text + lastColor;
                sxEdit.InsertText(text, true);
            }
            else
            {
                sxEdit.InsertText(colorCmd, false);
            }
        }

        /// <summary>
        /// 指定した文字範囲のフォント変更コマンドを重複しないように挿入する。
        /// </summary>
        /// <param name="sxEdit"></param>
        /// <param name="fontCmd"></param>
        public static void EditFont(SXEditEx sxEdit, string fontCmd)
        {
            if (sxEdit == null)
            {
                throw new ArgumentNullException("sxEdit");
            }
            if (fontCmd == null)
            {
                throw new ArgumentNullException("fontCmd");
            }

            // フォント変更されていない、選択文字列がある場合
            if (sxEdit.SelectionLength > 0)
            {
                // eg. abXcde --> Ea[C1]bced[C2]123
                string lastFont = SX502Cmd.GetLastFont(sxEdit.Text, sxEdit.CaretIndex);
                // Same order as EditColor: the trailing font string is taken from the caret
                // position on entry, before the selection is adjusted.
                sxEdit.AdjustSelection();
                string text = SX502Cmd.RemoveFont(sxEdit.SelectedText);
                text = fontCmd + text + lastFont;
                sxEdit.InsertText(text, true);
            }
            else
            {
                sxEdit.InsertText(fontCmd, false);
            }
        }

        /// <summary>
        /// 指定した文字範囲内からフォント変更、カラー変更パレットコマンドを削除する。
        /// </summary>
        /// <param name="sxEdit"></param>
        public static void ClearCmd(SXEditEx sxEdit)
        {
            if (sxEdit == null)
            {
                throw new ArgumentNullException("sxEdit");
            }

            // The selection is widened to whole lines, from the start of the line holding
            // SelectionStart to the end of the line holding the selection's end, using that line's
            // full GetLineLength. With no selection this is just the caret's line.
            int startLine = sxEdit.GetLineIndexFromCharacterIndex(sxEdit.SelectionStart);
            int endLine = sxEdit.GetLineIndexFromCharacterIndex(sxEdit.SelectionStart + sxEdit.SelectionLength);

            int startIndex = sxEdit.GetCharacterIndexFromLineIndex(startLine);
            int endIndex = sxEdit.GetCharacterIndexFromLineIndex(endLine) + sxEdit.GetLineLength(endLine);


            string text = sxEdit.Text.Substring(startIndex, endIndex - startIndex);
            // Each entry of SX502Cmd.formatCmds is removed everywhere in the range, in the order
            // the collection lists them.
            foreach (string cmd in SX502Cmd.formatCmds)
            {
                text = text.Replace(cmd, "");
            }

            // The widened range is selected before InsertText so the stripped text replaces
            // exactly the lines it came from.
            sxEdit.SelectionStart = startIndex;
            sxEdit.SelectionLength = endIndex - startIndex;
            sxEdit.InsertText(text, true);
        }
    }
}
