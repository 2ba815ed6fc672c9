using UnityEngine;

/// <summary>
/// Holds no data for the message popup.
/// </summary>
public class PopupClassMesageModel : MonoBehaviour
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
