/*
 * Serializable UsageSfx values numbered 0 to 2; None, at 0, is the default.
 */
using System;

[Serializable]
public enum UsageSfx
{
    None,
    Ugh,
    PickupLoot,
}
