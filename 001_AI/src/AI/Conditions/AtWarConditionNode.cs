/*
 * Condition node whose type tag is AtWar, written out when the tree is saved.
 */
namespace AI.Conditions {
  public partial class AtWarConditionNode : ConditionsTreeNode {
    public AtWarConditionNode() {
    }

    protected override ConditionsTreeNodeType GetNodeType() {
      return ConditionsTreeNodeType.AtWar;
    }
  }
}
