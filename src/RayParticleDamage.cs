using UnityEngine;

public class RayParticleDamage : MonoBehaviour
{
    public c.Factions targets;
    public float damage;

    /// <summary>
    /// Any Creature or Container hit takes the damage, whatever its faction.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        if(other.GetComponent<Creature>() || other.GetComponent<Container>())
        {
            if (other.GetComponent<Creature>()) other.GetComponent<Creature>().SetDamage(damage); else other.GetComponent<Container>().SetDamage(damage);
        }
    }
}
