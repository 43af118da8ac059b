/*
 * Evaluates a cubic Bezier curve. SetBezier stores four control points, and GetPoint blends them
 * with the cubic Bernstein weights, giving the start point at t 0 and the end point at t 1.
 */
using UnityEngine;

/// <summary>
/// A cubic Bezier curve through four control points.
/// </summary>
public class Bezier
{
    private Vector3 m_p0;
    private Vector3 m_p1;
    private Vector3 m_p2;
    private Vector3 m_p3;

    public void SetBezier(Vector3 start, Vector3 tempEnd, Vector3 tempEnd2, Vector3 end)
    {
        m_p0 = start;
        m_p1 = tempEnd;
        m_p2 = tempEnd2;
        m_p3 = end;
    }

    public Vector3 GetPoint(float t)
    {
        float u = 1f - t;
        return m_p0 * (u * u * u) + m_p1 * (3f * u * u * t) + m_p2 * (3f * u * t * t) + m_p3 * (t * t * t);
    }
}
