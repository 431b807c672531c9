/*
 * Opens the prefab at PrefabPath as a window on UILayer whenever OpenWindow is called.
 */
using UnityEngine;
using Hail.UI;

namespace Melreno.UI
{
public class OpenWindowComponent : MonoBehaviour
{
    public string PrefabPath;
    public UILayer UILayer;
    public void OpenWindow()
    {
        WindowsManager.Open(PrefabPath, UILayer, false);
    }
}

}// namespace
