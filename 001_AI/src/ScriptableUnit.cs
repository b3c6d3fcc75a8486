// WorldFeature keeps the hero template that HeroesManager.GetRandomHero returns (a
// WorldUnitTemplate) as a ScriptableUnit: the two names are one type.
global using ScriptableUnit = WorldUnitTemplate;
