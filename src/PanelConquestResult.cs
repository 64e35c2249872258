using UnityEngine;

/// <summary>
/// The conquest result window the map keeps a slot for.
/// </summary>
public class PanelConquestResult : MonoBehaviour
{
}
