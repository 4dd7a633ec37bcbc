/*
 * Checks TextListManager's add, move, swap and delete with an editor simulated through UpdateText.
 * On each change, the handler hands the editor's current content back as OldText and then shows
 * NewText. So edits typed into the editor are saved to the current text before the list changes.
 */
using System;
using System.Collections.Generic;
using DispManager.Displays.Components;
using Xunit;

namespace DispManager.Tests.Displays
{
    public class TextListManagerTests
    {
        [Fact]
        public void FixedTextsAreAddedMovedSwappedAndDeleted()
        {
            // The editor shows the current text and hands its edits back, as SXFixTextDispHandler does.
            string editor = null;
            var texts = new TextListManager();
            // OldText receives the editor's pending edit; NewText is the text to show next.
            texts.UpdateText += (s, e) => { e.OldText = editor; editor = e.NewText; };
            texts.TextList = new List<string> { "A", "B", "C" };
            Assert.Equal("A", editor);

            editor = "A1";
            // The current "A" is saved as "A1", then an empty text is inserted at index 1 and
            // becomes current.
            texts.AddText(1);
            Assert.Equal(new[] { "A1", "", "B", "C" }, texts.TextList);
            Assert.Equal(1, texts.CurTextIndex);

            editor = "N";
            // The current empty text is saved as "N" and moved to the end, staying current at
            // index 3.
            texts.MoveText(3);
            Assert.Equal(new[] { "A1", "B", "C", "N" }, texts.TextList);
            Assert.Equal(3, texts.CurTextIndex);
            texts.MoveText(0);
            Assert.Equal(new[] { "N", "A1", "B", "C" }, texts.TextList);
            Assert.Equal(0, texts.CurTextIndex);

            // Swaps the current text at index 0 with index 3, and the current index follows "N" to
            // 3.
            texts.SwapText(3);
            Assert.Equal(new[] { "C", "A1", "B", "N" }, texts.TextList);
            Assert.Equal("N", editor);

            // Deleting the last text makes the new last one, "B" at index 2, current.
            texts.DeleteCurText();
            Assert.Equal(new[] { "C", "A1", "B" }, texts.TextList);
            Assert.Equal(2, texts.CurTextIndex);
            Assert.Equal("B", editor);
            // Index 3 is out of range for three texts.
            Assert.Throws<ArgumentOutOfRangeException>(() => texts.CurTextIndex = 3);
        }
    }
}
