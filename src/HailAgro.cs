/*
 * Shows a UI aggro indicator over a unit for a brief moment after each StartAgro call. Awake loads
 * the AggroGroup prefab into the battle canvas, hidden, and finds the unit's HealthBarLocation
 * child. StartAgro shows it and restarts a counter, and FixedUpdate counts physics steps, hiding
 * it after two while pinning it to that child's position mapped into UI camera space plus yOffset.
 * OnDestroy takes the indicator off the canvas.
 */
using UnityEngine;
using Hail;
using static HailGame;
using Hail.UI;
using BELNEZA.Client;
using BELNEZA.Keystone;

/// <summary>
/// When a unit is attacking it displays it's targeting image
/// </summary>
public class HailAgro : MonoBehaviour
{
    GameObject agroPrefab;

    /// <summary>
    /// Mirrors whether the indicator is shown; Show acts only when the requested state differs.
    /// </summary>
    bool _enabled;
    Animation anim;
    /// <summary>
    /// Fixed steps since the last StartAgro.
    /// </summary>
    int _currentTimer;
    public float yOffset = .1f;

    Transform healthbarPosition;

    public void Awake()
    {
        agroPrefab = UIPrefabsManager.Load<GameObject>("Hail/1.0_Battle/Indicators/AggroGroup", false, false, false);
        WindowsManager.AddToCanvas(agroPrefab, UILayer.BATTLE);
        // Moving it to the first sibling draws it beneath the other battle UI elements.
        agroPrefab.transform.SetAsFirstSibling();

        anim = agroPrefab.GetComponent<Animation>();
        anim.enabled = false;

        GameObject healthbarLocation = BELNEZA.Keystone.Utils.FindGameObject("HealthBarLocation", this.gameObject, false, true);
        if (healthbarLocation != null)
        {
            healthbarPosition = healthbarLocation.transform;
        }

        _currentTimer = 0;
        agroPrefab.SetActive(false);
    }

    void OnDestroy()
    {
        WindowsManager.RemoveFromCanvas(agroPrefab);
    }

    void Show(bool show)
    {
        if (_enabled != show)
        {
            _enabled = show;
            if (agroPrefab != null)
            {
                agroPrefab.SetActive(show);
                anim.enabled = show;
                if (show)
                {
                    anim.Play();
                }
            }
        }
    }

    public void StartAgro()
    {
        if (!_enabled)
        {
            Show(true);
        }
        // Repeated calls keep the indicator up by restarting the count.
        _currentTimer = 0;
    }

    public void SetOffset(float offset)
    {
        yOffset = offset;
    }

    public void FixedUpdate()
    {
        if (_enabled)
        {
            _currentTimer++;
            // Hidden on the second fixed step after the last StartAgro, about 0.04 s with a 0.02 s
            // fixed step.
            if (_currentTimer >= 2)
            {
                Show(false);
            }

            if (agroPrefab)
            {
                // Needs the HealthBarLocation transform found in Awake, because its world position
                // is what gets mapped to the UI.
                agroPrefab.transform.position = WindowsManager.SuperCamToUICam(healthbarPosition.transform.position) + new Vector3(0, yOffset, 0);
            }
        }
    }
}
