/*
 * Each node runs one condition and chooses the next node to visit. Initialize builds the condition
 * from SelectedConditionType through ConditionFactory and swaps the node's slots for the graph's
 * shared slot objects. Execute then evaluates the condition and follows the true or false output
 * slot. Initialize must run before Execute, because the condition field is not serialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    [Serializable]
    public class BaseNode : ScriptableObject
    {
        public string NodeName;
        public DecisionGraph ParentTree;

        public List<BaseSlot> Slots;

        public int Id;

        public int SelectedConditionType;
        [NonSerialized]
        private BaseCondition _internalCondition;

        /// <summary>
        /// The values double as indexes into Slots, so a node's slot list is expected in the order
        /// input, true output, false output.
        /// </summary>
        public enum SlotTypeInNode
        {
            InputSlot,
            TrueOutputSlot,
            FalseOutputSlot
        }

        public BaseNode()
        {
            Id = -1;
        }

        public BaseNode Execute(DecisionGraphResult result)
        {
            bool conditionResult = _internalCondition.Execute(result);

            // A null return ends the walk in DecisionGraph.Execute; that happens when the chosen
            // output slot is not occupied.
            if (conditionResult)
            {
                return Slots[(int)SlotTypeInNode.TrueOutputSlot].IsOccupied ? Slots[(int)SlotTypeInNode.TrueOutputSlot].ConnectedSlot.ParentNode : null;
            }
            else
            {
                return Slots[(int)SlotTypeInNode.FalseOutputSlot].IsOccupied ? Slots[(int)SlotTypeInNode.FalseOutputSlot].ConnectedSlot.ParentNode : null;
            }
        }

        public void Initialize(DecisionGraph conditionTree)
        {
            ParentTree = conditionTree;

            _internalCondition = ConditionFactory.Create((ConditionType)SelectedConditionType);

            if (_internalCondition == null)
            {
                Debug.Log((ConditionType)SelectedConditionType);
            }

            for (int i = 0; i < Slots.Count; i++)
            {
                // Slots[i].Id indexes the graph's Slots list directly, so afterwards the node and
                // the graph share the same slot instances.
                Slots[i] = ParentTree.Slots[Slots[i].Id];
            }
        }
    }
}
