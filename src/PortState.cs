/*
 * Holds a port's minion setup: an array of minion type details, each with per-level stats, plus
 * the index of the selected type. NewPortState fills the fields. The current-type getters use
 * selectedType, or entry 0 when selectedType is not below the array length, and read the level
 * indexed by that type's state.
 */
using UnityEngine;

public class PortState {
	public enum PortType{
		PORT=0,
		MOTHERSHIP
	};
	public enum MinionTypes{
		NORMAL_MINION=0,
		SPEED_MINION,
		SPLIT_MINION,
		SEEKER_MINION,
		TWOHIT_MINION,
		/// <summary>
		/// COUNT equals 5, the number of minion types listed before it.
		/// </summary>
		COUNT,
	};
	public enum MinionUpgradeType{
		LEVEL_MINION=0,
		SINGLE_USE,
		SINGLE_LEVEL
	};
	
	public int portIndex;
	public bool needUpdate;
	public MinionTypeDetails[] details;
	public PortType portType;
	public int selectedType=0;
	public float scrapCount;
	public struct MinionTypeLevelDetail{
		public string title;
		public string description;
		public float damage;
		public float speed;
		public float cost;
		public float life;
		public float reloadMultiplier;
		public int index;
	};
	public struct MinionTypeDetails{
		public int index;
		public string title;
		public string description;
		public int state;
		public MinionTypeLevelDetail[] levels;
		public MinionUpgradeType upgradeType;
	};
	
	public PortState()
	{
		
	}
	public static PortState NewPortState(int port, bool update, MinionTypeDetails[] details, int type)
	{
		PortState portState = new PortState();
		portState.portIndex=port;
		portState.needUpdate = update;
		portState.details = details;
		portState.selectedType = type;
		return portState;
	}
	public MinionTypeDetails GetCurrentTypeDetails()
	{
		int index = selectedType < details.Length ? selectedType : 0;
		return details[index];
	}
	/// <summary>
	/// Indexes details directly, without the fallback to entry 0.
	/// </summary>
	public MinionTypeDetails GetTypeDetailsByIndex(int index)
	{
		return details[index];
	}
	public MinionTypeLevelDetail GetCurrentLevelDetails()
	{
		int index = selectedType<details.Length ? selectedType : 0;
		// state is used as the level index. For example, with 5 details and selectedType 7, this
		// reads details[0].levels[details[0].state].
		return details[index].levels[details[index].state];
	}
}
