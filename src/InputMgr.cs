/*
 * Polls Unity input each frame and reports it through two callbacks: status flags for each
 * registered key, and a four-way direction taken from a left-button drag or from WASD and arrow
 * keys. Update runs key polling, drag detection and key direction in that order, and the last two
 * share m_activeInput and m_directionType. A detected direction clears m_activeInput, and
 * KeyDirectionHandle then resets the direction to None in the same frame, so each drag or
 * direction key press is reported once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputMgr : Singleton<InputMgr>
{
    /// <summary>
    /// Flags combine within a frame: on the frame a key goes down, Down (2) and Press (4) are both
    /// set, giving 6.
    /// </summary>
    public enum KeyStatus
    {
        None = 0,
        Up = 1 << 0,
        Down = 1 << 1,
        Press = 1 << 2,
    }

    public enum DirectionTypes
    {
        None,
        Left,
        Right,
        Up,
        Down,
    }

    class KeyInfo
    {
        public KeyCode code;
        public KeyStatus status;

        public KeyInfo(KeyCode c)
        {
            code = c;
        }
    }

    Vector3 m_currentPos = Vector3.zero;
    /// <summary>
    /// Arms direction detection; set by a new mouse press or any key press, cleared once a
    /// direction is chosen or the button is released.
    /// </summary>
    bool m_activeInput;

    List<KeyInfo> m_keyInfos = new List<KeyInfo>();
    DirectionTypes m_directionType;

    Action<KeyCode, KeyStatus> m_OnKeyEvent;
    /// <summary>
    /// Receives directions from both drags and keys; SetKeyEvent and SetTouchEvent replace the
    /// previous handler rather than adding one.
    /// </summary>
    Action<DirectionTypes> m_OnTouchEvent;


    public void Update()
    {
        KeyHanele();
        TouchDirectionHandle();
        KeyDirectionHandle();
    }

    public void RegisterKeys(params KeyCode[] keys)
    {
        // Codes already registered are skipped, so each code appears at most once in m_keyInfos.
        for (int i = 0; i < keys.Length; i++)
        {
            int result = m_keyInfos.FindIndex(ki => { return ki.code == keys[i]; });
            if (result < 0)
            {
                m_keyInfos.Add(new KeyInfo(keys[i]));
            }
        }
    }

    public void UnregisterKeys(params KeyCode[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            m_keyInfos.RemoveAll(ki => { return ki.code == keys[i]; });
        }
    }

    public void ClearKeys()
    {
        m_keyInfos.Clear();
    }

    public void SetKeyEvent(Action<KeyCode, KeyStatus> handle)
    {
        m_OnKeyEvent = handle;
    }

    public void SetTouchEvent(Action<DirectionTypes> handle)
    {
        m_OnTouchEvent = handle;
    }

    private void KeyHanele()
    {
        for (int i = 0; i < m_keyInfos.Count; i++)
        {
            KeyInfo ki = m_keyInfos[i];
            // Status is rebuilt from None every frame and the handler runs only when a flag is
            // set, so a held key reports Press every frame.
            ki.status = KeyStatus.None;
            if (Input.GetKeyUp(ki.code))
            {
                ki.status |= KeyStatus.Up;
            }
            if (Input.GetKeyDown(ki.code))
            {
                ki.status |= KeyStatus.Down;
            }
            if (Input.GetKey(ki.code))
            {
                ki.status |= KeyStatus.Press;
            }
            if (ki.status != KeyStatus.None && m_OnKeyEvent != null)
            {
                m_OnKeyEvent(ki.code,ki.status);
            }
        }
    }

    private void TouchDirectionHandle()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_currentPos = Input.mousePosition;
            m_activeInput = true;
        }

        // Runs only while the button is held and detection is armed; once a direction is chosen,
        // further movement is ignored until a new press re-arms it.
        if (Input.GetMouseButton(0) && m_activeInput)
        {
            //计算角度
            float angle = GetAngle(m_currentPos, Input.mousePosition);

            // Horizontal movement is checked first; a drag qualifies only once one axis moves more
            // than 20 pixels from the press point.
            if (Input.mousePosition.x - m_currentPos.x > 20f)
            {
                if (angle < 45 && angle > -45)
                {
                    m_directionType = DirectionTypes.Right;
                    m_activeInput = false;
                }
                else if (angle >= 45)
                {
                    m_directionType = DirectionTypes.Up;
                    m_activeInput = false;
                }

                else if (angle <= -45)
                {
                    m_directionType = DirectionTypes.Down;
                    m_activeInput = false;
                }
            }
            else if (Input.mousePosition.x - m_currentPos.x < -20f)
            {
                if (angle < 45f && angle > -45)
                {
                    m_directionType = DirectionTypes.Left;
                    m_activeInput = false;
                }
                else if (angle >= 45)
                {
                    m_directionType = DirectionTypes.Down;
                    m_activeInput = false;
                }
                else if (angle <= -45)
                {
                    m_directionType = DirectionTypes.Up;
                    m_activeInput = false;
                }
            }
            else if (Input.mousePosition.y - m_currentPos.y > 20f)
            {
                // Reached only when dx is within 20 pixels; dx 10 and dy 25 give tan 2.5, about 68
                // degrees, so Up, while dx exactly 0 gives an infinite tangent and 90 degrees.
                if (Input.mousePosition.x - m_currentPos.x >= 0)
                {
                    if (angle > 45 && angle <= 90f)
                    {
                        m_directionType = DirectionTypes.Up;
                        m_activeInput = false;
                    }
                    else if (angle <= 45)
                    {
                        m_directionType = DirectionTypes.Right;
                        m_activeInput = false;
                    }
                }
                else
                {
                    if (angle < -45 && angle >= -90f)
                    {
                        m_directionType = DirectionTypes.Up;
                        m_activeInput = false;
                    }
                    else if (angle >= -45)
                    {
                        m_directionType = DirectionTypes.Left;
                        m_activeInput = false;
                    }
                }
            }
            else if (Input.mousePosition.y - m_currentPos.y < -20f)
            {
                if (Input.mousePosition.x - m_currentPos.x >= 0)
                {
                    if (angle < -45 && angle >= -90)
                    {
                        m_directionType = DirectionTypes.Down;
                        m_activeInput = false;
                    }
                    else if (angle >= -45)
                    {
                        m_directionType = DirectionTypes.Right;
                        m_activeInput = false;
                    }
                }
                else
                {
                    if (angle > 45 && angle <= 90)
                    {
                        m_directionType = DirectionTypes.Down;
                        m_activeInput = false;
                    }
                    else if (angle <= 45)
                    {
                        m_directionType = DirectionTypes.Left;
                        m_activeInput = false;
                    }
                }
            }

            if (m_directionType != DirectionTypes.None && m_OnTouchEvent != null)
            {
                m_OnTouchEvent(m_directionType);
            }
        }

        // Releasing the button ends the drag and discards any chosen direction.
        if (Input.GetMouseButtonUp(0))
        {
            m_currentPos = Vector3.zero;
            m_directionType = DirectionTypes.None;
            m_activeInput = false;
        }
    }

    private void KeyDirectionHandle()
    {
        // Any key or mouse button press arms detection, even a non-direction key, and it stays
        // armed until a direction is chosen or the left button is released.
        if (Input.anyKeyDown)
        {
            m_activeInput = true;
        }
        if (m_activeInput)
        {
            // When several direction keys go down in one frame, Left wins, then Right, Up and
            // Down.
            if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                m_directionType = DirectionTypes.Left;
                m_activeInput = false;
            }
            else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
            {
                m_directionType = DirectionTypes.Right;
                m_activeInput = false;
            }
            else if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                m_directionType = DirectionTypes.Up;
                m_activeInput = false;
            }
            else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                m_directionType = DirectionTypes.Down;
                m_activeInput = false;
            }

            if (m_directionType != DirectionTypes.None && m_OnTouchEvent != null)
            {
                m_OnTouchEvent(m_directionType);
            }
        }
        else
        {
            m_directionType = DirectionTypes.None;
        }
    }

    private float GetAngle(Vector3 form, Vector3 to)
    {
        // Places the corner point on the start row under the target, so a is the vertical and o
        // the horizontal offset, and the result is atan(dy/dx), which callers compare as degrees
        // between -90 and 90.
        Vector3 end = Vector3.zero;
        end.x = to.x;
        end.y = form.y;
        float a = to.y - end.y;
        float o = end.x - form.x;
        float tan = a / o;
        float angle = Utils.ToDegree(Mathf.Atan(tan));

        return angle;
    }
}
