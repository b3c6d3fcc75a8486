// ViewRangeMultiplierEffect compares a spell effect's savedBehaviour (a SavingThrowEffect) with
// SpellBehaviourSave.stayAfterResist: the two names are one type.
global using SpellBehaviourSave = SavingThrowEffect;
