/*
 * Holds a search tree of board states: each DepthTreeNode keeps a BoardSnapshot, the per-block
 * movement data for that state, its parent and its children. Nodes added through AddChild receive
 * an ID unique among their parent's children and a path-like mFullID built from their ancestors'
 * IDs. Lookups compare snapshots with IsEqual, either among direct children or up the chain to the
 * root. TotalSteps counts the moves on the path to the root, merging runs where the same block
 * moves the same way, and caches the result.
 */
using System.Collections.Generic;


namespace DataOfBoard
{
    /// <summary>
    /// ID + childNodes  保证每个node都有唯一的ID
    /// </summary>
    public class DepthTree
    {
        public DepthTreeNode mRootNode;
        public Dictionary<int, DepthTreeNode> mNodeDic = new Dictionary<int, DepthTreeNode>();

        public DepthTree(BoardSnapshot snapshot, Dictionary<byte, BlockMoveableData> blockMoveableDataDic)
        {
            // The root has no parent, so it gets depth 0, keeps ID 0 and keeps mFullID "R".
            mRootNode = new DepthTreeNode(snapshot, blockMoveableDataDic, null);
        }

    }

    public class DepthTreeNode
    {
        public int mID;
        public string mFullID = "R";
        public BoardSnapshot mBoardSnapshot;
		public Dictionary<byte, BlockMoveableData> mBlockMoveableDataDic;
        public DepthTreeNode mParent;
        public List<DepthTreeNode> mChildren = new List<DepthTreeNode>();
        /// <summary>
        /// Set once in the constructor from the parent's depth plus one, so it counts edges from
        /// the root.
        /// </summary>
        public int mDepth;

        //record prev step of this node
        public byte mMoveBlockID;
        /// <summary>
        /// Filled in by the caller after creation; the root keeps ID 0 and None, so the first move
        /// on any path always counts in TotalSteps.
        /// </summary>
        public GlobalDefine.EMoveDir mMoveDir = GlobalDefine.EMoveDir.None;

        //used when this node is a leafnode to see how many moves need to clear its parent's move
        private int mTotalSteps = -1; 

        /// <summary>
        /// Counter for this node's children only, so IDs repeat across different parents.
        /// </summary>
        private int mNextID = 0;

		public DepthTreeNode(BoardSnapshot snapshot, Dictionary<byte, BlockMoveableData> blockMoveableDataDic, DepthTreeNode parent)
        {
            mBoardSnapshot = snapshot;
            mParent = parent;
            mBlockMoveableDataDic = blockMoveableDataDic;

            if (mParent == null)
            {
                mDepth = 0;
            }
            else
            {
                mDepth = mParent.mDepth + 1;
            }
        }

        public bool IsRoot { get { return mParent == null; } }

        void GenerateFullID()
        {
            // Example: the first child added to the root gets "R_0_0", because the prefix walks up
            // from its parent and appends each ancestor's mID, root included.
            mFullID = GetParentFullID() + "_" + mID;
        }

        string GetParentFullID()
        {
            if (mParent == null)
            {
                return "R";
            }

            return mParent.GetParentFullID() + "_" + mParent.mID;
        }

        public DepthTreeNode AddChild(DepthTreeNode node)
        {
            // Membership is by reference, so adding the same node twice keeps its first ID and
            // path.
            if (!mChildren.Contains(node))
            {
                mChildren.Add(node);
                node.mID = mNextID++;
                node.GenerateFullID();
            }
            return node;
        }

        public DepthTreeNode AddChild(BoardSnapshot snapshot, Dictionary<byte, BlockMoveableData> blockMoveableDataDic)
        {
            DepthTreeNode node = new DepthTreeNode(snapshot, blockMoveableDataDic, this);

            return AddChild(node);
        }

        public void DeleteChild(BoardSnapshot snapshot)
        {
            DepthTreeNode findedNode = null;
            foreach (var child in mChildren)
            {
                // Removes only the first child whose snapshot is equal; later equal children stay.
                if (child.mBoardSnapshot.IsEqual(snapshot))
                {
                    findedNode = child;
                    break;
                }
            }

            if (findedNode != null)
            {
                mChildren.Remove(findedNode);
            }
        }
        public void DeleteChild(DepthTreeNode node)
        {
            // Removal by reference comes first; otherwise the first child with an equal snapshot
            // is removed.
            if (mChildren.Contains(node))
            {
                mChildren.Remove(node);
                return;
            }

            DeleteChild(node.mBoardSnapshot);
        }

        //find node from the next dept
        public DepthTreeNode FindNode_InSelfChildren(BoardSnapshot snapshot)
        {
            foreach (var child in mChildren)
            {
                if (child.mBoardSnapshot.IsEqual(snapshot))
                {
                    return child;
                }
            }

            return null;
        }

        //find node from this node upward
        public DepthTreeNode FindNode_SelfAndUpward(BoardSnapshot snapshot)
        {
            // Checks this node and then each ancestor in turn, which tells a caller whether a
            // state already lies on the path back to the root.
            if (mBoardSnapshot.IsEqual(snapshot))
            {
                return this;
            }

            if (mParent != null)
            {
                return mParent.FindNode_SelfAndUpward(snapshot);
            }

            return null;
        }

        /// <summary>
        /// 从本node向上累计自己和父node连续的并且方向相同的移动方向，算总步数
        /// </summary>
        /// <returns></returns>
        public int TotalSteps()
        {
            //在树都建立完毕之前，不能使用该逻辑
            if(mTotalSteps < 0)
            {
                // Example: root, then block 3 Left, then block 3 Left, then block 5 Up; from the
                // leaf, 5 Up differs from 3 Left, 3 Left equals 3 Left, and 3 Left differs from
                // the root's 0 None, so the total is 2. The result is cached, so it reflects the
                // moves set when it is first called.
                DepthTreeNode curNode = this;
                int count = 0;
                while (curNode.mParent != null)
                {
                    if (curNode.mMoveBlockID != curNode.mParent.mMoveBlockID ||
                        curNode.mMoveDir != curNode.mParent.mMoveDir)
                    {
                        count++;
                    }

                    curNode = curNode.mParent;
                }
                mTotalSteps = count;
            }

            return mTotalSteps;
        }
    }

}
