using UnityEngine;

public class RayParticleDamage : MonoBehaviour
{
    public c.Factions targets;
    public float damage;

    /// <summary>
    /// Any Creature or Container hit receives damage by message, whatever its faction.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        if(other.GetComponent<Creature>() || other.GetComponent<Container>())
        {
            other.SendMessage("SetDamage", damage);
        }
    }
}
