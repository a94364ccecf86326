// Stand-in for the outside sound-effect generator the game's blips derive from (MsSynthesizer):
// a component holding the effect's parameters, which Generate turns into mono samples (a
// waveform at a sliding frequency under an attack/sustain/decay envelope) and hands to the
// object's AudioSource as its clip, which the game plays. Nothing is heard.
using UnityEngine;

public class Synthesizer : MonoBehaviour {
	public enum WaveType { Square, Sawtooth, Sine }

	public WaveType waveType = WaveType.Square;
	public float frequency = 440f;     // Hz at the start
	public float frequencySlide;       // Hz per second
	public float attack, sustain = 0.05f, decay = 0.05f; // seconds
	public float volume = 0.5f;

	protected void Awake() {
		if (GetComponent<AudioSource>() == null)
			gameObject.AddComponent<AudioSource>();
	}

	public float[] Generate(int sampleRate = 44100) {
		int n = Mathf.CeilToInt((attack + sustain + decay) * sampleRate);
		float[] samples = new float[n];
		double phase = 0;
		for (int i = 0; i < n; i++) {
			float t = (float)i / sampleRate;
			phase += Mathf.Max(0f, frequency + frequencySlide * t) / sampleRate;
			float p = (float)(phase - System.Math.Floor(phase)), s;
			switch (waveType) {
				case WaveType.Square: s = p < 0.5f ? 1f : -1f; break;
				case WaveType.Sawtooth: s = 2f * p - 1f; break;
				default: s = Mathf.Sin(2f * Mathf.PI * p); break;
			}
			float env = t < attack ? t / attack : t < attack + sustain ? 1f : 1f - (t - attack - sustain) / decay;
			samples[i] = s * env * volume;
		}
		GetComponent<AudioSource>().clip = new AudioClip { name = "synth", length = (float)n / sampleRate };
		return samples;
	}
}
