using UnityEngine;

public class SplitShooter : MonoBehaviour 
{
	public GameObject splitPrefab;
	
	private GameObject shooterTop;
	private GameObject shooterBottom;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
