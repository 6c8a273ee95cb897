using UnityEngine;

/// <summary>
/// The game's service component; SCharacterManager only holds a reference to it.
/// </summary>
public class Service : MonoBehaviour
{
}
