using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logs a fixed message on Start; Update does nothing.
/// </summary>
public class Test : MonoBehaviour {
    public Image m_Image;
	// Use this for initialization
	void Start () {
        Transform trans = m_Image.transform;
        Debug.Log("Afasdfas");	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
