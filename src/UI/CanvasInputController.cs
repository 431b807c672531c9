/*
 * Turns a held pointer on a canvas into per-frame drag deltas. Pointer down records the start
 * position, and while the pointer is held, each Update that sees the mouse move sends the change
 * to DragDelegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class CanvasInputController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public ICanvasDragInputListener DragDelegate { get; set; }

        bool _held = false;

        Vector3 _lastPosition = Vector3.zero;

        private void Update()
        {
            if (_held)
            {
                if (_lastPosition != Input.mousePosition)
                {
                    if (DragDelegate == null)
                    {
                        Debug.LogError("CanvasInputController.DragDelegate not set!");
                        return;
                    }
                    // The delta is last minus current, so dragging right gives a negative x;
                    // updating _lastPosition afterwards makes each frame report only its own
                    // movement.
                    DragDelegate.OnDrag(_lastPosition - Input.mousePosition);
                    _lastPosition = Input.mousePosition;
                }
            }   
        }

        // IPointerDownHandler
        public void OnPointerDown(PointerEventData eventData)
        {
            _held = true;
            _lastPosition = eventData.position;
        }

        // IPointerUpHandler
        public void OnPointerUp(PointerEventData eventData)
        {
            _held = false;
        }
    }
}
