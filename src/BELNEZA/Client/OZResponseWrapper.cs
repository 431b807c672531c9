/*
 * Generic response wrapper that adds nothing to its ResponseWrapper base.
 */
namespace BELNEZA.Client
{
    public class OZResponseWrapper<T> : ResponseWrapper<T>
    {
    }
}
