/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class PopupCommentLevelModel : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
