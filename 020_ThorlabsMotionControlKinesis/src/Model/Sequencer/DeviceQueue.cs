/*
 * Walks a device's sequence tree one action at a time, repeating the sections under each repeat
 * node as many times as that node says. A stack holds one IndexItem per loop level entered: the
 * root loop is pushed by InitializeRun, nested loops are pushed as they are reached and popped
 * when their passes are done. InitializeRun must be called before GetNextAction, which keeps
 * drawing from the walk and returns only actions whose function actor is a device command or a
 * wait. CurrentItem holds a copy of the tree item last reached, for observers of the run.
 */
using System.Collections.Generic;
using System.Linq;
using Thorlabs.MotionControl.DeviceManagerCLI.FunctionActors;
using Thorlabs.MotionControl.Tools.Logging;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    /// <summary>
    /// The Action Queue is generated from the Device Sequencer for each device. The Queue is processed for
    /// each device sequentially.
    /// </summary>
    public class DeviceQueue
    {
        private DeviceSequenceTree _deviceSequenceTree;

        /// <summary>
        /// Gets the current item that has been played. When the run is finished this is set to null.
        /// </summary>
        public DeviceSequenceTree.Item CurrentItem { get; private set; }

        private Stack<System.Collections.Generic.Queue<DeviceAction>> ActionQueue
        {
            get; set;
        }

        private readonly Stack<IndexItem> _runStack = new Stack<IndexItem>();

        /// <summary>
        /// DeviceQueue constructor.
        /// </summary>
        public DeviceQueue(FunctionActorCollection functionActors)
        {
            FunctionActors = functionActors;
            ActionQueue = new Stack<System.Collections.Generic.Queue<DeviceAction>>();
            CurrentItem = null;
        }

        /// <summary>
        /// Resets the walk to the start of the tree's root loop; any earlier run state is
        /// discarded.
        /// </summary>
        public void InitializeRun(DeviceSequenceTree deviceSequenceTree)
        {
            _deviceSequenceTree = deviceSequenceTree;
            _runStack.Clear();
            _runStack.Push(new IndexItem(_deviceSequenceTree.Tree));
            CurrentItem = null;
        }

        /// <summary>
        /// Advances the top loop level. A loop child is pushed and advanced into, repeatedly for
        /// nested loops, so the returned action is always a leaf. When a level's passes are
        /// finished it is popped and the enclosing level continues.
        /// </summary>
        private DeviceAction NextAction()
        {
            while (_runStack.Count > 0)
            {
                var currentItemIndex = _runStack.Peek();
                if (currentItemIndex.Next())
                {
                    while (currentItemIndex.CurrentItem as DeviceSequenceTree.LoopItem != null)
                    {
                        _runStack.Push(new IndexItem(currentItemIndex.CurrentItem as DeviceSequenceTree.LoopItem));
                        currentItemIndex = _runStack.Peek();
                        currentItemIndex.Next();
                    }

                    var loopItem = currentItemIndex.CurrentItem as DeviceSequenceTree.Item;
                    CurrentItem = loopItem?.Clone();

                    // An empty repeat yields no item; the warning is logged only on its first pass
                    // (Loop is 1), so a repeat of 3 with no children warns once and returns null
                    // three times before it is popped.
                    if (loopItem == null)
                    {
                        if (currentItemIndex.Loop == 1)
                        {
                            EventLogManager.DefaultLogger.RecordWarning("Sequence", "Empty repeated section", "Repeat should precede actions to be repeated", null);
                        }
                        //empty repeat has no indication of level - more or less empty level marker
                        return null;
                    }

                    return _deviceSequenceTree.GetEvent(currentItemIndex.CurrentItem.Index);
                }
                _runStack.Pop();
            }
            CurrentItem = null;
            return null;
        }

        public FunctionActorCollection FunctionActors { get; private set; }


        /// <summary>
        /// The root level stays on the stack after its last pass, so finishing it is also counted
        /// as complete.
        /// </summary>
        public bool IsComplete
        {
            get { return _runStack.Count == 0 || (_runStack.Count == 1 && _runStack.Peek().Completed); }
        }

        /// <summary>
        /// Null results from empty repeats and actions whose actor type has neither the DeviceCmd
        /// nor the Wait flag are skipped; null is returned only once the run is complete.
        /// </summary>
        public DeviceAction GetNextAction()
        {
            while (!IsComplete)
            {
                DeviceAction deviceAction = NextAction();
                if (deviceAction != null)
                {
                    var type = FunctionActors.GetFunctionActor(deviceAction.FunctionName).ActorType();
                    if (type.HasFlag(FunctionActor.FunctionActorTypes.DeviceCmd) ||
                        type.HasFlag(FunctionActor.FunctionActorTypes.Wait))
                    {
                        return deviceAction;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Position within one loop level: the child index and the number of finished passes.
        /// </summary>
        public class IndexItem
        {
            public IndexItem(DeviceSequenceTree.LoopItem currentLoop)
            {
                CurrentLoop = currentLoop;
                LoopCount = CurrentLoop.RepeatCount;
                Index = -1;
                Loop = 0;
                Completed = false;
            }

            public DeviceSequenceTree.LoopItem CurrentLoop { get; private set; }
            public int Index { get; private set; }
            public int Loop { get; private set; }
            public int LoopCount { get; private set; }
            public bool Completed { get; private set; }

            public SequenceTreeBaseItem<DeviceAction> CurrentItem
            {
                get
                {
                    if (!Completed && Index >= 0 && Index < CurrentLoop.Children.Count)
                    {
                        return CurrentLoop.Children[Index];
                    }
                    return null;
                }
            }

            /// <summary>
            /// Moves to the next child, wrapping to the first and counting a pass at the end. With
            /// 2 children and a repeat count of 2 it returns true four times, then false. Any count
            /// of 1 or less still runs one pass when there are children.
            /// </summary>
            public bool Next()
            {
                if (Completed)
                {
                    return false;
                }

                Index++;
                if (Index >= CurrentLoop.Children.Count)
                {
                    Index = 0;
                    Loop++;
                    if (Loop >= LoopCount)
                    {
                        Completed = true;
                        return false;
                    }
                }
                return true;
            }
        }

    }
}
