/*
 * Flattens a sequence's event tree into a linear run list by unrolling loops according to their
 * repeat counts, then lets a cursor walk that list. BuildRunningSequence drives NextAction with a
 * stack of IndexItem, one per open loop: entering a loop pushes it and finishing one pops it. Loop
 * entries and items without actions become placeholder RunItems whose Item is null.
 * SequenceQueueIndex skips these placeholders and honours optional start and end steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceQueue
    {
        #region Variables

        private readonly List<RunItem> _sequenceQueue = new List<RunItem>();
        private SequenceEventTree _sequenceEventTree;
        private readonly Stack<IndexItem> _runStack = new Stack<IndexItem>();

        #endregion

        #region Public Methods
        public SequenceEventBase GetSequenceEvent(int index)
        {
            if ((index < 0) || (index >= _sequenceQueue.Count) || (_sequenceQueue[index].Item == null))
            {
                return null;
            }
            // Looks the event up in the tree by the entry's index. Placeholders and out-of-range
            // positions give null.
            return _sequenceEventTree.GetEvent(_sequenceQueue[index].Item.Index);
        }

        public RunItem GetSequenceItem(int index)
        {
            if ((index < 0) || (index >= _sequenceQueue.Count))
            {
                return null;
            }
            return _sequenceQueue[index];
        }

        public int Count
        {
            get { return _sequenceQueue.Count; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sums LoopTime over positions from startIndex up to, but not including, endIndex. A
        /// negative endIndex means the end of the list, and placeholders add zero.
        /// </summary>
        public TimeSpan GetStepTime(int startIndex = 0, int endIndex = -1)
        {
            if (endIndex < 0)
            {
                endIndex = _sequenceQueue.Count;
            }
            TimeSpan step = new TimeSpan(0);
            for (int i = startIndex; i < endIndex; i++ )
            {
                step = step + (_sequenceQueue[i].Item?.LoopTime ?? new TimeSpan(0));    
            }
            return step;
        }

        /// <summary>
        /// Returns null both when a loop has just finished and been popped and when the current
        /// child is not a tree item; the build loop simply calls again.
        /// </summary>
        private RunItem NextAction()
        {
            if (_runStack.Count > 0)
            {
                var runIndex = _runStack.Peek();
                if (runIndex.Next())
                {
                    if (runIndex.CurrentItem is SequenceEventTree.LoopItem)
                    {
                        // A nested loop is pushed so that its children come next, and a
                        // placeholder marks where it began.
                        _runStack.Push(new IndexItem(runIndex.CurrentItem as SequenceEventTree.LoopItem));
                        return new RunItem(runIndex.CurrentItem.Index);
                    }
                    SequenceEventTree.Item treeItem = runIndex.CurrentItem as SequenceEventTree.Item;
                    if (treeItem != null && !treeItem.HasAction)
                    {
                        return new RunItem(treeItem.Index);
                    }
                    return treeItem != null ? new RunItem(treeItem) : null;
                }
                _runStack.Pop();
            }
            return null;
        }

        private bool IsComplete
        {
            // Also counts as complete when only the root remains and it has finished.
            get { return (_runStack.Count == 0) || ((_runStack.Count == 1) && _runStack.Peek().Completed); }
        }

        #endregion

        #region Public Methods
        public void BuildRunningSequence(Sequence sequence)
        {
            _sequenceEventTree = sequence.SequenceTree;
            _sequenceQueue.Clear();
            _runStack.Clear();
            // The root tree is walked as a loop, so its RepeatCount repeats the whole sequence.
            _runStack.Push(new IndexItem(_sequenceEventTree.Tree));
            // Example: root children A and loop L (repeat 2) holding B give the queue A, a
            // placeholder for L, B, B, assuming a root repeat count of 1.
            while (!IsComplete)
            {
                RunItem item = NextAction();
                if (item != null)
                {
                    _sequenceQueue.Add(item);
                }
            }
        }

        public int? FindIndex(int step, bool first)
        {
            // Maps each queue position to its tree index. IndexOf finds each entry by reference,
            // since RunItem does not override Equals and each entry is a separate instance. If
            // tree step 5 sits at positions 2 and 3, first gives 2 and last gives 3; no match
            // gives null.
            List<int> index = (from item in _sequenceQueue.ToDictionary(item => _sequenceQueue.IndexOf(item), item => item.Index) where item.Value == step select item.Key).ToList();

            if (index.Count ==0)
            {
                return null;
            }
            return first ? index.First() : index.Last();
        }
        #endregion
        #region Nested type: SequenceQueueIndex
        /// <summary>
        /// A cursor over a queue's run list that lands only on entries that have an action.
        /// </summary>
        public class SequenceQueueIndex
        {
            #region Variables

            private List<RunItem> _sequenceQueue = new List<RunItem>();

            public void Initialize(SequenceQueue sequenceQueue)
            {
                // Shares the queue's list rather than copying it. BuildRunningSequence clears and
                // refills that list in place, so the cursor sees a rebuilt queue.
                _sequenceQueue = sequenceQueue._sequenceQueue;
                SetToStart(StartStep ?? 0);
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Moves forward from start past placeholders. Returns false when no action entry lies
            /// at or after start.
            /// </summary>
            public bool SetToStart(int start)
            {
                Index = start;
                while (IsValidIndex && ( _sequenceQueue[Index].Item == null))
                {
                    Index++;
                }
                return IsValidIndex;
            }

            public bool SetToEnd()
            {
                Index = _sequenceQueue.Count-1;
                while (IsValidIndex && (_sequenceQueue[Index].Item == null))
                {
                    Index--;
                }
                return IsValidIndex;
            }


            /// <summary>
            /// Reaching EndStep moves Index past the end, so IsValidIndex turns false and the walk
            /// stops.
            /// </summary>
            public bool IsComplete()
            {
                if (EndStep != null)
                {
                    if (EndStep.Value == Index)
                    {
                        Index = _sequenceQueue.Count;
                        return true;
                    }
                }
                return false;
            }
            public bool Increment(out bool complete)
            {
                complete = false;
                Index++;
                // EndStep is checked only while skipping placeholders, so completion is signalled
                // when a placeholder sits at EndStep. In that case complete comes back true with a
                // false return.
                while (IsValidIndex && (_sequenceQueue[Index].Item == null))
                {
                    if (IsComplete())
                    {
                        complete = true;
                        return false;
                    }
                    Index++;
                }
                return IsValidIndex;
            }

            /// <summary>
            /// Moves back past placeholders with no EndStep check. Returns false once it moves
            /// before the first entry.
            /// </summary>
            public bool Decrement()
            {
                Index--;
                while (IsValidIndex && (_sequenceQueue[Index].Item == null))
                {
                    Index--;
                }
                return IsValidIndex;
            }

            #endregion

            #region Properties
            public int? StartStep { get; set; }

            public int? EndStep { get; set; }

            public int Index { get; private set; }

            public bool IsValidIndex
            {
                get { return (_sequenceQueue != null) && (Index >= 0) && (Index < _sequenceQueue.Count); }
            }
            public SequenceEventTree.Item IndexedItem
            {
                get { return IsValidIndex ? _sequenceQueue[Index].Item : null; }
            }
            #endregion
        }
        #endregion

        #region Nested type: IndexItem
        public class IndexItem
        {
            #region Constructors
            /// <summary>
            /// Index starts at -1 so that the first Next lands on child 0. Loop counts the finished
            /// passes.
            /// </summary>
            public IndexItem(SequenceEventTree.LoopItem currentLoop)
            {
                CurrentLoop = currentLoop;
                LoopCount = CurrentLoop.RepeatCount;
                Index = -1;
                Loop = 0;
                Completed = false;
            }
            #endregion

            #region Properties
            public SequenceEventTree.LoopItem CurrentLoop { get; private set; }
            public int Index { get; private set; }
            public int Loop { get; private set; }
            public int LoopCount { get; private set; }
            public bool Completed { get; private set; }

            public SequenceTreeBaseItem<SequenceEventBase> CurrentItem
            {
                get { return (!Completed && (Index >= 0) && (Index < CurrentLoop.Children.Count)) ? CurrentLoop.Children[Index] : null; }
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Advances to the next child, wrapping to child 0 for another pass. The pass count is
            /// checked only at a wrap, so a LoopCount of 0 still gives one pass. Returns false once
            /// all passes are done, and on every later call.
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
                    if (Loop >= LoopCount )
                    {
                        Completed = true;
                        return false;
                    }
                }
                return true;
            }

            #endregion
        }

        #endregion

        #region Nested type: RunItem
        /// <summary>
        /// An action entry stores the result of Clone() on the tree item, plus its index. A
        /// placeholder stores only the index, with a null Item.
        /// </summary>
        public class RunItem
        {
            public RunItem(SequenceEventTree.Item item)
            {
                Item = item.Clone();
                Index = item.Index;
            }

            public RunItem(int index)
            {
                Index = index;
                Item = null;
            }
            public int Index { get; private set; }
            public SequenceEventTree.Item Item { get; private set; }
        }
        #endregion
    }
}
