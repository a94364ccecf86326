/*
 * Plays a particle burst at a set speed and, on the first LateUpdate while it plays, gives each
 * particle a random colour from the supplied palette. The GameObject destroys itself once the
 * system is no longer alive. Play must run before LateUpdate, which reads _system and colors.
 */
using UnityEngine;

public class DebrisParticleEffect : MonoBehaviour {

	public Color debrisColor;
	public float debrisRadius;
	
	private ParticleSystem _system;
	private Color32[] colors;
	bool fixColors = true;

	public void Play(float speed, Color32[] inColors)
	{
		colors = inColors;
		var newPosition = transform.position;
		newPosition.z = LayerManager._5;
		transform.position = newPosition;

		_system = GetComponent<ParticleSystem>();
		_system.startSpeed = speed;
		_system.simulationSpace = ParticleSystemSimulationSpace.Local;
		_system.Play();
	}

	void LateUpdate()
	{
		if(fixColors && _system.isPlaying && colors.Length > 0)
		{
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_system.maxParticles];

			_system.GetParticles(particles);

			for(int i = 0; i < particles.Length; i++)
			{
				particles[i].color = colors[Random.Range(0,colors.Length)];
			}

			_system.SetParticles(particles, particles.Length);

			// Recolouring happens only once, so particles emitted afterwards keep their default
			// colour.
			fixColors = false;
		}

		if (!_system.IsAlive())
			Destroy(gameObject);

	}
}
