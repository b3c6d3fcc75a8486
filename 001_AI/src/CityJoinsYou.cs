using System;

/// <summary>
/// The nearest neutral city within the event's range joins the ruler who meets the event. The same
/// effect as NeutralCityJoins, under the element name CityJoinsYou that the events file may use.
/// </summary>
[Serializable]
[System.ComponentModel.DesignerCategory("code")]
public class CityJoinsYou : NeutralCityJoins
{
}
