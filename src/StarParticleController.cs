/*
 * Each frame, moves this object onto GlobalState.game_system.end_cam_layer and destroys it once
 * its ParticleSystem has no live particles.
 */
using System;
using UnityEngine;

public class StarParticleController : MonoBehaviour
{
	private ParticleSystem ps;

	private void Start()
	{
		this.ps = (ParticleSystem)base.GetComponent("ParticleSystem");
	}

	private void Update()
	{
		if (base.gameObject.layer != Globals.GlobalState.game_system.end_cam_layer)
		{
			base.gameObject.layer = Globals.GlobalState.game_system.end_cam_layer;
		}
		// Without a ParticleSystem component, ps stays null and the object is never destroyed
		// here.
		if (this.ps != null && !this.ps.IsAlive())
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
