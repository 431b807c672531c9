/*
 * Holds a layout prefab's decorators. SetDecorators passes one config to each listed decorator in
 * order without skipping nulls, so every list entry must be set.
 */
using System.Collections.Generic;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace Hail.UI
{
    public class StoreBaseCellLayout : UIMonoBehaviour, IDecoratable
    {
        [SerializeField]
        List<StoreDecorator> _Decorators;
        public List<StoreDecorator> Decorators { get { return _Decorators; } }

        public void SetDecorators(DecoratorConfig config)
        {
            for (int i = 0; i < Decorators.Count; i++)
            {
                Decorators[i].ConfigView(config);
            }
        }
    }
}
