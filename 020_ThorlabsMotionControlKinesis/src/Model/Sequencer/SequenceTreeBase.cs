/*
 * Builds a tree of loop nodes over a flat list of sequence items and rolls up their step counts
 * and durations. Subclasses lay out the nodes through BuildTree and FindEndIndex, and EvalauteTree
 * then walks the tree bottom-up. SequenceTreeBase answers display, indent and total queries from
 * the list, the root and the lookup table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public abstract class SequenceTreeBaseItem<T> where T : class
    {
        /// <summary>
        /// Null means no time has been set, and LoopTime then reads as zero.
        /// </summary>
        private TimeSpan? _loopTime;

        public abstract void EvalauteTree(List<T> source);

        protected SequenceTreeBaseItem(int index, int level = 0)
        {
            Level = level;
            Index = index;
            IndexStr = "";
            // A single item counts as one step; loop nodes recompute this in EvalauteTree.
            TotalSteps = 1;
        }

        protected SequenceTreeBaseItem(SequenceTreeBaseItem<T> source)
        {
            Level = source.Level;
            Index = source.Index;
            IndexStr = source.IndexStr;
            LoopTime = source.LoopTime;
            TotalSteps = source.TotalSteps;

        }

        public long TotalSteps { get; set; }

        public TimeSpan LoopTime
        {
            get { return _loopTime.GetValueOrDefault(new TimeSpan()); }
            protected set { _loopTime = value; }
        }
        public string IndexStr { get; set; }

        public int Level { get; private set; }
        public int Index { get; private set; }
    }

    public abstract class LoopItemBase<T> : SequenceTreeBaseItem<T> where T : class
    {
        protected abstract int FindEndIndex(List<T> source, int startIndex);

        public abstract int BuildTree(List<T> source, Dictionary<int, SequenceTreeBaseItem<T>> lookupTable, string indexStrBase, int startIndex);

        protected LoopItemBase(int index, string nameTag, int repeatCount, int level = 0)
            : base(index, level)
        {
            RepeatCount = repeatCount;
            Children = new List<SequenceTreeBaseItem<T>>();
            NameTag = nameTag;
        }

        public int RepeatCount { get; private set; }
        public string NameTag { get; private set; }
        public List<SequenceTreeBaseItem<T>> Children { get; private set; }

        public override void EvalauteTree(List<T> source)
        {
            foreach (var child in Children)
            {
                child.EvalauteTree(source);
            }
            // Children are evaluated first so their totals are current. Each child's time and
            // steps are then multiplied by this loop's repeat count, so nesting multiplies again:
            // a repeat-3 loop around a repeat-2 loop around one 5 s step gives 30 s. The 1 counts
            // the loop itself: two single steps repeated 3 times give 1 + 3 + 3 = 7.
            LoopTime = Children.Aggregate(new TimeSpan(), (current, item) => current + TimeSpan.FromTicks(item.LoopTime.Ticks * RepeatCount));
            TotalSteps = Children.Aggregate((long)1, (current, item) => current + item.TotalSteps * RepeatCount);
        }
    }

    public class SequenceTreeBase<T> where T : class
    {
        protected readonly List<T> _source;
        protected readonly LoopItemBase<T> _tree;
        protected readonly Dictionary<int, SequenceTreeBaseItem<T>> _lookupTable = new Dictionary<int, SequenceTreeBaseItem<T>>();

        public SequenceTreeBase(List<T> source, LoopItemBase<T> tree)
        {
            _source = source;
            _tree = tree;
        }

        public bool EvaluateTree()
        {
            // Always returns true, so the result carries no failure information.
            _tree.EvalauteTree(_source);
            return true;
        }

        public T GetEvent(int index)
        {
            return _source[index];
        }

        /// <summary>
        /// An item without a lookup entry shows its 1-based position; for example, index 4 displays
        /// "5".
        /// </summary>
        public string IndexDisplays(int index)
        {
            if (_lookupTable != null && _lookupTable.ContainsKey(index))
            {
                return _lookupTable[index].IndexStr;
            }
            return string.Format("{0}", index + 1);
        }

        /// <summary>
        /// Items without a lookup entry are not indented.
        /// </summary>
        public int IndexIndent(int index)
        {
            if (_lookupTable != null && _lookupTable.ContainsKey(index))
            {
                return _lookupTable[index].Level;
            }
            return 0;
        }
        public int ElementCount
        {
            get
            {
                return _source.Count;
            }
        }
        public long TotalCount
        {
            get
            {
                // Removes the 1 that the root counts for itself; a root TotalSteps of 7 reports 6.
                return _tree.TotalSteps - 1;
            }
        }
        public TimeSpan RunTime
        {
            get { return _tree.LoopTime;}
        }
    }
}
