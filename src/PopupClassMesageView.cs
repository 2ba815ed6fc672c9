using UnityEngine;

/// <summary>
/// Does no work for the message popup.
/// </summary>
public class PopupClassMesageView : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
