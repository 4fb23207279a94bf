/*
 * Turns the flat event list into a nested loop structure. A SequenceRepeatEvent opens a child
 * LoopItem that takes in events up to the next SequenceNameTagEvent with the same NameTag; any
 * other event becomes an Item. Every node receives a dotted display label such as "2.1" and is
 * stored in the lookup table under its flat index. The root is a LoopItem tagged "End" with a
 * repeat count of 1, and item durations come from each event's GetEventDuration.
 */
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.MotionControl.Kinesis.Model.Sequencer
{
    public class SequenceEventTree:SequenceTreeBase<SequenceEventBase>
    {
        public SequenceEventTree(List<SequenceEventBase> source) :
            base(source, new LoopItem(0, "End", 1))
        {}

        public LoopItem Tree
        {
            get { return _tree as LoopItem; }
        }

        public bool BuildTree()
        {
            _lookupTable.Clear();
            _tree.BuildTree(_source, _lookupTable,"",0);

            // Adds an item with no action one position past the last event; with 5 events it goes
            // under key 5.
            _lookupTable.Add(_source.Count, new Item(0,1, false));
            return EvaluateTree();
        }

        public Dictionary<int, string> GetDisplayableSequenceList()
        {
            return _lookupTable.ToDictionary((item) => item.Key, (item) => item.Value.IndexStr);
        }

        public class Item:SequenceTreeBaseItem<SequenceEventBase>
        {
            public Item(int index, int level, bool hasAction = true) : base(index, level)
            {
                HasAction = hasAction;
            }
            public bool HasAction { get; private set; }

            private Item(Item source) : base(source)
            {
                HasAction = source.HasAction;
            }

            public override void EvalauteTree(List<SequenceEventBase> source)
            {
                // Index points into the same flat list the tree was built from.
                LoopTime = source[Index].GetEventDuration();
            }

            public Item Clone()
            {
                return new Item(this);
            }
        }

        public class LoopItem:LoopItemBase<SequenceEventBase>
        {
            public LoopItem(int index, string nameTag, int repeatCount, int level = 0) : base(index, nameTag, repeatCount, level)
            {}

            protected override int FindEndIndex(List<SequenceEventBase> source, int startIndex)
            {
                // Returns the index of the first name tag whose NameTag matches, or source.Count
                // if none matches. The root's "End" tag therefore spans the whole list unless a
                // tag named "End" exists.
                int i = startIndex;
                for (; i < source.Count; i++)
                {
                    var temp = source[i] as SequenceNameTagEvent;
                    if (temp == null)
                        continue;

                    if (temp.NameTag == NameTag)
                        return i;
                }
                return i;
            }


            public override int BuildTree(List<SequenceEventBase> source, Dictionary<int, SequenceTreeBaseItem<SequenceEventBase>> lookupTable, string indexStrBase, int startIndex)
            {
                var endIndex = FindEndIndex(source, startIndex);

                int displayIndex = 1;

                int i = startIndex;
                while(i<endIndex)
                {
                    var newLoop = source[i] as SequenceRepeatEvent;
                    if (newLoop != null)
                    {
                        var tempLoop = new LoopItem(i, newLoop.NameTag, newLoop.RepeatCount, Level + 1);
                        lookupTable[i] = tempLoop;
                        tempLoop.IndexStr = string.IsNullOrEmpty(indexStrBase) ? $"{displayIndex}" : $"{indexStrBase}.{displayIndex}";
                        // For example, with events [A, Repeat X, B, Tag X, C]: A gets "1", the
                        // repeat gets "2", and B inside it gets "2.1". The child returns index 3,
                        // so the closing Tag X becomes "3" and C becomes "4".
                        i = tempLoop.BuildTree(source, lookupTable, tempLoop.IndexStr, i + 1);
                        Children.Add(tempLoop);
                    }
                    else
                    {
                        // A name tag stays in the tree as an Item with no action, so it still
                        // takes a display number.
                        var tempEvent = new Item(i, Level + 1, !(source[i] is SequenceNameTagEvent));
                        lookupTable[i] = tempEvent;
                        tempEvent.IndexStr = string.IsNullOrEmpty(indexStrBase) ? $"{displayIndex}" : $"{indexStrBase}.{displayIndex}";
                        Children.Add(tempEvent);
                        i++;
                    }
                    displayIndex++;
                }

                return endIndex;
            }
        }
    }
}
