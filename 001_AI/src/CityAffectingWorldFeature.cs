/*
 * Marks a world feature that gives flat income bonuses to cities, and keeps the list of cities it
 * currently boosts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityAffectingWorldFeature : WorldFeature
{
    public FeatureCityIncomeFlatBonuses cityIncomeBonuses;
    
    private List<WFCity> boostedCity = new List<WFCity>();

    public List<WFCity> BoostedCity
    {
        get
        {
            return boostedCity;
        }

        set
        {
            boostedCity = value;
        }
    }
}
