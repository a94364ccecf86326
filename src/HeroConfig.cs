using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// One hero of an encounter: its name, id, "ACTION | wait" directives, and the hero's dictionary
/// from the encounter file. Numbers may come as numbers or as strings; a missing key reads as null,
/// 0 or false.
/// </summary>
public class HeroConfig {

	public string heroName;
	public string heroId;
	public string[] directives;

	private IDictionary _hero;

	public HeroConfig(string[] directives, IDictionary hero, string name) {
		this.directives = directives;
		_hero = hero;
		heroName = name;
	}

	public string GetHeroId() {
		return heroId;
	}

	private object Get(string key) {
		return _hero != null && _hero.Contains(key) ? _hero[key] : null;
	}

	public string getString(string key) {
		object value = Get(key);
		return value != null ? value.ToString() : null;
	}

	public float getFloat(string key) {
		object value = Get(key);
		return value != null ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : 0.0f;
	}

	public int getInt(string key) {
		return (int)getFloat(key);
	}

	/// <summary>
	/// true/false as a bool or a string, or a number that is not 0.
	/// </summary>
	public bool getBool(string key) {
		object value = Get(key);
		bool result;
		if (value == null) {
			return false;
		} else if (value is bool) {
			return (bool)value;
		} else if (bool.TryParse(value.ToString(), out result)) {
			return result;
		}
		return getFloat(key) != 0.0f;
	}
}
