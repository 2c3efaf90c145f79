/// <summary>
/// Four attack kinds, numbered 0 to 3 in declaration order.
/// </summary>
public enum MonsterAttackType
{
    Melee,
    MeleeChecked,
    Projectile,
    Explode,
}
