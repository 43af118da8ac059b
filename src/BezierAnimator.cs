using UnityEngine;

/// <summary>
/// Moves a point along a Bezier curve over a duration. Its owner calls Update each frame; time
/// runs from 0 and stops at 1, where the point rests on the curve's end.
/// </summary>
public class BezierAnimator
{
    public Bezier bezier = new Bezier();
    public Vector3 deltaPosition;
    public float time;

    private float m_duration;

    public void SetParms(Vector3 startPos, Vector3 spdPos, Vector3 spdPos2, Vector3 endPos, float duration)
    {
        bezier.SetBezier(startPos, spdPos, spdPos2, endPos);
        m_duration = duration;
        time = 0f;
        deltaPosition = startPos;
    }

    public void SetParms(Vector3[] pos_v3s, float duration)
    {
        SetParms(pos_v3s[0], pos_v3s[1], pos_v3s[2], pos_v3s[3], duration);
    }

    public void Update()
    {
        if (m_duration > 0f)
        {
            time = Mathf.Min(1f, time + Time.deltaTime / m_duration);
        }
        else
        {
            time = 1f;
        }
        deltaPosition = bezier.GetPoint(time);
    }
}
