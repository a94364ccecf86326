// The host's encounter level (the battle). Not built yet: a placeholder.
using System;

public static partial class Levels
{
	static void EncounterLevel()
	{
		Console.WriteLine("(the encounter level is not built yet; encounter " + Singleton<MissionDetails>.Instance.GetEncounterId() + ")");
	}
}
