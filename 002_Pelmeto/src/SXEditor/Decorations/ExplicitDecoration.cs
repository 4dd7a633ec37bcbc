using System.Collections.Generic;

namespace Pelmeto.SXEditor.Decorations
{
    /// <summary>
    /// 外部から開始位置、文字数を指定して修飾を行う
    /// </summary>
    public class ExplicitDecoration : Decoration
    {
        /// <summary>
        /// Gets or sets the Start.
        /// </summary>
        public int Start
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Length.
        /// </summary>
        public int Length
        {
            get;
            set;
        }

        /// <summary>
        /// 修飾範囲を更新する
        /// </summary>
        /// <param name="text">SXEditのテキスト</param>
        public override void UpdateRanges(string text)
        {
            // Start and Length are used as given and are not checked against the text passed in,
            // which is ignored here.
            _ranges = new List<SXTextRange>();

            SXTextRange range = new SXTextRange(this.Start, this.Length);
            _ranges.Add(range);
        }
    }
}
