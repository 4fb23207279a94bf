/*
 * Builds a tree from a flat action list where a repeat action opens a section that ends at the
 * next name-tag action carrying the same tag. The root loop runs once and stops at a name-tag
 * action tagged "End", or at the end of the list. Building fills a lookup table from action index
 * to tree node and gives each node a dotted number such as "2.1"; evaluation then sets each leaf's
 * time from its wait parameters.
 */
using System;
using System.Collections.Generic;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class DeviceSequenceTree : SequenceTreeBase<DeviceAction>
    {
        public DeviceSequenceTree(List<DeviceAction> source)
            : base(source, new LoopItem(0, "End", 1, 0))

        {
        }

        public LoopItem Tree
        {
            get { return _tree as LoopItem; }
        }
        /// <summary>
        /// Rebuilds the lookup table from scratch, adds an entry at the index just past the last
        /// action and returns the result of evaluating the tree.
        /// </summary>
        public bool BuildTree()
        {
            _lookupTable.Clear();
            _tree.BuildTree(_source, _lookupTable, "", 0);
            _lookupTable.Add(_source.Count, new Item(0, 1));
            return EvaluateTree();
        }

        public class Item : SequenceTreeBaseItem<DeviceAction>
        {
            public Item(int index, int level = 0)
                : base(index, level)
            {
            }

            private Item(Item source)
                : base(source)
            {
            }

            /// <summary>
            /// Non-wait actions take no time; a wait of 1500 ms gives 1.5 seconds.
            /// </summary>
            public override void EvalauteTree(List<DeviceAction> source)
            {
                var waitParams = source[Index].FunctionParameters as WaitFunctionParameters;
                LoopTime = waitParams == null ? new TimeSpan() : TimeSpan.FromMilliseconds(waitParams.TimeMS);
            }

            public Item Clone()
            {
                return new Item(this);
            }
        }

        public class LoopItem : LoopItemBase<DeviceAction>
        {
            public LoopItem(int index, string nameTag, int repeatCount, int level = 0)
                : base(index, nameTag, repeatCount, level)
            {
            }
            /// <summary>
            /// Returns the first index at or after startIndex holding a name-tag action with this
            /// loop's tag, or the list length if none matches.
            /// </summary>
            protected override int FindEndIndex(List<DeviceAction> source, int startIndex)
            {
                var index = startIndex;
                for (; index < source.Count; index++)
                {
                    var deviceAction = source[index] as DeviceNameTagAction;
                    if (deviceAction != null && deviceAction.Parameters.NameTag == NameTag)
                    {
                        return index;
                    }
                }

                return index;
            }

            /// <summary>
            /// Returns this loop's end index. A nested repeat is built recursively and the walk
            /// resumes at its end index, so the closing name-tag action becomes a leaf of this
            /// level. For [Move, Repeat A x3, Move, Tag A, Wait] the root gets "1", loop "2"
            /// holding "2.1", then "3" for the tag and "4" for the wait.
            /// </summary>
            public override int BuildTree(List<DeviceAction> source, Dictionary<int, SequenceTreeBaseItem<DeviceAction>> lookupTable, string indexStrBase, int startIndex)
            {
                var endIndex = FindEndIndex(source, startIndex);
                int indexCount = 1;
                for (var index = startIndex; index < endIndex;)
                {
                    var repeatAction = source[index] as DeviceRepeatAction;
                    if (repeatAction != null)
                    {
                        var childItem = new LoopItem(index, repeatAction.Parameters.NameTag, repeatAction.Parameters.RepeatCount, Level + 1);
                        lookupTable[index] = childItem;
                        childItem.IndexStr = string.IsNullOrEmpty(indexStrBase)
                            ? string.Format("{0}", indexCount)
                            : string.Format("{0}.{1}", indexStrBase, indexCount);
                        index = childItem.BuildTree(source, lookupTable, childItem.IndexStr, index + 1);
                        Children.Add(childItem);
                    }
                    else
                    {
                        var childItem = new Item(index, Level + 1);
                        lookupTable[index] = childItem;
                        childItem.IndexStr = string.IsNullOrEmpty(indexStrBase)
                            ? string.Format("{0}", indexCount)
                            : string.Format("{0}.{1}", indexStrBase, indexCount);
                        this.Children.Add(childItem);
                        index++;
                    }

                    indexCount++;
                }
                return endIndex;
            }
        }
    }
}
