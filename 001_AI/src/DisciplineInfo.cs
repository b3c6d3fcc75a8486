using System.Collections.Generic;

/// <summary>
/// Cost and prerequisites for taking a discipline.
/// </summary>
public class DisciplineInfo
{
    public DisciplineEnum discipline;

    public int cost; //All specialities cost equals to 3, for professions we need mana costs be 2

    public List<MagicCirclePrerequisite> circlePrerequisites;

    public List<DisciplineEnum> disciplinePrerequisites;
}
