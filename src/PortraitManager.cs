/*
 * Builds an NGUI atlas at runtime from the image files in a folder and keeps a reference to it.
 * BuildPortraitAtlas, run as a coroutine, loads each file in the directory into a texture and
 * packs them into one texture. It then gives the atlas a new material holding that texture and
 * rebuilds its sprite list from the packed rectangles. GetAtlas returns the stored atlas, and
 * loads the prefab's component from Resources only while none is stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
 
public class PortraitManager
{
	private UIAtlas _portraitAtlas;
	private Texture2D _atlasTexture;
	
    private List<Texture2D> textures = new List<Texture2D>();
	
	public PortraitManager()
	{
		
	}
	
	public UIAtlas GetAtlas()
	{
		if(_portraitAtlas == null)
		{
			GameObject prefabAtlas =  (GameObject)Resources.Load("Atlases/PortraitAtlas", typeof(GameObject));
			// Before any build, this is the prefab's UIAtlas rather than a scene instance.
			_portraitAtlas = prefabAtlas.GetComponent<UIAtlas>();
		}
		return _portraitAtlas;
	}
	
	
	public IEnumerator BuildPortraitAtlas(string path) 
	{ 
        textures.Clear();
		GameObject prefabAtlas =  (GameObject)Resources.Load("Atlases/PortraitAtlas", typeof(GameObject)); 
		prefabAtlas.gameObject.name = "PortraitAtlas";
		// Reuses an existing scene object named PortraitAtlas, so repeated builds share one
		// instance.
		GameObject paInstance = GameObject.Find("PortraitAtlas");
		if(paInstance == null) 
		{ 
			paInstance = (GameObject)MonoBehaviour.Instantiate(prefabAtlas); 
			paInstance.name = "PortraitAtlas";
		} 
		_portraitAtlas = paInstance.GetComponent<UIAtlas>(); 
		// The atlas survives scene loads.
		MonoBehaviour.DontDestroyOnLoad(_portraitAtlas.gameObject);
		_atlasTexture = new Texture2D(1024, 1024); 
		
		
		List<string> names = new List<string>();
		DirectoryInfo info = new DirectoryInfo(path);
		foreach(FileInfo file in info.GetFiles())
		{
			// A 1x1 placeholder, resized by LoadImageIntoTexture to the image's size.
			Texture2D texture = new Texture2D(1, 1); 
			WWW www = new WWW("file://" + file.FullName); 
			// Polls once per frame until the file has been read.
			while(!www.isDone) 
				yield return null; 
			www.LoadImageIntoTexture(texture);
			textures.Add(texture);
			
			// names stays parallel to textures, so index i matches coordinates[i].
			names.Add(file.Name);
		}
		
		 // set textures to packer, it generates the atlas
        Rect[] coordinates = _atlasTexture.PackTextures(textures.ToArray(), 1);
		
		Material material = new Material(Shader.Find("Unlit/Transparent Desaturated"));
        material.SetTexture("_MainTex", _atlasTexture);
        _portraitAtlas.spriteMaterial = material;
		// Sprites of an earlier build point into the texture just replaced.
		_portraitAtlas.spriteList.Clear();
		
		// Index i ties each rect to textures[i] and names[i]. A texture whose packed width differs
		// from its source width, as when packing scales it down, gets no sprite.
		for(int i = 0; i < coordinates.Length; i++)
		{
		    // convert uv to pixels
		    Rect rect = NGUIMath.ConvertToPixels(coordinates[i], _atlasTexture.width, _atlasTexture.height, true);		
		
		    // avoid packed items
		    if(Mathf.RoundToInt(rect.width) != textures[i].width)
			   continue;
		
		    // if everything is ok, we generate sprite data and add it to atlas sprite list
			UISpriteData sprite = new UISpriteData();
			// The sprite name is the file name with ".png" removed.
			sprite.name = names[i].Replace(".png",string.Empty);
			sprite.x = Mathf.RoundToInt(rect.x);
			sprite.y = Mathf.RoundToInt(rect.y);
			sprite.width = Mathf.RoundToInt(rect.width);
			sprite.height = Mathf.RoundToInt(rect.height);
			_portraitAtlas.spriteList.Add(sprite);
		}
		_portraitAtlas.MarkAsChanged();
		Debug.Log("Everything completed without error");
	}
}
