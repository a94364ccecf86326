using UnityEngine;

/// <summary>
/// These empty methods replace the parent's Start and FixedUpdate, so arms and laser are neither
/// looked up nor fired here.
/// </summary>
public class JuggernautGlitchDirectives : JuggernautHeroDirectives
{
    void Start()
    {

    }

    void FixedUpdate()
    {
    }
}
