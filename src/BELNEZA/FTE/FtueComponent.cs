/*
 * Marks a UI element that tutorial steps can point at by string id, and applies or removes a
 * step's highlight on it. The element registers with FtueManager on its first LateUpdate rather
 * than in Awake, and unregisters when destroyed. ShowTrigger can attach an arrow prefab as a
 * child. For steps flagged ForceComponent, it also adds an overriding Canvas and GraphicRaycaster
 * and shows the FTE loading view. RemoveTrigger undoes each of these, and OnDestroy hides that
 * loading view if the element was still forced.
 */
using Hail.UI;
using BELNEZA.Client.Gamedata;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BELNEZA.FTE
{
    public class FtueComponent : MonoBehaviour
    {
        [SerializeField]
        private string _ComponentId;

        public string Id { get { return _ComponentId; } }

        private GameObject _arrowObject;

        private Canvas _canvas;

        private GraphicRaycaster _raycaster;

        /// <summary>
        /// True while this element holds the FTE loading view opened by ShowTrigger, so
        /// RemoveTrigger or OnDestroy must hide it again.
        /// </summary>
        private bool _forceComponent;

        private bool _shouldRegister = true;

        private void LateUpdate()
        {
            // Registration waits for the first LateUpdate, so an id set through SetId earlier in
            // the same frame is the one that gets registered.
            if (_shouldRegister)
            {
                FtueManager.RegisterComponent(this);
                _shouldRegister = false;
            }
        }

        private void OnDestroy()
        {
            if (_forceComponent)
            {
                WindowsManager.HideLoading(LoadingViewType.FTE);
            }
            FtueManager.UnregisterComponent(this);
        }

        public void SetId(string id)
        {
            // Has to be called before the first LateUpdate to be the id used at registration.
            _ComponentId = id;
        }

        public void ShowTrigger(FTEData data)
        {
            if (data == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(data.ArrowPrefab))
            {
                // Arrow prefab should get added to the component's gameObject
                _arrowObject = UIPrefabsManager.Load("Hail/FTE/" + data.ArrowPrefab, false, true, false, false);
                // If the arrow fails to load, the force setup below is skipped as well.
                if (_arrowObject == null)
                {
                    return;
                }
                _arrowObject.transform.SetParent(transform, false);
            }
            _forceComponent = data.ForceComponent;
            if (_forceComponent)
            {
                // Add raycaster and canvas
                if (_canvas == null)
                {
                    _canvas = gameObject.AddComponent<Canvas>();
                }
                // Sorting is overridden with order 4, so the element is drawn by its own order
                // rather than its parent's. The raycaster lets this nested canvas receive clicks.
                _canvas.overrideSorting = true;
                _canvas.sortingOrder = 4;
                if (_raycaster == null)
                {
                    _raycaster = gameObject.AddComponent<GraphicRaycaster>();
                }
                WindowsManager.ShowLoading(LoadingViewType.FTE, true);
            }
        }

        public void RemoveTrigger()
        {
            if (_arrowObject != null)
            {
                Destroy(_arrowObject);
            }
            if (_raycaster != null)
            {
                // DestroyImmediate removes the raycaster before the canvas, because
                // GraphicRaycaster requires a Canvas on the same object. Doing it immediately also
                // lets a ShowTrigger in the same frame add fresh ones.
                DestroyImmediate(_raycaster);
                _raycaster = null;
            }
            if (_canvas != null)
            {
                DestroyImmediate(_canvas);
                _canvas = null;
            }
            if (_forceComponent)
            {
                WindowsManager.HideLoading(LoadingViewType.FTE);
                _forceComponent = false;
            }
        }
    }
}
