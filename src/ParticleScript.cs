/*
 * Spawns the touch particle prefab at a given position, at depth 100, and puts it on the game
 * system's end camera layer.
 */
using Globals;
using System;
using UnityEngine;

public class ParticleScript : MonoBehaviour
{
	public GameObject particle;

	private void Start()
	{
	}

	public void make_particle(float x, float y)
	{
		Vector3 position = new Vector3(x, y, 100f);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.particle, position, Quaternion.identity);
		if (gameObject != null)
		{
			gameObject.layer = GlobalState.game_system.end_cam_layer;
		}
	}

	private void Update()
	{
	}
}
