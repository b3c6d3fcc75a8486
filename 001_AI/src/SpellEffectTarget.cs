// SpellManager compares a spell effect's effectTarget (an EffectTargetEnum) with
// SpellEffectTarget.Single: the two names are one type.
global using SpellEffectTarget = EffectTargetEnum;
