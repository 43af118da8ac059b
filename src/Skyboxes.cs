/*
 * Holds a scene-wide Skyboxes instance, set in Awake, and switches which child skybox is shown by
 * name.
 */
using UnityEngine;

public class Skyboxes : MonoBehaviour 
{
    public static Skyboxes Instance;

    /// <summary>
    /// 天空盒缓存
    /// </summary>
    public Transform cachedTr;
    public Transform[] skyboxes;


    void Awake() 
    {
        Instance = this;    
    }

    void Start()
    {

    }


    private string m_curSkybox = string.Empty;

    public void ActiveSkybox(string name)
    {
        // A repeated name is ignored. An unknown name hides every skybox but is still recorded,
        // and every entry sharing the name is activated.
        if (m_curSkybox == name) return;

        for (int i = 0; i < skyboxes.Length; i ++) {
            if (skyboxes[i].name == name) {
                skyboxes[i].gameObject.SetActive(true);
            }
            else if (skyboxes[i].gameObject.activeSelf) {
                skyboxes[i].gameObject.SetActive(false);
            }
        }
        m_curSkybox = name;
    }
}
