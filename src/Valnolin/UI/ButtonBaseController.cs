/*
 * Drives a button's Animator from pointer input and from a logical button state. Pointer down and
 * pointer up toggle a Press flag; pointer up also reports the press to telemetry, and both send FX
 * events. All three pointer handlers do nothing while the button is not interactable. SetState
 * maps each state to the button's interactable flag and four animator flags, and skips repeated
 * calls. Components are fetched in Awake, so the handlers rely on Awake having run.
 */
using BELNEZA.Client;
using BELNEZA.Telemetry;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valnolin.UI
{
    public class ButtonBaseController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        UnityEngine.UI.Button _button;
        Animator _anim;
        /// <summary>
        /// Optional; FX events are sent only when this component is on the same object.
        /// </summary>
        global::UI.FXUIController _fxController;

        /// <summary>
        /// The last state applied, which lets SetState skip repeats.
        /// </summary>
        ButtonState _buttonState = ButtonState.IDLE;

        void Awake()
        {           
            _button = GetComponent<UnityEngine.UI.Button>();
            if (_button == null)
            {
                Debug.LogError("Base button does not have a button component.");
            }

            _anim = GetComponent<Animator>();
            if (_anim == null)
            {
                Debug.LogError("Base button does not have an animator component.");
            }

            _fxController = gameObject.GetComponent<global::UI.FXUIController>();
        }

        void OnDisable()
        {
            // Reset to NONE so the first SetState after re-enabling always applies; for example,
            // IDLE, then disable, then IDLE again reapplies all the flags.
            _buttonState = ButtonState.NONE;
        }

        public Button Button
        {
            get { return _button; }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A non-interactable button gets no press animation and no FX.
            if (!_button.interactable)
            {
                return;
            }

            _anim.SetBool("Press", true);

            if (_fxController != null)
            {
                _fxController.OnFXEvent(global::UI.FXEventType.BUTTON_DOWN);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_button.interactable)
            {
                return;
            }

            _anim.SetBool("Press", false);

            // The press is reported on release, passing the Button component, and only when a
            // telemetry manager exists.
            if (TelemetryManager.Instance != null)
            {
                TelemetryManager.Instance.ButtonPressed(_button);
            }

            if (_fxController != null)
            {
                _fxController.OnFXEvent(global::UI.FXEventType.BUTTON_UP);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!_button.interactable)
            {
                return;
            }

            // Clears Press when the pointer leaves, so dragging off the button drops the pressed
            // look; no telemetry or FX is sent here.
            _anim.SetBool("Press", false);
        }

        public void SetState(ButtonState state)
        {            
            if (_buttonState == state)
            {
                return;
            }

            _buttonState = state;

            // IDLE is interactable with icon on and active. DISABLED is not interactable and
            // inactive. OFF is not interactable, with the icon off but active. SELECTED and GLOW
            // each add their own flag to the IDLE set. States without a case, NONE among them,
            // only record the state.
            switch (state)
            {
                case ButtonState.IDLE:
                    {
                        _button.interactable = true;
                        _anim.SetBool("IconOn", true);
                        _anim.SetBool("Active", true);
                        _anim.SetBool("Selected", false);
                        _anim.SetBool("Glow", false);
                    }
                    break;
                case ButtonState.DISABLED:
                    {
                        _button.interactable = false;
                        _anim.SetBool("IconOn", true);
                        _anim.SetBool("Active", false);
                        _anim.SetBool("Selected", false);
                        _anim.SetBool("Glow", false);
                    }
                    break;
                case ButtonState.OFF:
                    {
                        _button.interactable = false;
                        _anim.SetBool("IconOn", false);
                        _anim.SetBool("Active", true);
                        _anim.SetBool("Selected", false);
                        _anim.SetBool("Glow", false);
                    }
                    break;
                case ButtonState.SELECTED:
                    {
                        _button.interactable = true;
                        _anim.SetBool("IconOn", true);
                        _anim.SetBool("Active", true);
                        _anim.SetBool("Selected", true);
                        _anim.SetBool("Glow", false);
                    }
                    break;
                case ButtonState.GLOW:
                    {
                        _button.interactable = true;
                        _anim.SetBool("IconOn", true);
                        _anim.SetBool("Active", true);
                        _anim.SetBool("Selected", false);
                        _anim.SetBool("Glow", true);
                    }
                    break;
            }
        }
    }
}
