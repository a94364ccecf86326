/*
 * Runs the post-battle summary screen for a fallen hero. SetSummary must be called before the view
 * appears: it sets the portraits, stores the name, obituary and battle data, and blanks the
 * labels. OnWillAppear hides the widgets. OnDidAppear shows the text widgets, fills the stat table
 * from the stored data and starts DoSummaryBang, which fades the portrait in and then types the
 * name and then the message. The component also listens for "OnMothershipInit" only while it is
 * enabled.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class EncounterSummary : PostEncounterView 
{
	public UISprite _portrait, _nextPortrait, _status;
	public UILabel _name, _message;
	public UITable _statTable;
	public UIWidget _mainContainer;
	public AudioClip typeWriter, deadHit;
	public UILabel _labelPrefab;
	private GameObject skipButton;
	private GameObject upgradeButton;
	private Color32[] palette;
    /// <summary>
    /// Set by SetSummary and read by buildStats, so it is null until SetSummary runs.
    /// </summary>
    private Hashtable data;

	string heroName = string.Empty;
	string message = string.Empty;
    
    public void SetSummary(MissionManager.PostBattleMessage battleMessage)
    {
		_portrait.spriteName = battleMessage.heroSpriteName;
        _nextPortrait.spriteName = battleMessage.nextHeroSpriteName;
		heroName = battleMessage.heroName;
		message = battleMessage.heroObit;

        // Only the key's presence matters: a Hashtable returns null for a missing key, so any
        // non-null value hides the next-hero button.
        if(null != battleMessage.battleData["walkthrough_mission"])
        {
            UIButton nextButton = _nextPortrait.GetComponentInParent<UIButton>();

            if(null != nextButton)
                NGUITools.SetActive(nextButton.gameObject, false);
        
        }

        // Both labels stay blank until DoSummaryBang types into them.
        _name.text = string.Empty;
        _message.text = string.Empty;
        data = battleMessage.battleData;
    }
    
	public override void OnWillAppear()
	{
		// The portrait stays disabled until PortraitFlip enables it, and the status stamp until
		// DeadStamp does.
		_portrait.enabled = false;
		_message.enabled = false;
		_name.enabled = false;
		_status.enabled = false;
        _statTable.enabled = false;
		base.OnWillAppear();
	}
    
	public override void OnDidAppear()
	{
		_name.enabled = true;
		_message.enabled = true; 
        _statTable.enabled = true;

        buildStats();
		StartCoroutine(DoSummaryBang());
		
		base.OnDidAppear();
	}

    void buildStats()
    {
        Hashtable metricsHash = data;

        // Labels already under the table are reused in child order, and only rows beyond that
        // count get a new prefab copy.
        UILabel[] existingLabels = _statTable.GetComponentsInChildren<UILabel>();
        int i = 0;

        List<string> stats = summaryStats(metricsHash);
        foreach(string stat in stats)
        {
            UILabel statLabel = null;

            if(i >= existingLabels.Length)
            {
                // copy prefab for now
                statLabel = (UILabel)Instantiate(_labelPrefab);
                
                statLabel.transform.parent = _statTable.transform;
                statLabel.transform.localScale = new Vector3(1,1,1);
                statLabel.transform.localPosition = Vector3.zero;

                // NGUI sucks, all these lines are necessary to make this work correctly.
                // /would have thought that setting parent/scale/pos would have been enough, but no
                statLabel.rightAnchor.target = _mainContainer.transform;
                // Pins each new label's right edge 30 units inside the main container's right
                // edge.
                statLabel.rightAnchor.absolute = -30;
                statLabel.UpdateAnchors();
                statLabel.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
                statLabel.depth = 3;
            
            
            }
            else
            {
                statLabel = existingLabels[i];
            }

            statLabel.name = i.ToString();
            // The stat strings carry a literal backslash-n, which becomes a real line break here.
            statLabel.text = stat.Replace("\\n", "\n");
            i++;
        }

        // Lays the rows out again once every text is set, because row heights depend on the text.
        _statTable.Reposition();

        // make sure table items exist on screen
        _mainContainer.UpdateAnchors();
    }

    List<string> summaryStats(Hashtable metricsHash)
    {
        List<string> stats = new List<string> ();

        // always include time 
        float best_time = (float)metricsHash["best_time"];
        // Both values are unboxed from the Hashtable, so each key must hold a boxed float; a
        // missing key or a value of another type throws.
        float time = (float)metricsHash["battle_length"];

        string tab = "      ";
        stats.Add("Time: \\n" + tab + time);
        // The marker shows only when both floats are exactly equal, for example 42.5 and 42.5; the
        // [ff0000] prefix is NGUI color markup that turns it red.
        stats.Add("Best Time: \\n" + tab + best_time + (best_time == time ? "  [ff0000][New Best Time!]" : string.Empty));


        // add from db - damage taken, usage counts
        foreach(string key in metricsHash.Keys) 
        {
            // These rows follow the Hashtable's enumeration order, which is not the order the keys
            // were added.
            if(key == "damage_taken")
            {
                stats.Add("Damage Taken: \\n" + tab + metricsHash[key]);
            }
            else if(key == "minion_count")
            {
                stats.Add("Minions Used: \\n"  + tab + metricsHash[key]);
            }
        }


        // Add Fun Obituary stuff
		switch(Random.Range(0, 3))
		{	
            // One flavor line with random figures is chosen each time the stats are built.
            case 0:
                stats.Add("Total Starfleet budget wasted: \\n" + tab + "$" + Random.Range(1000,100000000));
                break;

            case 1:
                stats.Add("Number of future heroic exploits thwarted: \\n" + tab + Random.Range(0,100));
                break;

            case 2:
                stats.Add("Number of children orphaned: \\n" + tab + Random.Range(6,9999));
                break;

            case 3:
                stats.Add("Chance they'll learn to send more than one ship at once: \\n 0%");
                break;
        }

        return stats;

    }
	
	IEnumerator DoSummaryBang()
	{
		// When the view isn't showing, the fade is skipped and the portrait stays disabled.
		if(isShowing())
			yield return StartCoroutine(PortraitFlip());

		IEnumerator typing;
		typing = NGUIEffects.TypewriterSingle(_name, heroName, .05f, "text_bleep");
		StartCoroutine(typing);

		// First waits until the effect reports it is running, then loops until it ends.
		while(!NGUIEffects.IsTypewriting(_name))
			yield return null;
		
		while(NGUIEffects.IsTypewriting(_name))
		{
			if(!isShowing())
			{
				// Jumps straight to the full text once the view is hidden. This branch doesn't
				// yield, so the loop relies on Finish ending the effect.
				_name.GetComponent<MSTypewriterEffect>().Finish();
			}
			else
				yield return null;
		}
        
		if(typing != null)
		{
			// The message types with a .01 delay, against .05 for the name.
			typing = NGUIEffects.TypewriterSingle(_message, message, .01f, "text_bleep");
			StartCoroutine(typing);
		
			while(!NGUIEffects.IsTypewriting(_message))
				yield return null;
			
			while(NGUIEffects.IsTypewriting(_message))
			{
				if(!isShowing())
				{
					_message.GetComponent<MSTypewriterEffect>().Finish();
					typing = null;
				}
				else
					yield return null;
			}
		}
	}
	
	IEnumerator DeadStamp()
	{
		// Trace: the stamp starts 2 units larger on each axis (scale 1 starts at 3) and turns from
		// its current z angle to 15 degrees less over .3 seconds, then shakes the GUI and plays
		// the hit.
		Vector3 endScale = _status.transform.localScale;
		Vector3 endRotation = _status.transform.localRotation.eulerAngles;
		endRotation.z -= 15;
		
		float duration = .3f;
		float elapsed = 0.0f;
		
		Vector3 startScale = new Vector3(endScale.x + 2, endScale.y +2, endScale.z + 2);
		Vector3 startRotation = new Vector3(endRotation.x, endRotation.y, endRotation.z + 15);
		
		_status.enabled = true;
		yield return null;
	
		while(elapsed < duration)
		{
			Quaternion q = _status.transform.localRotation;
			q.eulerAngles = Vector3.Lerp(startRotation, endRotation, (elapsed / duration));
			_status.transform.localRotation = q;
			_status.transform.localScale =  Vector3.Lerp(startScale, endScale, (elapsed/duration));
			
			elapsed += Time.deltaTime;
			yield return null;
		}
		
		Singleton<GUIShake>.Instance.DoShake(9000);
		DarkTonic.MasterAudio.MasterAudio.PlaySound(deadHit.name);
	}
	
	IEnumerator PortraitFlip()
	{
		// The alpha changes only after at least .1 s has built up, so the fade steps: about 0, .2,
		// .4, .6 and .8, then it is set to 1.
		float elapsed = 0.0f;
		float step = .1f;
		float duration = .5f;
		float accumulator = 0.0f;
        
		_portrait.alpha = 0f;
		_portrait.enabled = true;
		
		while(elapsed < duration)
		{
			if(accumulator >= step)
			{
				_portrait.alpha = Mathf.Lerp(0.0f, 1.0f, (elapsed / duration));
				elapsed += accumulator;
				accumulator = 0.0f;
			}	
			
			accumulator += Time.deltaTime; 
			yield return null;
		}
		
		_portrait.alpha = 1;
	}

	IEnumerator FadeInButtons()
	{
		yield return false;
	}

	private void OnMothershipInit(MothershipVehicle vehicle)
	{
	}

	private void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled summary holds no listener.
		Messenger.AddListener<MothershipVehicle>("OnMothershipInit", OnMothershipInit);
	}
	
	private void OnDisable()
	{
		Messenger.RemoveListener<MothershipVehicle>("OnMothershipInit", OnMothershipInit);
	}
}
