/*
 * Shows or hides one mana pip's filled graphic, writing only when the wanted state differs from
 * its current one.
 */
using Hail;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

namespace Hail.UI {
  public class BattleHudManaPip : MonoBehaviour {

    [SerializeField] private GameObject _FullManaPip;
    private bool _filled = false;

    public void ToggleFilled(bool filled) {
      if (_FullManaPip != null && _FullManaPip.activeSelf != filled) {
        _filled = filled;
        _FullManaPip.SetActive(_filled);
      }
    }
  }
}
