using UnityEngine;

/// <summary>
/// Base of the components on pooled prefabs: BMPool hands their objects out and takes them back.
/// </summary>
public class BMRecycler : MonoBehaviour
{
}
