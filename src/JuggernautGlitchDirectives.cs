using UnityEngine;

/// <summary>
/// These empty methods replace the parent's Start and FixedUpdate-free Update, so arms and laser
/// are not looked up here.
/// </summary>
public class JuggernautGlitchDirectives : JuggernautHeroDirectives
{
    void Start()
    {

    }

    void Update()
    {
    }
}
