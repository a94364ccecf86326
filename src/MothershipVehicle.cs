/*
 * Runs the player's mothership. Damage and healing from its Damagable turn into health broadcasts,
 * screen shake, a sprite flash, core states and damage panels. A scrap balance is loaded per
 * encounter and is spent on upgrades. Awake builds a PortState whose details come from the
 * bundle's upgrade list, and Start broadcasts that state along with the core outline, the first
 * scrap value and the health ratio. UpdateShipComponent messages go either to a port or, for
 * higher indices, to the repair upgrade. Mission messages switch the ports on and off, and a
 * DISABLED state switches back to ON after three seconds unless portStatus changes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class MothershipVehicle : Vehicle {

	//used for determining whether or not the mothership gets hit by stop bullets
	public enum PortStatus {
		WAITING,
		DISABLED,
		OFF,
		ON
	};

    public enum MothershipUpgradeTypes
    {
        REPAIR_20,
        COUNT
    };

	/// <summary>
	/// EnablePorts and DestroyPorts index entries 0, 1 and 2 directly, so at least three entries
	/// are expected.
	/// </summary>
	public Port[] ports;
	private CoreStatus _coreStatus;
	private exSprite[] _sprites;
	public PortStatus portStatus;

    /// <summary>
    /// Describes the mothership itself as a port. It is filled in Awake and sent out in OnPortInit
    /// and onPortLoadoutUpdate.
    /// </summary>
    private PortState portState = new PortState();
    public bool isDestroyed = false;

    public Vector2 nesColliderOffset;

    /// <summary>
    /// Panels that turn on in order as health falls. Entries past damagePanelCount are destroyed in
    /// Start and are skipped afterwards because destroyed objects compare equal to null.
    /// </summary>
    public GameObject[] damageObjects;
    private int damagePanelCount;

    private float scrapCount;

	void Awake() {
		_damagable = GetComponent<Damagable>();
		_coreStatus = GetComponentInChildren<CoreStatus>();
		_sprites = GetComponentsInChildren<exSprite>();

        portStatus = PortStatus.OFF;
		Vector3 pos = transform.position;
		pos.z = LayerManager._1;
		transform.position = pos;

		//PortState
        portState.portType = PortState.PortType.MOTHERSHIP;
		// Index 3 comes after the ports at 0-2. UpdateMothershipComponent sends any index at or
		// beyond ports.Length to the upgrade branch.
		portState.portIndex = 3;
		// There is one entry per upgrade type, at the index of its enum value.
		// UpdateMothershipComponent looks entries up by that portType.
		portState.details = new PortState.MinionTypeDetails[(int)MothershipUpgradeTypes.COUNT];

		for(int i = 0; i < (int)MothershipUpgradeTypes.COUNT; i++) {
			portState.details[i] = DetailsForUpgradeType((MothershipUpgradeTypes)i);
		}

		// These callbacks are removed in OnDestroy, not OnDisable, so they stay registered while
		// the object is disabled.
		_damagable.DamageCallback.Add(OnDamage);
		_damagable.HealCallback.Add(OnHeal);
	}

	void Start() {
        ConstructDamagePanels();

        // The balance is stored as an int under the encounter id plus "_Scrap", and a missing key
        // reads as 0.
        scrapCount = PlayerPrefs.GetInt(Singleton<MissionDetails>.Instance.encounterId + "_Scrap");

        Messenger.Broadcast<MothershipVehicle>("OnMothershipInit", this);
        Messenger.Broadcast<PortState, ColliderOutline2D>("OnPortInit", portState, _coreStatus._outline);

        Messenger.Broadcast<float>("onScrapMetalUpdate", scrapCount);
        Messenger.Broadcast<float,float>("OnMothershipHealthChange", _damagable.Health / _damagable.MaxHealth, _damagable.MaxHealth);
	}

    /// <summary>
    /// Drags only vertically, and only when this object was picked with a single finger; x and z
    /// stay as they are.
    /// </summary>
    void MoveMe(Gesture gesture) {
        if (gesture.pickObject == gameObject && gesture.touchCount == 1) {
            Vector3 pos = transform.position;
            pos.y += gesture.deltaPosition.y;
            transform.position = pos;
        }
    }

    void OnMissionStart() {
		EnablePorts(false, PortStatus.OFF);
	}
	 
	/// <summary>
	/// Lasers and bullets take 100 damage and deal their outDamageAmount to the mothership. Ships
	/// and DISABLE colliders take their own maxHealth, credited to the Minion or Mothership layer,
	/// and the mothership takes no damage from them.
	/// </summary>
	void OnCollisionEnter(Collision c) {
		Damagable damagable = c.collider.GetComponent<Damagable>();

		if(damagable != null) {
			if(damagable.collisionType == Damagable.COLLISION_TYPE.SMALL_LASER) {

                damagable.OnDamage(100, gameObject.layer);
				_damagable.OnDamage(damagable.outDamageAmount, damagable.gameObject.layer);
			} else if(damagable.collisionType == Damagable.COLLISION_TYPE.BULLET) {

                damagable.OnDamage(100, gameObject.layer);
				_damagable.OnDamage(damagable.outDamageAmount, damagable.gameObject.layer);
			} else if(damagable.collisionType == Damagable.COLLISION_TYPE.SHIP) {
                damagable.OnDamage(damagable.maxHealth, LayerMask.NameToLayer("Minion"));
            } else if(damagable.collisionType == Damagable.COLLISION_TYPE.DISABLE) {
                damagable.OnDamage(damagable.maxHealth, LayerMask.NameToLayer("Mothership"));
            }
		}
	}

	void Update() {

        if(isDestroyed) {
            return;
        }

		// isDestroyed latches, so OnMothershipDie is broadcast only once, and the frame that sets
		// it still updates the core and the panels.
		if(_damagable.Health <= 0 && !isDestroyed) {
            Messenger.Broadcast<MothershipVehicle>("OnMothershipDie", this);
            isDestroyed = true;
		}

        float healthPercentage = _damagable.currentHealth / _damagable.maxHealth;

        // Maps health to core states 0-3. At 100% it is ceil(4)-1=3, at 60% ceil(2.4)-1=2, at 10%
        // ceil(0.4)-1=0, and at 0% max(-1,0)=0.
        int healthState = Mathf.Max(Mathf.CeilToInt(healthPercentage * 4f) - 1, 0);
        _coreStatus.UpdateState(healthState);

        UpdateDamagePanels(healthPercentage);
	}

	public void DestroyPorts() {
        GameObject.Destroy(ports[0].gameObject);
        GameObject.Destroy(ports[1].gameObject);
        GameObject.Destroy(ports[2].gameObject);
	}

    /// <summary>
    /// BASIC encounters keep 4 panels, JUGGERNAUT 6 and every other type 7. If damageObjects is no
    /// longer than that count, nothing is destroyed.
    /// </summary>
    private void ConstructDamagePanels() {

        damagePanelCount = 7;
        if (Singleton<MissionDetails>.Instance.encounterType == "BASIC") {
            damagePanelCount = 4;
        }
        else if(Singleton<MissionDetails>.Instance.encounterType == "JUGGERNAUT") {
            damagePanelCount = 6;
        }

        for(int i = damagePanelCount; i < damageObjects.Length; i++) {
            GameObject.Destroy(damageObjects[i]);
        }
    }
    
    private void UpdateDamagePanels(float healthPercentage) {
        
        // The count uses the full array length, destroyed slots included. With 7 slots at 50%
        // health, floor(0.5*7)=3, so indices 0-2 are shown if they still exist.
        int targetPanelAmount = Mathf.FloorToInt((1 - healthPercentage) * damageObjects.Length);

        for(int i = 0; i < damageObjects.Length; i++) {
            GameObject damageObj = damageObjects[i];
            if(damageObj != null) {
                if(i < targetPanelAmount) {
                    damageObj.SetActive(true);
                } else {
                    damageObj.SetActive(false);
                }
            }
        }
    }

	/// <summary>
	/// Adds the damage amount to the score, shakes the camera by it and rebroadcasts the health
	/// ratio. Sprites flash light grey for hits under 5 and green for larger hits.
	/// </summary>
	void OnDamage(float amt) {
        CameraShake.Instance.DoShake(amt);
        GamePlayHUD.Instance().AddToScore(amt);
		Messenger.Broadcast<float,float>("OnMothershipHealthChange", _damagable.Health / _damagable.MaxHealth, _damagable.MaxHealth);

        StartCoroutine(FlashDamage(0.01f, (amt < 5 ? new Color(0.9f, 0.9f, 0.9f) : Color.green)));
	}

	/// <summary>
	/// The colour is set at least once because elapsed starts below duration; with 0.01 seconds
	/// this is usually a single frame before every sprite returns to white.
	/// </summary>
	IEnumerator FlashDamage(float duration, Color c) {

        float elapsed = 0.0f;

        while (elapsed < duration) {
            for (int i = 0; i < _sprites.Length; i++) {
                _sprites[i].color = c;
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < _sprites.Length; i++) {
            _sprites[i].color = Color.white;
        }
	}

	void OnHeal(float amt) {
		MasterAudio.PlaySound("heal");
		Messenger.Broadcast<float,float>("OnMothershipHealthChange", _damagable.Health / _damagable.MaxHealth, _damagable.MaxHealth);
	}

    public void AddScrap(int amount) {
        scrapCount += amount; 
        Messenger.Broadcast<float>("onScrapMetalUpdate", scrapCount);
    }

    /// <summary>
    /// Nothing stops the balance going below zero. UpdateMothershipComponent compares the cost to
    /// scrapCount before calling this.
    /// </summary>
    public void RemoveScrap(float amount)
    {
        scrapCount -= amount;
        Messenger.Broadcast<float>("onScrapMetalUpdate", scrapCount);
    }

    public float GetScrap()
    {
        return scrapCount;
    }

	/// <summary>
	/// Indices below ports.Length go to that port. Any higher index is treated as an upgrade, with
	/// portType used as the index into portState.details, and only the cost of level 0 is checked
	/// against scrapCount.
	/// </summary>
	void UpdateMothershipComponent(int portIndex, int portType, int levelIndex) {

        if (portIndex < ports.Length) {

            ports[portIndex].OnUpdatePort(portType, levelIndex);
        } else {
            PortState.MinionTypeDetails upgradeDetails = portState.details[portType];

            if(upgradeDetails.levels[0].cost <= scrapCount) {

                // control should exist within the port
                if (upgradeDetails.index == (int)MothershipUpgradeTypes.REPAIR_20) {
                    // The repair heals 20 and charges only when health is below max; at full
                    // health it reports "Max Health!" and no scrap is spent.
                    if (_damagable.Health != _damagable.MaxHealth) {
                        RemoveScrap(upgradeDetails.levels[0].cost);
                        _damagable.OnHeal(20);
                        Messenger.Broadcast<PortState,bool> ("onPortLoadoutUpdate", portState, true);
                    } else {
                        Messenger.Broadcast<string>("UpgraderMessage", "Max Health!");
                    }
                }
            } else {
                Messenger.Broadcast<string>("UpgraderMessage", "Not enough scrap!");
            }
        }
	}

	/// <summary>
	/// Null ports are skipped. For DISABLED, the running WaitForDisable is stopped before a new one
	/// starts, so the three-second timer restarts instead of running twice.
	/// </summary>
	public void EnablePorts(bool enable, PortStatus state) {
        if (ports[0] != null) {
            ports[0].SetEnable(enable);
        }

        if (ports[1] != null) { 
            ports[1].SetEnable(enable);
        }

        if(ports[2] != null) { 
            ports[2].SetEnable(enable);
        }

		portStatus = state;

		if(state == PortStatus.DISABLED) {
			StopCoroutine("WaitForDisable");
			StartCoroutine("WaitForDisable", 3.0f);
		}
	}

	/// <summary>
	/// Re-enables the ports only if portStatus is still DISABLED after the wait, so any EnablePorts
	/// call made in between takes priority.
	/// </summary>
	IEnumerator WaitForDisable(float wait) {
        
        float elapsed = 0.0f;

        while(elapsed < wait) {
            elapsed += Time.deltaTime;
            yield return null;
        }

        //handle it if the player didn't touch it
        if (portStatus == PortStatus.DISABLED) {
            EnablePorts(true, PortStatus.ON);
        }
	}


    /// <summary>
    /// Reads the upgrade entry at the enum's index from BundleManager's list. Each level's title
    /// and description are copied, and its cost is parsed from its string form into a float.
    /// </summary>
    private PortState.MinionTypeDetails DetailsForUpgradeType(MothershipUpgradeTypes type) {

        IList upgrades = Singleton<BundleManager>.Instance.GetUpgrades(false);
        IDictionary upgradeDictionary = (IDictionary)upgrades[(int)type];
        IList levels = (IList)upgradeDictionary["levels"];

        PortState.MinionTypeDetails details = new PortState.MinionTypeDetails();
        details.index = (int)type;
        details.state = -1;
        details.title = upgradeDictionary["type"].ToString();
        details.upgradeType = PortState.MinionUpgradeType.SINGLE_USE;
        
        details.levels = new PortState.MinionTypeLevelDetail[levels.Count];

        for(int i = 0; i < levels.Count; i++) {

            IDictionary levelDict = (IDictionary)levels[i];

            details.levels[i].title = levelDict["title"].ToString();
            details.levels[i].description = levelDict["description"].ToString();

            object cost = levelDict["cost"];
            details.levels[i].cost = float.Parse(cost.ToString());
        }

        return details;
    }


    /// <summary>
    /// The upgrade dialog switches the ports off in WAITING state until OnHeroReady switches them
    /// back on.
    /// </summary>
    void OnUpgradeDialog(MissionManager.PostBattleMessage message)
    {
        EnablePorts(false, PortStatus.WAITING);
    }

    void OnHeroReady()
    {
        EnablePorts(true, PortStatus.ON);
    }

    /// <summary>
    /// Each subscription here is undone in OnDisable, so a disabled mothership ignores these
    /// messages and drags.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener<int, int, int>("UpdateShipComponent", UpdateMothershipComponent);
        Messenger.AddListener("OnMissionStart", OnMissionStart);
        Messenger.AddListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", OnUpgradeDialog);
        Messenger.AddListener("OnHeroReady", OnHeroReady);

        EasyTouch.On_Drag += MoveMe;
    }

    void OnDisable()
    {
        Messenger.RemoveListener<int, int, int>("UpdateShipComponent", UpdateMothershipComponent);
        Messenger.RemoveListener("OnMissionStart", OnMissionStart);
        Messenger.RemoveListener<MissionManager.PostBattleMessage>("OnUpgradeDialog", OnUpgradeDialog);
        Messenger.RemoveListener("OnHeroReady", OnHeroReady);
        EasyTouch.On_Drag -= MoveMe;
    }

    void OnDestroy() {
        _damagable.DamageCallback.Remove(OnDamage);
        _damagable.HealCallback.Remove(OnHeal);
    }
}
