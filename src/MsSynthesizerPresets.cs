using UnityEngine;

/// <summary>
/// Sound-effect settings for the synthesizer by effect name; "text_bleep" is the typewriter blip.
/// An unknown name keeps the synthesizer's settings.
/// </summary>
public class MsSynthesizerPresets {
	public static void SfxForType(string type, Synthesizer synth) {
		switch (type) {
			case "text_bleep":
				synth.waveType = Synthesizer.WaveType.Square;
				synth.frequency = 880f;
				synth.frequencySlide = 0f;
				synth.attack = 0f;
				synth.sustain = 0.02f;
				synth.decay = 0.03f;
				synth.volume = 0.3f;
				break;
		}
		synth.Generate();
	}
}
