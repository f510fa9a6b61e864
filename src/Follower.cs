/*
 * A group member that walks paths; Despawn removes its name from spawnedActors and destroys its
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Follower : PathWalker
{
	public OrderTarget orderTarget;
	public Customer customer;

	public void Despawn()
	{
		if (M.LM.spawnedActors.ContainsKey(name))
		{
			M.LM.spawnedActors.Remove(name);
		}

		Destroy(this.gameObject);
	}
}
