using UnityEngine;

/// <summary>
/// While deployDebris is on, it spawns an Asteroid every spawnInterval seconds at its position,
/// spread over height along y. The asteroids drift left and are removed once they have travelled
/// travelDistance.
/// </summary>
public class AsteroidField : MonoBehaviour {

	public bool deployDebris = false;
	public Asteroid asteroidPrefab;
	public float spawnInterval = 1.0f;
	public float height = 600.0f;
	public float travelDistance = 2000.0f;

	private float _sinceSpawn;

	void Update() {
		if (deployDebris) {
			_sinceSpawn += Time.deltaTime;
			if (_sinceSpawn >= spawnInterval) {
				_sinceSpawn = 0.0f;
				Vector3 position = transform.position;
				position.y += Random.Range(-height * 0.5f, height * 0.5f);
				Asteroid asteroid = (Asteroid)Instantiate(asteroidPrefab, position, asteroidPrefab.transform.rotation);
				asteroid.transform.parent = transform;
			}
		}

		foreach (Asteroid asteroid in GetComponentsInChildren<Asteroid>()) {
			if (transform.position.x - asteroid.transform.position.x > travelDistance) {
				Destroy(asteroid.gameObject);
			}
		}
	}
}
