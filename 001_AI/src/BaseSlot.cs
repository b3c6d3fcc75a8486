/*
 * A connection point on a node that stores its parent node and its linked slot both as references
 * and as ids. Initialize rebuilds the references from the ids against a graph's Nodes and Slots
 * lists.
 */
using System;
using AI;

[Serializable]
public class BaseSlot
{
    public int Id;
    public SlotType Type;
    public bool IsOccupied;

    public BaseNode ParentNode;
    public int ParentNodeId = -1;

    public BaseSlot ConnectedSlot;
    public int ConnectedSlotId = -1;

    public BaseSlot(BaseNode parentNode, int slotId)
    {
        ParentNode = parentNode;

        ParentNodeId = ParentNode.Id;
        Id = slotId;
    }

    public void Initialize(DecisionGraph conditionTree)
    {
        ParentNode = conditionTree.Nodes[ParentNodeId];
        UpdateConnectedSlot();
    }

    public void UpdateConnectedSlot()
    {
        // -1 means no connection, and ConnectedSlot is then left as it is.
        if (ConnectedSlotId != -1)
        {
            var decisionTree = ParentNode.ParentTree;

            ConnectedSlot = decisionTree.GetSlotById(ConnectedSlotId);
        }
    }

    [Serializable]
    public enum SlotType
    {
        Input, Output
    }
}
