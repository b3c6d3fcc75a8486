/*
 * Walks a decision tree of condition nodes: from the root, each node's check picks the next node,
 * until a check returns null.
 */
using UnityEngine;

namespace AI
{
  public class ConditionsTree {
    ConditionsTreeNode _rootNode;
    ConditionsTreeNode _activeNode;

    public ConditionsTree() {

    }

    public ConditionsTreeResult Run()
    {
      ConditionsTreeResult result = new ConditionsTreeResult();
      if (_rootNode != null)
      {
        _activeNode = _rootNode;
        while (_activeNode != null)
        {
          _activeNode = _activeNode.CheckCondition(result);
        }

        // Clears the cursor once the walk ends.
        _activeNode = null;
      }

      return result;
    }

    public bool Load(string fileName)
    {
      return false;
    }
  }
}
