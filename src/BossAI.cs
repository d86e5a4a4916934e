using UnityEngine;

/// <summary>
/// A boss's AI: the AIController that sees its whole arena, never gives up its target and does
/// not wander. It derives from AIController because Creature.GetDamage reads a boss's behaviours
/// through an AIController cast; Mob.Death calls OnDeath through a BossAI cast.
/// </summary>
public class BossAI : AIController
{
}
