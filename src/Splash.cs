/*
 * Runs the splash scene. A black curtain opens, then three minions are sent toward the logo. Once
 * all three are gone, the text panel fades in, and after a pause a closing curtain loads the main
 * menu. onTap can start that exit at any time, and goingToMenu makes sure it starts only once.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour
{
    private MinionBaseVehicle _minion1, _minion2, _minion3;
    private GameObject logo;
    private UIPanel cwText;
    private bool fadeStarted = false;
    private bool goingToMenu = false;
    private CurtainHelper _curtainHelper;

    // Use this for initialization
    void Start ()
    {
        logo = GameObject.Find("logo");
        cwText = GameObject.Find("LabelPanel").GetComponent<UIPanel>();
        _minion1 = GameObject.Find("minion1").GetComponent<MinionBaseVehicle>();
        _minion2 = GameObject.Find("minion2").GetComponent<MinionBaseVehicle>();
        _minion3 = GameObject.Find("minion3").GetComponent<MinionBaseVehicle>();

        _curtainHelper = GetComponentInChildren<CurtainHelper>();
        // kickoffAnimation is passed as the callback for the one-second curtain opening.
        _curtainHelper.AnimateCurtain(true, Color.black, Color.clear, 1.0f, kickoffAnimation);
    }

    void kickoffAnimation()
    {
        foreach(MinionBaseVehicle vehicle in new MinionBaseVehicle[] {_minion1, _minion2, _minion3})
        {
            Path2 path = new Path2();
            Vector3 start = vehicle.transform.position;
            Vector3 end = logo.transform.position;
			// Keeps each minion's own depth so that only x and y move toward the logo.
			end.z = start.z;
            path.AddPoint(new TimestampPoint(start, Time.time));
            // The end point is stamped 10000 seconds after the start.
            path.AddPoint(new TimestampPoint(end, Time.time + 10000));
            vehicle.SetPath(path);
        }
    }

    void Update()
    {
        // Unity's == null is also true for destroyed objects, so this fires after all three
        // minions are destroyed. fadeStarted stops it from starting again on later frames.
        if(null == _minion1 && null == _minion2 && null == _minion3 && !fadeStarted)
        {
            StartCoroutine(fade());
            fadeStarted = true;
        }
    }

    IEnumerator fade()
    {
        float duration = 1.0f;
        float elapsed = 0.0f;


        // The sequence runs as a 1 s wait, a 1 s fade of the panel alpha from 0 to 1, and another
        // 1 s wait.
        yield return new WaitForSeconds(1f);
        
        while(elapsed < duration)
        {
            cwText.alpha = Mathf.Lerp(0.0f, 1.0f, (elapsed / duration));
            elapsed += Time.deltaTime;
            
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        if(!goingToMenu)
            onTap ();
    }

    public void onTap()
    {
        // Repeated taps, or the fade finishing after a tap, start only one curtain close.
        if(!goingToMenu)
        {
            _curtainHelper.AnimateCurtain(false, Color.clear, Color.black, 1.0f, Menu);
            goingToMenu = true;
        }
    }

    //This can be called directly instead of using corotines for our transitions
    private void Menu()
    {
        Application.LoadLevel("MainMenu");
    }
}
