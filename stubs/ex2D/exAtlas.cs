// Stand-in for the ex2D sprite add-on's atlas: named sprite elements with their sizes, no pixels.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : Object {
	public class Element {
		public string name;
		public int width, height;
	}

	public List<Element> elements = new List<Element>();

	// Host hook: adds a sprite element and returns its index.
	public int AddElement(string name, int width, int height) {
		elements.Add(new Element { name = name, width = width, height = height });
		return elements.Count - 1;
	}

	// -1 when the atlas holds no element of that name.
	public int GetIndexByName(string name) {
		return elements.FindIndex(e => e.name == name);
	}
}
