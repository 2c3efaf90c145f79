/*
 * Flag set where each value is a distinct power of two, so one int can hold any combination.
 */
using System;

[Flags]
public enum Powerup
{
    None = 0,
    MagneticBone = 1,
    HolyWaterLoot1 = 2,
    HolyWaterLoot2 = 4,
    BroodwichLoot1 = 8,
    BroodwichLoot2 = 16,
    MarrowMaster = 32,
    MaxStamina1 = 64,
    MaxStamina2 = 128,
    StaminaRegen1 = 256,
    StaminaRegen2 = 512,
    MaxHealth1 = 1024,
    MaxHealth2 = 2048,
    Sprinter1 = 4096,
    Sprinter2 = 8192,
    WaterMiser1 = 16384,
    WaterMiser2 = 32768,
    Regeneration1 = 65536,
    Regeneration2 = 131072,
    SixthSense1 = 262144,
    SixthSense2 = 524288,
    BoneSaver = 1048576,
    BoneSaver2 = 2097152,
    /// <summary>
    /// The highest bit used is 2^22 (4194304), leaving higher bits free.
    /// </summary>
    JumpMasterSecret = 4194304,
}
