using UnityEngine;
using System.Collections;

public class NGUIEffects {

	/// <summary>
	/// Use a Coroutine to start; It prints a string to a given UILabel after waiting for the given time between characters.
	/// </summary>
	public static IEnumerator TypewriterSingle(UILabel label, string text, float durationBetweenCharacters, string blipType)
	{
    	// The label is cleared first, so a null text leaves it empty instead of showing the
    	// previous string.
    	label.text = string.Empty;
		
		//if the parameters are null, placeholders, etc. then don't make a MSTypewriterEffect, it'll only stall the scene
    	if (text != null)
		{
        	MSTypewriterEffect typewriter = NGUITools.AddMissingComponent<MSTypewriterEffect>(label.gameObject);
			Synthesizer synth = NGUITools.AddMissingComponent<MsSynthesizer>(label.gameObject);
			
			MsSynthesizerPresets.SfxForType(blipType, synth);

        	// The text is assigned before ResetToBeginning so the effect restarts over the new
        	// string.
        	label.text = text;

        	typewriter.ResetToBeginning();
			
			// Plays one blip from the label's audio source each time the effect reveals more text.
			typewriter.onTextAdded = () =>
			{
				synth.GetComponent<AudioSource>().Play();
			};
			
			// Yields once per frame until the effect finishes, so a caller yielding on this
			// coroutine resumes only after the full text is shown.
			while(typewriter.isActive)
			{
				typewriter.delayOnPeriod = 0.3f;
	            yield return null;
	        }
	    }
	}
	
	/// <summary>
	/// False when the label has never had a typewriter effect added.
	/// </summary>
	public static bool IsTypewriting(UILabel label)
	{
		MSTypewriterEffect typewriter = label.gameObject.GetComponent<MSTypewriterEffect>();
		
		if(!typewriter)
		{
			return false;
		}
		else{
			return typewriter.isActive;
		}
	}
	
	public static IEnumerator TypewriterSingleLoop(UILabel label, string text, float durationBetweenCharacters, AudioClip clip)
	{
    	float elapsed = 0f;
 
    	label.text = string.Empty;

    	if (text != null)
		{
        	MSTypewriterEffect typewriter = NGUITools.AddMissingComponent<MSTypewriterEffect>(label.gameObject);

        	label.text = text;

        	typewriter.ResetToBeginning();
			
			while(typewriter.isActive)
			{
				typewriter.delayOnPeriod = 0.3f;
				if(elapsed > 1f/typewriter.charsPerSecond)
				{
					DarkTonic.MasterAudio.MasterAudio.PlaySound(clip.name);
	            	elapsed = 0f;
				}
				else
				{
					elapsed+=Time.deltaTime;
				}
	            yield return null;
	        }
	    }
	}
}
