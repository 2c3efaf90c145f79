/*
 * Bit flags, combinable with bitwise OR, stored in a 16-bit short.
 */
using UnityEngine;
using System;

[Flags]
public enum ForcePlayStopConditions : short
{
	None = 0,
	Dead = 1,
	Hurt = 2,
	Move = 4
}
