// MoveBackEffect compares a unit's size (a UnitSize) with UnitSizes.SMALL: the two names are one
// type.
global using UnitSizes = UnitSize;
