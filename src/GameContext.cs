/*
 * Declares enums for tank tier, facing direction and tank group.
 */
using UnityEngine;
public enum TierTank
{
    Default, SecondTier, ThirdTier, FourTier
}

public enum TankDirection
{
    LEFT, RIGHT, UP, DOWN
}

public enum TankGroup
{
    Group1,Group2,Group3,Group4,Group5
}
