/*
 * Stores a checkbox's state only as whether an assigned mark object is active, and both reading
 * and writing go through that mark.
 */
using UnityEngine;

namespace BELNEZA.Keystone.UI
{
    public class CheckboxWidgetController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _CheckedMark;

        public bool Checked()
        {
            if (_CheckedMark != null)
            {
                // Uses activeInHierarchy, so a mark that is switched on but sits under an inactive
                // parent reads as unchecked.
                return _CheckedMark.activeInHierarchy;
            }
            return false;
        }

        public void SetCheck(bool isChecked)
        {
            if (_CheckedMark != null)
            {
                _CheckedMark.SetActive(isChecked);
            }
        }
    }
}
