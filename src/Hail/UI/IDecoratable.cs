using System.Collections.Generic;

namespace Hail.UI
{
    /// <summary>
    /// A store cell or layout that carries decorators and hands a decorator config on to them.
    /// </summary>
    public interface IDecoratable
    {
        List<StoreDecorator> Decorators { get; }

        void SetDecorators(DecoratorConfig config);
    }
}
