using UnityEngine;

/// <summary>
/// Sits on the mix prefab and holds its categories, indexed by AudioManager.AudioType.
/// </summary>
public class AudioMix : MonoBehaviour
{
    public AudioCategory[] AudioCategories;
}
