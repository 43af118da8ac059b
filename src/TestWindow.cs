/*
 * Lays out copies of a template sprite on an ellipse and turns the ring one slot for each left or
 * right button press. On activation it builds four copies and computes one position per slot,
 * which getPosition also records in location, then sets the copies' sibling order. A click queues
 * a direction, doEvent takes the head of the queue, and MYButtonEvent rotates the Sprites array.
 * Move then places each sprite at the recorded position of its new slot and starts the next queued
 * click.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class TestWindow : SingletonWindow<TestWindow>
{

    GameObject sp;
    GameObject content;
    GameObject btn_right;
    GameObject btn_left;
    public Transform sunrise;
    public Transform sunset;
    GameObject[] Sprites ;
    Transform centerPoint;
    float angle;
    float firstangle;
    /// <summary>
    /// Number of slots in the first half of the ring: half the sprite count rounded up, so 4 gives
    /// 2 and 5 gives 3.
    /// </summary>
    private int size;
    public float m_moveTowardsValue = 1.0f;
    public int m_lineNum = 10;
    bool isruningone= false;

    Vector3 mStart = Vector3.zero;
    Vector3 mEnd = Vector3.zero;

    public enum MYDirection
    {
        LEFT,
        RIGHT
    }

    float anglecheap = 90;
    /// <summary>
    /// Positions in the order getPosition made them, which is slot order, so location[i] is slot
    /// i's position. It is never cleared, so later activations append after the first layout, and
    /// Move keeps reading the first n entries.
    /// </summary>
    List<Vector3> location = new List<Vector3>();
    /// <summary>
    /// Radii of the ellipse in getPosition: r scales y and R scales x.
    /// </summary>
    float r = 150;
    float R = 250;
    List<MYDirection> m_eventList = new List<MYDirection>();


    public TestWindow()
        : base(WindowDef.LayerType.Panel1)
    {

    }
    public override string Bundle
    {
        get
        {
            return "TestWindow";
        }
    }


    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();
        sp = Find("AnchorCenter/sp");
        content = Find("AnchorCenter");
        btn_right = Find("AnchorCenter/btn_right");
        btn_left = Find("AnchorCenter/btn_left");

        Register(btn_left).onClick = OnClickLeft;
        Register(btn_right).onClick = OnClickRight;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // Destroys copies from an earlier activation before building new ones.
            if (Sprites != null)
            {
                for (int i = 0; i < Sprites.Length; i++)
                {
                    if (Sprites[i] != null)
                        GameObject.Destroy(Sprites[i]);
                }
            }
            Sprites = new GameObject[4];

            for (int i = 0; i < Sprites.Length; i++)
            {
                Sprites[i] = Utils.Instantiate(sp, content.transform);
                Sprites[i].SetActive(true);
                Sprites[i].name = string.Format("sp_{0}", i + 1);
                // The first three copies get numbered sprite names and the fourth the star sprite.
                if (i <= 2)
                {
                    Sprites[i].GetComponent<UISprite>().spriteName = string.Format("btn-dunzi00{0}", i + 1);
                }
                else
                {
                    Sprites[i].GetComponent<UISprite>().spriteName = string.Format("ico-star001");
                }
            }
            // Hides the template so only the copies show.
            sp.SetActive(false);
          
            if(Sprites.Length%2 == 0)     
            {
                size = Sprites.Length / 2;
            }
            else
            {
                size = (Sprites.Length + 1) / 2;
            }
            makespriteSort();
            ResetDeep();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    void makespriteSort()
    {
        Vector3 centerPosition = Vector3.zero;
        // Angles start at firstangle (0 unless set) and step by anglecheap (90). For four sprites,
        // slot 0 at 0° is (250,0), slot 1 at 90° is (0,150), slot 2 at -90° is (0,-150), and the
        // last slot at -180° is (-250,0).
        angle = firstangle;
      
                if (Sprites.Length % 2 == 0)
                {
                    for (int i = 0; i < size; i++)
                    {
                        Sprites[i].transform.localPosition = getPosition(angle, centerPosition);
                        angle += anglecheap;
                    }
                    angle = firstangle - anglecheap;
                    for (int j = size; j < Sprites.Length-1; j++)
                    {
                        Sprites[j].transform.localPosition = getPosition(angle, centerPosition);
                        angle -= anglecheap;
                    }
                    // With an even count the last slot sits opposite the start angle.
                    Sprites[Sprites.Length-1].transform.localPosition = getPosition(firstangle-180, centerPosition);
                }
                else
                {
                    for (int i = 0; i < size; i++)
                    {
                        Sprites[i].transform.localPosition = getPosition(angle, centerPosition);
                        angle += anglecheap;
                    }
                    angle = firstangle - anglecheap;
                    for (int j = size; j < Sprites.Length; j++)
                    {
                        Sprites[j].transform.localPosition = getPosition(angle, centerPosition);
                        angle -= anglecheap;
                    }
                }
                 for(int i = 0;i<location.Count;i++)
                 {
                     Logger.Debug("postion.x = " + location[i].x + " postion.y = " + location[i].y );
                 }

    }

    /// <summary>
    /// Converts degrees to radians and uses R on x and r on y, so 90° gives (0,150) around a zero
    /// centre; each result is also appended to location.
    /// </summary>
    Vector3 getPosition(float _angle,Vector3 _centerposition)
    {
        float d = _angle / 180 * Mathf.PI;
        float cosA = Mathf.Cos(d);
        float sinA = Mathf.Sin(d);
        float posX = _centerposition.x + R * cosA;
        float posY = _centerposition.y + r * sinA;
        Vector3 position = new Vector3(posX, posY, 0);
        location.Add(position);
        return position;
    }



    /// <summary>
    /// Sets sibling indexes within content: the first half is ordered from slot size-1 down to 0,
    /// then the second half, from the last slot down to size, is moved in front of it. For four
    /// sprites the children end up ordered slot 3, 2, 1, 0 ahead of content's other children.
    /// </summary>
    void ResetDeep()
    {
        int deep = 0;
        for (int i = size - 1; i >= 0; i--)
        {
            Sprites[i].GetComponent<Transform>().SetSiblingIndex(deep);
            deep++;
        }
        deep = 0;
        for (int i = Sprites.Length - 1; i >= size; i--)
        {
            Sprites[i].GetComponent<Transform>().SetSiblingIndex(deep);
            deep++;
        }
    }

    void OnClickLeft(GameObject go)
    {
        Logger.Debug("OnClickLeft");
                // Clicks are queued, so a press that arrives while a rotation runs is handled
                // after it.
                m_eventList.Add(MYDirection.LEFT);
                doEvent();
    }

    void OnClickRight(GameObject go)
    {
        Logger.Debug("OnClickRight");
                m_eventList.Add(MYDirection.RIGHT);
                doEvent();
    }

    public void doEvent()
    {
        // isruningone keeps a second rotation from starting before Move has finished the current
        // one.
        if (isruningone)
            return;

        if (m_eventList.Count <= 0)
            return;
        isruningone = true;

        MYButtonEvent(m_eventList[0]);
    }

    void MYButtonEvent(MYDirection _direction)
    {
        // Example with sprites A,B,C,D in slots 0-3: left gives B,D,A,C, so A moves from the right
        // slot to the bottom one and every sprite moves one slot round the ring.
        if (_direction == MYDirection.LEFT)
        {
            GameObject tempSp = Sprites[0];
            if (size <= 0) return;
            for (int i = 0; i < size - 1; i++)
            {
                Sprites[i] = Sprites[i + 1];
            }
            Sprites[size - 1] = Sprites[Sprites.Length - 1];
            for (int j = Sprites.Length - 1; j > size; j--)
            {
                Sprites[j] = Sprites[j - 1];
            }
            Sprites[size] = tempSp;
            Move(MYDirection.LEFT);
        }
        else if (_direction == MYDirection.RIGHT)
        {
            // Reverses the left turn: A,B,C,D becomes C,A,D,B.
            GameObject tempSp = Sprites[size];
            if (size <= 0) return;
            for (int i = size; i < Sprites.Length - 1; i++)
            {
                Sprites[i] = Sprites[i + 1];
            }
            Sprites[Sprites.Length - 1] = Sprites[size - 1];
           
            for (int j = size-1; j > 0; j--)
            {
                Sprites[j] = Sprites[j - 1];
            }
            Sprites[0] = tempSp;
            Move(MYDirection.RIGHT);
        }

    }
    void Move(MYDirection _direction)
    {
        int n = Sprites.Length;
        // Positions jump at once, with no tween.
        for (int i = 0; i < n; i++)
        {
            Sprites[i].transform.localPosition = location[i];
        }
        ResetDeep();
        isruningone = false;
        // The finished event is removed only after the move, then doEvent starts the next one, so
        // all queued clicks run in order within this call chain.
        m_eventList.RemoveAt(0);
        doEvent();
    }
}
