/*
 * Holds the nodes and slots of one decision graph and walks it. Initialize rebuilds the runtime
 * links, then Execute starts at RootNode and keeps moving to whatever node the current one
 * returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AI
{
    [Serializable]
    public class DecisionGraph : ScriptableObject
    {
        public BaseNode RootNode;
        public List<BaseNode> Nodes;
        public List<BaseSlot> Slots;

        public DecisionGraph()
        {
            Nodes = new List<BaseNode>();
            Slots = new List<BaseSlot>();
        }

        public void Initialize()
        {
            // Nodes go first because each slot's UpdateConnectedSlot reaches the graph through its
            // parent node's ParentTree, which node initialization sets.
            for (int i = 0; i < Nodes.Count; i++)
            {
                Nodes[i].Initialize(this);
            }

            for (int i = 0; i < Slots.Count; i++)
            {
                Slots[i].Initialize(this);
            }
        }

        public DecisionGraphResult Execute()
        {
            if (RootNode != null)
            {
                DecisionGraphResult result = new DecisionGraphResult();

                BaseNode currentNode = RootNode;

                // The walk ends only when a node returns null, and every node in one run writes to
                // the same result.
                while (currentNode != null)
                {
                    currentNode = currentNode.Execute(result);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Slot Ids are used directly as indexes into Slots.
        /// </summary>
        public BaseSlot GetSlotById(int slotId)
        {
            return Slots[slotId];
        }
    }

    public class DecisionGraphResult
    {
        private List<WorldUnitData> potentialUnits = new List<WorldUnitData>();

        public List<ConditionType> ConditionListForTest = new List<ConditionType>();

    }
}
