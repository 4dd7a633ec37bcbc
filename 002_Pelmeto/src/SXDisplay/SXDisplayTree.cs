/*
 * Keeps a pixel grid as a four-level tree so a display can redraw only pixels that changed.
 * CreateTree builds a root, one line node per eight rows, one cluster node per eight columns of a
 * line, and one pixel node per coordinate carrying a color index. SetPixel reaches a pixel by
 * computing the line and cluster indices from its coordinates, changes its color and marks it and
 * every ancestor dirty. UpdateDisplayPixel walks down through dirty nodes, or through all of them,
 * calling the supplied drawing delegate for each pixel it reaches and clearing the flags as it
 * goes. ClearPixel recolors every pixel below a node.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Media;

namespace Pelmeto.SXDisplay
{
    //! @brief Tree 構造を持つ Node クラス
    //! @detail このクラスは個々のノードを構成
    internal class TreeNode
    {
        /// <summary>
        /// Created on the first AddChild; while null, ChildrenCount, the indexer and NextChild all
        /// behave as for an empty list.
        /// </summary>
        List<TreeNode> _children;

        internal TreeNode()
        {
            // A new node starts dirty, so every node of a freshly built tree is drawn by the first
            // update pass even in Dirty mode.
            this.IsDirty = true;
        }

        //! @brief ノードが更新されたかフラグを保持
        internal bool IsDirty { get; set; }

        //! @brief 子供の数を返す
        internal int ChildrenCount
        {
            get
            {
                if(_children == null)
                {
                    return 0;
                }
                else
                {
                    return _children.Count;
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing for a missing child; CreateTree relies on this to
        /// notice that a line or cluster has not been added yet.
        /// </summary>
        internal TreeNode this[int index]
        {
            get
            {
                if((_children != null) && (index >= 0) && (index < _children.Count))
                {
                    return _children[index];
                }
                else
                {
                    return null;
                }

            }
        }

        //! @brief 子供を設定する
        //! @parm node 茎の下にぶら下がる子供
        internal void AddChild(TreeNode node)
        {
            if (_children == null)
            {
                _children = new List<TreeNode>();
            }
            _children.Add(node);
        }

        internal void ClearChildren()
        {
            if(_children != null)
            {
                _children.Clear();
            }
        }

        //! @brief 子供を列挙する
        internal IEnumerable NextChild()
        {
            // Yields children in insertion order through a non-generic IEnumerable, so each
            // caller's foreach casts the elements to the type it names.
            if (_children == null)
            {
                yield break;
            }

            for(int i =0; i<_children.Count; i++)
            {
                yield return _children[i];
            }
                
        }
    }

    internal class DisplayNode : TreeNode
    {
        /// <summary>
        /// Zero is accepted for either size and gives a root with no children.
        /// </summary>
        internal DisplayNode(int xPixel, int yPixel)
        {
            if(xPixel < 0)
            {
                throw new ArgumentOutOfRangeException("xPixel");
            }

            if(yPixel < 0)
            {
                throw new ArgumentOutOfRangeException("yPixel");
            }

            this.XPixel = xPixel;
            this.YPixel = yPixel;
        }

        internal int XPixel
        {
            get;
            set;
        }

        internal int YPixel
        {
            get;
            set;
        }

    }

    internal class LogicalLineNode : TreeNode
    {
        /// <summary>
        /// Rows per line node: the line at index n holds rows n*8 through n*8+7.
        /// </summary>
        internal const int MAX_HEIGHT = 8 ;
    }

    internal class ClusterNode : TreeNode
    {
        internal const int MAX_WIDTH = 8;
        /// <summary>
        /// A full cluster is 8 by 8, giving 64 pixels. Clusters on a right or bottom edge whose
        /// size is not a multiple of 8 hold fewer.
        /// </summary>
        internal const int MAX_PIXEL = MAX_WIDTH * LogicalLineNode.MAX_HEIGHT;
    }

    internal class PixelNode : TreeNode
    {
        internal PixelNode()
        {
            // -1 marks a pixel with no coordinates or color assigned.
            ColorIndex = -1;
            X = -1;
            Y = -1;
        }

        internal PixelNode(int x, int y, int colorIndex)
        {
            ColorIndex = colorIndex;
            X = x;
            Y = y;
        }

        internal int ColorIndex
        {
            get;
            set;
        }

        internal int X
        {
            get;
            set;
        }

        internal int Y
        {
            get;
            set;
        }
    }

    internal static class TreeHelper
    {
        /// <summary>
        /// Called once per drawn pixel with the drawing context passed into UpdateDisplayPixel, the
        /// pixel coordinates and its color index.
        /// </summary>
        internal delegate void UpdateDispPixelDelegate(DrawingContext dc, int x, int y, int color);

        //! @brief 全体更新の場合にDirtyフラグにかかわらず更新するかを指定する
        internal enum PixelUpdate
        {
            //! @brief 全体更新で Dirty フラグを無視する場合
            All,
            //! @brief Dirty フラグがたったノードのみ更新する場合
            Dirty
        }

        //! @brief Index にアクセスしやすいいくつかの柱を持つTreeを作成
        //! @param xPixel X ピクセル数
        //! @param yPixel Y ピクセル数
        //! @param color ノードの初期色
        //! @return 作成されたツリーのルート
        internal static DisplayNode CreateTree(int xPixel, int yPixel, int color)
        {
            // 引数チェック
            if(xPixel < 0)
            {
                throw new ArgumentOutOfRangeException("xPixel");
            }
            if(yPixel < 0)
            {
                throw new ArgumentOutOfRangeException("yPixel");
            }

            DisplayNode _treeRoot = new DisplayNode(xPixel, yPixel);

            // Rows go top to bottom and columns left to right, so line and cluster nodes are
            // appended in index order and each one's list position equals lineNo or clusterNo.
            // Within a cluster the pixels end up in row-major order, which the index formula in
            // SetPixel depends on.
            for (int y = 0; y < yPixel; y++)
            {
                int lineNo = y / LogicalLineNode.MAX_HEIGHT;
                for(int x = 0; x<xPixel; x++)
                {
                    LogicalLineNode logicalLine = (LogicalLineNode)_treeRoot[lineNo];
                    if(logicalLine == null)
                    {
                        logicalLine = new LogicalLineNode();
                        _treeRoot.AddChild(logicalLine);
                    }
                    
                    int clusterNo = x / ClusterNode.MAX_WIDTH;
                    ClusterNode cluster = (ClusterNode)logicalLine[clusterNo];
                    if (cluster == null)
                    {
                        cluster = new ClusterNode();
                        logicalLine.AddChild(cluster);
                    }
                    
                    PixelNode pixel = new PixelNode(x, y, color);
                    cluster.AddChild(pixel);
                }
            }

            return _treeRoot;

        }

        internal static void SetPixel(DisplayNode treeRoot, int x, int y, int colorIndex)
        {
            if(treeRoot == null)
            {
                throw new ArgumentNullException("treeNode");
            }
            if (x < 0 || x >= treeRoot.XPixel)
            {
                throw new ArgumentOutOfRangeException("x");
            }
            if (y < 0 || y >= treeRoot.YPixel)
            {
                throw new ArgumentOutOfRangeException("y");
            }

            int lineNo = y / LogicalLineNode.MAX_HEIGHT;
            int clusterNo = x / ClusterNode.MAX_WIDTH;


            TreeNode logicalLine = treeRoot[lineNo];
            if(logicalLine == null)
            {
                throw new IndexOutOfRangeException("lineNo");
            }

            TreeNode cluster = logicalLine[clusterNo];
            if (cluster == null)
            {
                throw new IndexOutOfRangeException("clusterNo");
            }

            // Cluster 配下の Pixelは Index にアクセスできるか？
            if (cluster.ChildrenCount == ClusterNode.MAX_PIXEL)
            {
                // Direct indexing is used only when the cluster holds all 64 pixels, because only
                // then is it a complete 8-by-8 row-major block. The offset is the column within
                // the cluster plus the row within the line times 8. For x = 13 and y = 10, lineNo
                // is 1, clusterNo is 1 and pixNo is (13 - 8) + (10 - 8) * 8 = 21.
                int pixNo = (x - clusterNo * ClusterNode.MAX_WIDTH) + (y - lineNo * LogicalLineNode.MAX_HEIGHT) * ClusterNode.MAX_WIDTH;
                PixelNode pixel = (PixelNode)cluster[pixNo];
                if(pixel == null)
                {
                    throw new IndexOutOfRangeException("pixNo");
                }
                // Checks the layout assumption: the pixel found by index must carry the requested
                // coordinates.
                if(pixel.X != x || pixel.Y != y)
                {
                    throw new MemberAccessException("Incorrect Pixel");
                }
                // Flags are set here only when the color actually changes. Marking every ancestor
                // lets a Dirty pass from the root reach this pixel.
                if (pixel.ColorIndex != colorIndex)
                {
                    pixel.ColorIndex = colorIndex;
                    pixel.IsDirty = true;
                    cluster.IsDirty = true;
                    logicalLine.IsDirty = true;
                    treeRoot.IsDirty = true;
                }
            }
            else
            {
                // Partial edge clusters are searched linearly. Unlike the indexed branch, a match
                // is marked dirty even when its color is unchanged, and an absent coordinate does
                // nothing.
                foreach (PixelNode pixel in cluster.NextChild())
                {
                    if (pixel.X == x && pixel.Y == y)
                    {
                        pixel.ColorIndex = colorIndex;
                        pixel.IsDirty = true;
                        cluster.IsDirty = true;
                        logicalLine.IsDirty = true;
                        treeRoot.IsDirty = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A leaf is drawn when it is dirty or in All mode, and its flag is cleared. An inner
        /// node's own flag is not checked: each child that is dirty, or every child in All mode, is
        /// visited recursively and then cleared. Called on the root, this leaves the root's own
        /// flag as it was.
        /// </summary>
        internal static void UpdateDisplayPixel(
            TreeNode node, 
            System.Windows.Media.DrawingContext dc, 
            UpdateDispPixelDelegate UpdatePixel,
            PixelUpdate mode)
        {
            if(node == null)
            {
                throw new ArgumentNullException("node");
            }
            if(node.ChildrenCount == 0)
            {
                if (node.IsDirty || mode == PixelUpdate.All)
                {
                    node.IsDirty = false;
                    PixelNode pixel = node as PixelNode;
                    if (pixel != null)
                    {
                        UpdatePixel(dc, pixel.X, pixel.Y, pixel.ColorIndex);
                        return;
                    }
                }
            }
            else
            {
                foreach (TreeNode child in node.NextChild())
                {
                    if (child.IsDirty || mode == PixelUpdate.All)
                    {
                        UpdateDisplayPixel(child, dc, UpdatePixel, mode);
                        child.IsDirty = false;
                    }
                }
            }
        }

        //! @brief 特定のツリー配下全ての Pixel にClearする
        internal static void ClearPixel(TreeNode node, int color)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // Inner nodes end up non-dirty while every pixel below is marked dirty. A Dirty-mode
            // pass starting above them therefore does not descend to the recolored pixels; an
            // All-mode pass draws them.
            node.IsDirty = false;
            if (node.ChildrenCount == 0)
            {
                PixelNode pixel = node as PixelNode;
                if (pixel != null)
                {
                    pixel.ColorIndex = color;
                    pixel.IsDirty = true;
                    return;
                }
            }
            else
            {
                foreach (TreeNode child in node.NextChild())
                {
                    ClearPixel(child, color);
                }
            }
        }
    }
}
