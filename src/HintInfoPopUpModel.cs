/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintInfoPopUpModel : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
