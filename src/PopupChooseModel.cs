/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;

public class PopupChooseModel : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
