/*
 * Opens the main screen through the UI manager as soon as this object awakes.
 */
using AssemblyCSharp.Assets.MVC;
using UnityEngine;

public class MainInit : MonoBehaviour
{
    private void Awake()
    {
        UIManager.Instance.OpenUI(UIType.Main);
    }
}
