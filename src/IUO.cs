/*
 * Base behaviour for a usable object whose empty virtual hooks are meant to be overridden by
 * subclasses.
 */
using UnityEngine;

[System.Serializable]
[SerializeField]
public class IUO : MonoBehaviour, IUObject
{
	Creature _creature;
	public Creature target { get => _creature; set => _creature = value; }

	public UsableObject UO;

	private void FixedUpdate()
	{
		// OnStay runs every fixed physics step for as long as target holds a Creature.
		if (_creature != null)
		OnStay();
	}

	public virtual void Initialize() { }

	public virtual bool Condition(Creature t) { return true; }
	public virtual void OnStay() { }
	public virtual void OnUse() { }
	public virtual void OnExit() { }
}
