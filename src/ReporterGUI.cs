/*
 * Forwards each OnGUI pass to the Reporter on the same GameObject, which is fetched once in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
    Reporter reporter;

    void Awake()
    {
        reporter = this.gameObject.GetComponent<Reporter>();
    }

    void OnGUI()
    {
        reporter.OnGUIDraw();
    }
}
