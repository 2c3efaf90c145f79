/*
 * Serializable usage kinds; None is 0, Pickup 1, PayRespects 2.
 */
using System;
using UnityEngine;

[Serializable]
public enum UsageEnum
{
    None =0,
    Pickup,
    PayRespects,
}
