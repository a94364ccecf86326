/*
 * Draws three Vectrosity lines from the port labels to rootNode that grow in over drawTime seconds
 * when shown. OnPortChange highlights the chosen line and label. The sprite is tinted by
 * mothership health received through a Messenger event. OnShow must run before the lines exist for
 * the other methods.
 */
using UnityEngine;
using Vectrosity;

public class UpgradeWireframe : MonoBehaviour
{

    [SerializeField]
    private Material m_LineMaterial;

    public Transform rootNode;
    public Transform[] ports = new Transform[3];
    public UILabel[] portLabels;

    private float drawTime = .5F;
    /// <summary>
    /// Reset to 0 by both OnShow and OnHide, so this starting value only matters before either is
    /// called.
    /// </summary>
    private float drawElapsed = .4F;
    VectorLine[] lines;
    bool draw = false;
    UISprite _wireframeSprite;


    void Awake()
    {
        _wireframeSprite = GetComponent<UISprite>();
    }

    // Use this for initialization
    void Start()
    {
        Messenger.AddListener<float, float>("OnMothershipHealthChange", SetMothershipHealth);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<float, float>("OnMothershipHealthChange", SetMothershipHealth);
    }

    /// <summary>
    /// Lines are created on the first show and reused afterwards. Resetting drawElapsed makes them
    /// grow from the label again.
    /// </summary>
    public void OnShow()
    {
        if (lines == null)
        {
            lines = new VectorLine[3];
        }

        for (int i = 0; i < 3; i++)
        {
            DrawConnectionForPort(i);
        }

        drawElapsed = 0;
        draw = true;
        // Draws once immediately so the first frame shows the lines without waiting for Update.
        UpdateLines();
    }

    public void OnHide()
    {
        if(lines == null)
        {
            return;
        }

        foreach (VectorLine line in lines)
        {
            line.active = false;
        }

        // Redrawing with elapsed 0 collapses every line to zero length at its label.
        drawElapsed = 0;
        draw = false;
        UpdateLines();
    }

    void Update()
    {
        if (draw)
        {
            // Keeps running after drawTime. Vector3.Lerp clamps t to 1, so the lines stay at full
            // length.
            UpdateLines();
            drawElapsed += Time.deltaTime;
        }
    }

    void UpdateLines()
    {
        for (int i = 0; i < 3; i++)
        {
            // Subtracting -0.5 on z adds 0.5, so a label at z 0 gives a point at z 0.5.
            Vector3 point1 = portLabels[i].transform.position - new Vector3(0.0f, 0.0f, -.5f);
            Vector3 point2 = rootNode.position - new Vector3(0.0f, 0.0f, -.5f);

            // With drawElapsed 0.25 and drawTime 0.5, the line reaches halfway to rootNode.
            lines[i].points3 = new Vector3[] { point1, Vector3.Lerp(point1, point2, drawElapsed / drawTime) };
            lines[i].Draw3D();
        }
    }

    Vector3[] makePoints(Transform port)
    {
        Vector3[] points = new Vector3[2];
        points[0] = port.position;
        points[1] = rootNode.position;

        return points;
    }

    void DrawConnectionForPort(int portIndex)
    {
        VectorLine line = lines[portIndex];
        if (line == null)
        {
            // Starts with two zero points; UpdateLines fills in the real positions.
            line = new VectorLine("wireframe_connector_guide", new Vector3[] { Vector3.zero, Vector3.zero }, m_LineMaterial, 3f, LineType.Continuous);
            line.Draw3D();

            line.vectorObject.transform.localPosition = Vector3.zero;
            line.vectorObject.transform.parent = transform.parent;
            line.vectorObject.layer = LayerMask.NameToLayer("UILayer");

            lines[portIndex] = line;
        }
        line.active = true;
    }

    public void OnPortChange(int index)
    {
        if (lines == null)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // The selected port goes green and the others gray, with labels green or black. An
            // index outside 0 to 2 leaves them all unselected.
            lines[i].SetColor((i == index ? Color.green : Color.gray));
            portLabels[i].effectColor = (i == index ? Color.green : Color.black);
        }
    }

    public void SetMothershipHealth(float currentHealth, float maxHealth)
    {
        if (_wireframeSprite == null)
        {
            return;
        }

        // Reads currentHealth as a fraction. For example, 0.6 gives ceil(2.4)−1 = 2 (yellow), 0.25
        // gives 0 (red), 0 is clamped to 0 (red), and anything above 0.75 is green.
        int colorIndex = Mathf.Max(Mathf.CeilToInt(currentHealth * 4) - 1, 0);

        if (colorIndex == 0)
        {
            _wireframeSprite.color = Color.red;
        }
        else if (colorIndex == 1)
        {
            _wireframeSprite.color = new Color(1f, 150f/255f, 0f);
        }
        else if (colorIndex == 2)
        {
            _wireframeSprite.color = Color.yellow;
        }
        else
        {
            _wireframeSprite.color = Color.green;
        }
    }

}
