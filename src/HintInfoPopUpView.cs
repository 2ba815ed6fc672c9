/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class HintInfoPopUpView : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
