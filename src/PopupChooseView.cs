/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;

public class PopupChooseView : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
