/*
 * Receives pointer and drag events from the UnityEngine.EventSystems system and passes each one,
 * with the same event data, to every registered listener in the order they were added. A listener
 * added twice is called twice, and removing it takes out only one of those entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Hail.UI {
    public class InputLayerController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
        List<IInputLayerListener> _inputListeners = new List<IInputLayerListener>();

        public interface IInputLayerListener {
            void OnPointerDown(PointerEventData eventData);
            void OnPointerUp(PointerEventData eventData);
            void OnBeginDrag(PointerEventData eventData);
            void OnDrag(PointerEventData eventData);
            void OnEndDrag(PointerEventData eventData);
        }

        public void AddListener(IInputLayerListener inputListener) {
            _inputListeners.Add(inputListener);
        }

        public void RemoveListener(IInputLayerListener inputListener) {
            _inputListeners.Remove(inputListener);
        }

        /// <summary>
        /// Reads Count on each pass, so the list is walked in its current state.
        /// </summary>
        private void Iterate(Action<IInputLayerListener> action) {
            for (int i = 0; i < _inputListeners.Count; ++i) {
                if (action != null) {
                    action(_inputListeners[i]);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            Iterate(listener => {
                listener.OnPointerDown(eventData);
            });
        }

        public void OnPointerUp(PointerEventData eventData) {
            Iterate(listener => {
                listener.OnPointerUp(eventData);
            });
        }

        public void OnBeginDrag(PointerEventData eventData) {
            Iterate(listener => {
                listener.OnBeginDrag(eventData);
            });
        }

        public void OnDrag(PointerEventData eventData) {
            Iterate(listener => {
                listener.OnDrag(eventData);
            });
        }

        public void OnEndDrag(PointerEventData eventData) {
            Iterate(listener => {
                listener.OnEndDrag(eventData);
            });
        }
    }
}
