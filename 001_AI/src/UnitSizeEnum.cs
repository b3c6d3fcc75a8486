// VortexEffect compares a unit's size (a UnitSize) with UnitSizeEnum.MEDIUM: the two names are one
// type.
global using UnitSizeEnum = UnitSize;
